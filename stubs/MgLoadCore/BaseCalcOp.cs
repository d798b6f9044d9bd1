// Stand-in for MgLoadCore (the hydrostatics and mesh library, not served by any registry): hydrostatic properties of a cut mesh.
using MgLoadCore.DataModels;
using MgLoadCore.Geometry;

namespace MgLoadCore
{
    public static class BaseCalcOp
    {
        /// <summary>
        /// Properties of the part of a mesh on one side of a plane, integrated as tetrahedra from
        /// a point on that plane, so the cut section needs no faces (see
        /// MeshHelper.GetSubMeshNoAABBTetrahedron).
        /// </summary>
        public class HydrostaticPropertiesTetrahedron
        {
            /// <param name="compartment">The compartment the sub-mesh was cut from, if known; only the sub-mesh is measured.</param>
            /// <param name="subGeometry">The part of the mesh on one side of the plane.</param>
            /// <param name="pointOnPlane">A point on the cutting plane, the common apex of the tetrahedra.</param>
            /// <param name="normal">The cutting plane's normal.</param>
            /// <param name="origin">The point CenterOfBuoyancy is measured from.</param>
            /// <param name="heel">Heel the plane stands for, in degrees; the plane already carries it.</param>
            /// <param name="trim">Trim the plane stands for; the plane already carries it.</param>
            /// <param name="density">Density of the displaced liquid, giving Displacement.</param>
            /// <param name="perm">Permeability in percent, the share of the volume counted.</param>
            public HydrostaticPropertiesTetrahedron(Compartment compartment, Geometry3D subGeometry, Point3D pointOnPlane, Vector3D normal, Point3D origin, double heel, double trim, double density, double perm)
            {
                if (subGeometry == null || subGeometry.TriangleIndices.Count < 3)
                    return;

                var volume = Tetrahedra.Integrate(subGeometry.Positions, subGeometry.TriangleIndices, pointOnPlane, out var moment);
                Volume = System.Math.Abs(volume) * perm / 100;
                Displacement = Volume * density;
                if (volume != 0)
                    CenterOfBuoyancy = new Point3D(moment.X / volume - origin.X, moment.Y / volume - origin.Y, moment.Z / volume - origin.Z);
            }

            /// <summary>
            /// Volume on the kept side of the plane times perm / 100; null for an empty sub-mesh.
            /// </summary>
            public double? Volume { get; }

            /// <summary>
            /// Volume times density; null for an empty sub-mesh.
            /// </summary>
            public double? Displacement { get; }

            /// <summary>
            /// Centroid of that volume, measured from origin; null when there is no volume.
            /// </summary>
            public Point3D? CenterOfBuoyancy { get; }
        }
    }
}
