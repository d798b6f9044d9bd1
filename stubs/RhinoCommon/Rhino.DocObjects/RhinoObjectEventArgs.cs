// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.DocObjects.RhinoObjectEventArgs.
using System;

namespace Rhino.DocObjects
{
    public class RhinoObjectEventArgs : EventArgs
    {
        internal RhinoObjectEventArgs(RhinoObject rhinoObject)
        {
            ObjectId = rhinoObject.Id;
        }

        public Guid ObjectId { get; }
    }
}
