/*
 * Holds a mutable 3D position. Subtracting one point from another gives the Vector3D between them,
 * and adding a Vector3D moves a point. ToString writes the three coordinates joined by commas.
 */
using System;

namespace GarroVan.Core
{
    /// <summary>
    /// A position in 3-Dimensions.
    /// </summary>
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
        /// For example, (5,2,1) - (1,1,1) gives (4,1,0), and (1,1,1) + (4,1,0) gives back (5,2,1).
        /// </summary>
        public static Vector3D operator -(Point3D a, Point3D b) => new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public static Point3D operator +(Point3D p, Vector3D v) => new Point3D(p.X + v.X, p.Y + v.Y, p.Z + v.Z);

        public override string ToString() => $"{X},{Y},{Z}";
    }
}
