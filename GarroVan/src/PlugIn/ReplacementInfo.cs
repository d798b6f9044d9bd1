/*
 * Pairs a replaced mapped object with an integer index; both start as 0 and null and are set after
 * construction.
 */
using GarroVan.Core.Data.Base;

namespace GarroVan.PlugIn
{
    /// <summary>
    /// 
    /// replaced doc object
    /// 
    /// </summary>
    internal class ReplacementInfo
    {
        public int ReplacementIndex { get; set; }
        public RhinoMappedObject ReplacedObject { get; set; }

        public ReplacementInfo() { }


    }
}
