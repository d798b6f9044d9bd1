// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Geometry.Plane.
using System;

namespace Rhino.Geometry
{
    public struct Plane
    {
        /// <summary>
        /// A plane through origin with the given normal; the in-plane X axis is perpendicular to the
        /// normal and Y completes a right-handed frame.
        /// </summary>
        public Plane(Point3d origin, Vector3d normal)
        {
            var z = normal;
            z.Unitize();
            // The world axis least aligned with the normal gives a well-conditioned X axis.
            var seed = Math.Abs(z.X) <= Math.Abs(z.Y) && Math.Abs(z.X) <= Math.Abs(z.Z) ? Vector3d.XAxis
                : Math.Abs(z.Y) <= Math.Abs(z.Z) ? Vector3d.YAxis : Vector3d.ZAxis;
            var y = Vector3d.CrossProduct(z, seed);
            y.Unitize();
            var x = Vector3d.CrossProduct(y, z);
            x.Unitize();
            Origin = origin;
            XAxis = x;
            YAxis = y;
            ZAxis = z;
        }

        /// <summary>A plane through origin spanned by xDirection and yDirection.</summary>
        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
        {
            var x = xDirection;
            x.Unitize();
            double along = Vector3d.Multiply(yDirection, x);
            var y = new Vector3d(yDirection.X - x.X * along, yDirection.Y - x.Y * along, yDirection.Z - x.Z * along);
            y.Unitize();
            var z = Vector3d.CrossProduct(x, y);
            z.Unitize();
            Origin = origin;
            XAxis = x;
            YAxis = y;
            ZAxis = z;
        }

        public Vector3d Normal => ZAxis;

        internal Point3d Origin { get; }
        internal Vector3d XAxis { get; }
        internal Vector3d YAxis { get; }
        internal Vector3d ZAxis { get; }

        internal Point3d PointAt(double u, double v) => Origin + XAxis * u + YAxis * v;

        internal double DistanceTo(Point3d point) => Vector3d.Multiply(point - Origin, ZAxis);
    }
}
