/*
 * Carries the replacement mapped object to handlers of an object-replaced event; the constructor
 * sets its one property.
 */
using GarroVan.Core.Data;
using GarroVan.Core.Data.Base;

namespace GarroVan.PlugIn.EventArguments
{
    public class ObjectReplacedEventArgs
    {
        public RhinoMappedObject NewObject { get; set; }
        public ObjectReplacedEventArgs(RhinoMappedObject newObject)
        {
            NewObject = newObject;
        }
    }
}
