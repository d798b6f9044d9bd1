// Stand-in for MgLoadCore (the hydrostatics and mesh library, not served by any registry): a mesh vertex.
using System;

namespace MgLoadCore.Geometry
{
    [Serializable]
    public struct Point3D
    {
        public Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        /// <summary>
        /// The point with every coordinate multiplied by scale, e.g. (1,2,3) with 0.001 gives (0.001,0.002,0.003).
        /// </summary>
        public Point3D Scale(double scale)
        {
            return new Point3D(X * scale, Y * scale, Z * scale);
        }

        public static Vector3D operator -(Point3D a, Point3D b)
        {
            return new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Point3D operator +(Point3D p, Vector3D v)
        {
            return new Point3D(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        }
    }
}
