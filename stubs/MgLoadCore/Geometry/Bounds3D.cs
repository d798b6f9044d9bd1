// Stand-in for MgLoadCore (the hydrostatics and mesh library, not served by any registry): the axis-aligned extents of a mesh.
using System;

namespace MgLoadCore.Geometry
{
    [Serializable]
    public struct Bounds3D
    {
        public Bounds3D(Point3D min, Point3D max)
        {
            Location = min;
            Max = max;
        }

        /// <summary>
        /// The corner with the smallest X, Y and Z.
        /// </summary>
        public Point3D Location { get; }

        Point3D Max { get; }

        public double MinX => Location.X;
        public double MinY => Location.Y;
        public double MaxX => Max.X;
        public double MaxY => Max.Y;
        public double MaxZ => Max.Z;
        public double SizeX => Max.X - Location.X;
        public double SizeZ => Max.Z - Location.Z;
    }
}
