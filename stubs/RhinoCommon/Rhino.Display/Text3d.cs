// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Display.Text3d.
using System;
using Rhino.Geometry;

namespace Rhino.Display
{
    /// <summary>Text in a plane. Its box assumes characters 0.6 times as wide as they are high.
    /// Disposable as in Rhino; here it holds nothing to release.</summary>
    public class Text3d : IDisposable
    {
        readonly string text;
        readonly Plane plane;
        readonly double height;

        public Text3d(string text, Plane plane, double height)
        {
            this.text = text ?? "";
            this.plane = plane;
            this.height = height;
        }

        public BoundingBox BoundingBox => BoundingBox.FromPoints(new[]
        {
            plane.PointAt(0, 0),
            plane.PointAt(0.6 * height * text.Length, 0),
            plane.PointAt(0.6 * height * text.Length, height),
            plane.PointAt(0, height),
        });

        public void Dispose()
        {
        }
    }
}
