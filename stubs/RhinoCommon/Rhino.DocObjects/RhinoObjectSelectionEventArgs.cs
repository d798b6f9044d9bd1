// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.DocObjects.RhinoObjectSelectionEventArgs.
using System;

namespace Rhino.DocObjects
{
    public class RhinoObjectSelectionEventArgs : EventArgs
    {
        internal RhinoObjectSelectionEventArgs(RhinoObject[] rhinoObjects)
        {
            RhinoObjects = rhinoObjects;
        }

        public RhinoObject[] RhinoObjects { get; }
    }
}
