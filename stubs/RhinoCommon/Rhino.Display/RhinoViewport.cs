// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Display.RhinoViewport.
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
    /// <summary>
    /// A parallel top view: the camera looks down the Z axis onto the world rectangle
    /// left..right by bottom..top, shown in a window of Size pixels.
    /// </summary>
    public class RhinoViewport
    {
        readonly double left;
        readonly double right;
        readonly double bottom;
        readonly double top;

        internal RhinoViewport(Size size, double left, double right, double bottom, double top)
        {
            Size = size;
            this.left = left;
            this.right = right;
            this.bottom = bottom;
            this.top = top;
        }

        public Size Size { get; }

        public Vector3d CameraDirection => -Vector3d.ZAxis;

        public Point3d CameraLocation => new Point3d((left + right) / 2, (bottom + top) / 2, 1000);

        /// <summary>The pixel at which a world point appears (Y grows downward).</summary>
        public Point2d WorldToClient(Point3d worldPoint) => new Point2d(
            (worldPoint.X - left) / (right - left) * Size.Width,
            (top - worldPoint.Y) / (top - bottom) * Size.Height);

        public bool GetFrustum(out double left, out double right, out double bottom, out double top, out double nearDistance, out double farDistance)
        {
            left = this.left;
            right = this.right;
            bottom = this.bottom;
            top = this.top;
            nearDistance = 0;
            farDistance = 2000;
            return true;
        }
    }
}
