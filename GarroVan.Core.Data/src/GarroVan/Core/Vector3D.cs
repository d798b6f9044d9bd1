/*
 * Holds a mutable 3D displacement or direction, which Point3D subtraction produces. It gives its
 * Euclidean length, normalizes in place, takes dot products and scales by a number on the left.
 */
using System;

namespace GarroVan.Core
{
    /// <summary>
    /// A displacement or direction in 3-Dimensions.
    /// </summary>
    [Serializable]
    public struct Vector3D
    {
        public Vector3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        /// <summary>
        /// Scales the vector to unit length in place.
        /// </summary>
        public void Normalize()
        {
            // Length is read once, so all three components are divided by the same value. For
            // example, (3,4,0) has length 5 and becomes (0.6,0.8,0). A zero vector gives NaN in
            // every component.
            double length = Length;
            X /= length;
            Y /= length;
            Z /= length;
        }

        public static double DotProduct(Vector3D a, Vector3D b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        public static Vector3D operator *(double s, Vector3D v) => new Vector3D(s * v.X, s * v.Y, s * v.Z);

        public override string ToString() => $"{X},{Y},{Z}";
    }
}
