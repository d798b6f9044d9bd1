// Stand-in for MgLoadCore (the hydrostatics and mesh library, not served by any registry): a triangle mesh.
using System;
using System.Collections.Generic;
using MgLoadCore.MeshOp;

namespace MgLoadCore.Geometry
{
    /// <summary>
    /// A triangle mesh: Positions, and TriangleIndices read in threes. Volume, CenterOfVolume and
    /// Bounds are measured from Positions and TriangleIndices each time they are read.
    /// </summary>
    [Serializable]
    public class Geometry3D
    {
        public List<Point3D> Positions { get; set; } = new List<Point3D>();
        public List<int> TriangleIndices { get; set; } = new List<int>();
        public List<TriangleClass> Triangles { get; set; } = new List<TriangleClass>();

        /// <summary>
        /// Volume enclosed by the closed mesh, from the signed tetrahedra each triangle forms with
        /// the first position; null for a mesh with no triangles. Either winding gives a positive
        /// volume, e.g. a 10 x 4 x 2 box gives 80.
        /// </summary>
        public double? Volume
        {
            get
            {
                if (TriangleIndices.Count < 3)
                    return null;
                return Math.Abs(Integrate(out _));
            }
        }

        /// <summary>
        /// Centroid of the enclosed volume; null when the mesh encloses none.
        /// </summary>
        public Point3D? CenterOfVolume
        {
            get
            {
                if (TriangleIndices.Count < 3)
                    return null;
                var volume = Integrate(out var moment);
                if (volume == 0)
                    return null;
                return new Point3D(moment.X / volume, moment.Y / volume, moment.Z / volume);
            }
        }

        /// <summary>
        /// Extents of the positions; all zero for a mesh without positions.
        /// </summary>
        public Bounds3D Bounds
        {
            get
            {
                if (Positions.Count == 0)
                    return new Bounds3D();

                var min = Positions[0];
                var max = Positions[0];
                foreach (var p in Positions)
                {
                    min = new Point3D(Math.Min(min.X, p.X), Math.Min(min.Y, p.Y), Math.Min(min.Z, p.Z));
                    max = new Point3D(Math.Max(max.X, p.X), Math.Max(max.Y, p.Y), Math.Max(max.Z, p.Z));
                }
                return new Bounds3D(min, max);
            }
        }

        /// <summary>
        /// Signed volume of the mesh and its first moment (volume times centroid), summed over
        /// the tetrahedra from the first position to each complete triangle.
        /// </summary>
        double Integrate(out Vector3D moment)
        {
            return Tetrahedra.Integrate(Positions, TriangleIndices, Positions[TriangleIndices[0]], out moment);
        }
    }
}
