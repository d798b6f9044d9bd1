// Stand-in for MgLoadCore (the hydrostatics and mesh library, not served by any registry): a triangle mesh.
using System;
using System.Collections.Generic;
using MgLoadCore.MeshOp;

namespace MgLoadCore.Geometry
{
    [Serializable]
    public class Geometry3D
    {
        public List<Point3D> Positions { get; set; } = new List<Point3D>();
        public List<int> TriangleIndices { get; set; } = new List<int>();
        public List<TriangleClass> Triangles { get; set; } = new List<TriangleClass>();
    }
}
