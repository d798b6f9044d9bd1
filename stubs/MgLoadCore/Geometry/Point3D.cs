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
    }
}
