// Stand-in for MgLoadCore (the hydrostatics and mesh library, not served by any registry): one mesh triangle.
using System;
using MgLoadCore.Geometry;

namespace MgLoadCore.MeshOp
{
    [Serializable]
    public class TriangleClass
    {
        public TriangleClass(Point3D p1, Point3D p2, Point3D p3)
        {
            P1 = p1;
            P2 = p2;
            P3 = p3;
        }

        public Point3D P1 { get; set; }
        public Point3D P2 { get; set; }
        public Point3D P3 { get; set; }
    }
}
