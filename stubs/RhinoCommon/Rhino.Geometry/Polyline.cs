// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Geometry.Polyline,
// a list of points.
using System.Collections.Generic;

namespace Rhino.Geometry
{
    public class Polyline : List<Point3d>
    {
        internal Polyline(IEnumerable<Point3d> points) : base(points)
        {
        }

        public Point3d First => this[0];

        public Point3d Last => this[Count - 1];

        internal bool IsClosed => Count >= 4 && this[0].DistanceTo(this[Count - 1]) <= RhinoMath.ZeroTolerance;
    }
}
