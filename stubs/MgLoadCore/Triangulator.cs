// Stand-in for MgLoadCore (the hydrostatics and mesh library, not served by any registry): the polygon triangulator the mesh operations use.
using System;
using System.Collections.Generic;
using MgLoadCore.Geometry;

namespace MgLoadCore
{
    /// <summary>
    /// Triangulates a closed planar polygon. MeshHelper takes its triangulator from Activator,
    /// which is process wide.
    /// </summary>
    public abstract class Triangulator
    {
        public static Func<Triangulator> Activator { get; set; } = () => new MgTriangulatorBeta4();

        /// <summary>
        /// Triangles covering the polygon, as index triples into polygon, wound the same way as
        /// the polygon seen in the given plane.
        /// </summary>
        public abstract List<int> Triangulate(IList<Point3D> polygon, TriangulationPlane plane);
    }
}
