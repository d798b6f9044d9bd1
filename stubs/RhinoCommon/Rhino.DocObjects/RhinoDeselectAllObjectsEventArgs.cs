// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.DocObjects.RhinoDeselectAllObjectsEventArgs.
using System;

namespace Rhino.DocObjects
{
    public class RhinoDeselectAllObjectsEventArgs : EventArgs
    {
        internal RhinoDeselectAllObjectsEventArgs()
        {
        }
    }
}
