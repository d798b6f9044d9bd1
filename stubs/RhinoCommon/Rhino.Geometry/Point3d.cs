// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Geometry.Point3d.
using System;

namespace Rhino.Geometry
{
    public struct Point3d
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        // Properties, not fields: OxyPlot reads X and Y by reflection.
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public static Point3d Unset => new Point3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);

        public double DistanceTo(Point3d other) => (this - other).Length;

        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public static Point3d operator +(Point3d point, Vector3d vector) => new Point3d(point.X + vector.X, point.Y + vector.Y, point.Z + vector.Z);

        public static implicit operator Point3d(Point3f point) => new Point3d(point.X, point.Y, point.Z);

        internal bool IsValid => X != RhinoMath.UnsetValue && Y != RhinoMath.UnsetValue && Z != RhinoMath.UnsetValue;

        internal Vector3d ToVector() => new Vector3d(X, Y, Z);
    }
}
