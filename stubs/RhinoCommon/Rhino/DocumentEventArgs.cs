// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.DocumentEventArgs.
using System;

namespace Rhino
{
    public class DocumentEventArgs : EventArgs
    {
        internal DocumentEventArgs(RhinoDoc document)
        {
            Document = document;
        }

        public RhinoDoc Document { get; }
    }
}
