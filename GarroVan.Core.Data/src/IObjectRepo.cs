/*
 * Looks up mapped objects by nullable id, either typed or as the base class.
 */
using GarroVan.Core.Data.Base;
using System;

namespace GarroVan.Core.Data
{
    public interface IObjectRepo
    {
        T GetObject<T>(Guid? id) where T : RhinoMappedObject;
        RhinoMappedObject GetObject(Guid? id);
    }

}
