// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Display.DisplayPipeline.
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
    /// <summary>The drawing context of a viewport. There is no screen here: drawing draws nothing.</summary>
    public class DisplayPipeline
    {
        internal DisplayPipeline(RhinoViewport viewport)
        {
            Viewport = viewport;
        }

        public RhinoViewport Viewport { get; }

        /// <summary>
        /// Each pipeline gets its own fresh attributes, tied to no display mode, so only the
        /// defaults set in DisplayPipelineAttributes are read here; in Rhino these are the
        /// attributes of the display mode the viewport draws with.
        /// </summary>
        public DisplayPipelineAttributes DisplayPipelineAttributes { get; } = new DisplayPipelineAttributes();

        public void DrawLine(Point3d from, Point3d to, Color color)
        {
        }

        public void DrawLine(Point3d from, Point3d to, Color color, int thickness)
        {
        }

        public void Draw2dText(string text, Color color, Point2d screenCoordinate, bool middleJustified)
        {
        }

        public void Draw2dText(string text, Color color, Point2d screenCoordinate, bool middleJustified, int height)
        {
        }

        public void Draw3dText(Text3d text, Color color, Point3d textPlaneOrigin)
        {
        }

        public void DrawText(TextEntity text, Color color)
        {
        }

        public void DrawDot(Point3d worldPosition, string text, Color dotColor, Color textColor)
        {
        }

        public void DrawBox(BoundingBox box, Color color, int thickness)
        {
        }

        public void DrawBoxCorners(BoundingBox box, Color color, double size, int thickness)
        {
        }

        public void DrawBrepShaded(Brep brep, DisplayMaterial material)
        {
        }
    }
}
