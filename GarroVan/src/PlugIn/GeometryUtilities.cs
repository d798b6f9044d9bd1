using GarroVan.Core;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarroVan.PlugIn
{
    public class GeometryUtilities
    {
        public Mesh combinedMesh;
        private Brep combinedMeshBrep;

        /// <summary>
        /// Counts inner mesh vertices that fall inside the outer mesh and returns true once at
        /// least requiredInsideRatio of them are inside. For example, with 0.9, 10 vertices need 9
        /// inside; 11 vertices need 9.9, so 10.
        /// </summary>
        public bool IsBrepInsideAnother_MeshBased(Brep innerBrep, Brep outerBrep, double requiredInsideRatio = 0.9)
        {
            // A missing brep on either side never counts as contained.
            if (innerBrep == null || outerBrep == null)
            {
                return false;
            }

            // The outer mesh is built on the first call and kept in combinedMesh. Later calls with
            // the same outerBrep test against that cached mesh; another outerBrep rebuilds it.
            if (combinedMesh == null || combinedMeshBrep != outerBrep)
            {
                // Convert planar breps to meshes
                Mesh[] outerMeshes = Mesh.CreateFromBrep(outerBrep, MeshingParameters.FastRenderMesh);

                // Ensure we have meshes
                if (outerMeshes == null || outerMeshes.Length == 0)
                {
                    // When the outer brep yields no mesh, the cache stays null, so the next call
                    // tries to build it again.
                    return false;
                }

                // Create a combined outerMesh
                combinedMesh = new Mesh();
                combinedMeshBrep = outerBrep;
                // Render meshing can return one mesh per face, so the pieces are joined into one
                // mesh for the inside test.
                foreach (var mesh in outerMeshes)
                {
                    combinedMesh.Append(mesh);
                }

                // Ensure the outerMesh is proper for containment checks
                combinedMesh.Normals.ComputeNormals();
                combinedMesh.Compact();
                // Closing naked edges lets IsPointInside treat the appended face meshes as one
                // closed volume.
                combinedMesh.HealNakedEdges(100);
            }

            // Convert planar breps to meshes
            Mesh[] innerMeshes = Mesh.CreateFromBrep(innerBrep, MeshingParameters.FastRenderMesh);

            // An inner brep that cannot be meshed never counts as contained.
            if (innerMeshes == null)
            {
                return false;
            }

            // Create a combined innerMesh
            var innerMesh = new Mesh();
            foreach (var mesh in innerMeshes)
            {
                innerMesh.Append(mesh);
            }

            // Ensure the innerMesh is proper for containment checks
            innerMesh.Compact();

            // Gather all vertices of innerBrep
            List<Point3d> points = new List<Point3d>();
            // Vertices are converted from single precision to Point3d for the inside test.
            points.AddRange(innerMesh.Vertices.Select(v => new Point3d(v.X, v.Y, v.Z)));

            // Initialize inside count
            int insideCount = 0;

            // The threshold is requiredInsideRatio of the vertex count. With no vertices it is 0,
            // but the loop never runs, so the result is false.
            float requiredInsideCount = (float)(points.Count * requiredInsideRatio);

            // Check each vertex if it's inside outerBrep
            foreach (var point in points)
            {
                var ray = new Ray3d(point, Vector3d.XAxis); // Chosen arbitrary direction

                // Uses RhinoService.ModelAbsoluteTolerance, the plug-in's unit-based tolerance. The false
                // argument means a point exactly on the surface does not count as inside.
                bool inside = combinedMesh.IsPointInside(point, LoadStationRhinoPlugIn.Instance.RhinoService.ModelAbsoluteTolerance,false);

                if (inside)
                {
                    insideCount++;

                    // Returns as soon as the threshold is reached, so the remaining vertices are
                    // not tested.
                    if (insideCount >= requiredInsideCount)
                    {
                        return true;
                    }
                }
            }

            // If we've finished the loop and haven't returned true, it's clearly not valid
            return false;
        }
    }
}
