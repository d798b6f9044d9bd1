// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Display.DrawEventArgs.
using System;

namespace Rhino.Display
{
    public class DrawEventArgs : EventArgs
    {
        internal DrawEventArgs(DisplayPipeline display)
        {
            Display = display;
        }

        public DisplayPipeline Display { get; }

        public RhinoViewport Viewport => Display.Viewport;
    }
}
