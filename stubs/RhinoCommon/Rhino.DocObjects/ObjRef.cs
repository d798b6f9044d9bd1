// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.DocObjects.ObjRef.
using System;

namespace Rhino.DocObjects
{
    /// <summary>A reference to a picked object.</summary>
    public class ObjRef
    {
        readonly RhinoObject rhinoObject;

        internal ObjRef(RhinoObject rhinoObject)
        {
            this.rhinoObject = rhinoObject;
        }

        public Guid ObjectId => rhinoObject.Id;

        public RhinoObject Object() => rhinoObject;
    }
}
