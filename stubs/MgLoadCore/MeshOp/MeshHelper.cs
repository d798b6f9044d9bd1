// Stand-in for MgLoadCore (the hydrostatics and mesh library, not served by any registry): cutting a mesh at a plane.
using System;
using System.Collections.Generic;
using System.Linq;
using MgLoadCore.Geometry;

namespace MgLoadCore.MeshOp
{
    public static class MeshHelper
    {
        /// <summary>
        /// The part of the mesh on the side the normal points to, triangles clipped at the plane
        /// through point, closed with the cut section triangulated in triangulationPlane by
        /// Triangulator.Activator. Its Volume is the volume of the mesh on that side.
        /// </summary>
        public static Geometry3D GetSubMeshNoAABB(Geometry3D geometry, Point3D point, Vector3D normal, TriangulationPlane triangulationPlane)
        {
            var sub = Clip(geometry, point, normal, out var cuts);
            Cap(sub, cuts, triangulationPlane);
            return sub;
        }

        /// <summary>
        /// The part of the mesh on the side the normal points to (the other side when reverse is
        /// set), triangles clipped at the plane through point. The cut section is left open
        /// unless cap is set: tetrahedra measured from a point on the plane need no section.
        /// </summary>
        public static Geometry3D GetSubMeshNoAABBTetrahedron(Geometry3D geometry, Point3D point, Vector3D normal, bool cap, bool reverse)
        {
            if (reverse)
                normal = -1 * normal;

            var sub = Clip(geometry, point, normal, out var cuts);
            if (cap)
            {
                // The section is triangulated in the coordinate plane the cut plane faces most.
                double x = Math.Abs(normal.X), y = Math.Abs(normal.Y), z = Math.Abs(normal.Z);
                Cap(sub, cuts, z >= x && z >= y ? TriangulationPlane.XY : y >= x ? TriangulationPlane.XZ : TriangulationPlane.YZ);
            }
            return sub;
        }

        /// <summary>
        /// Keeps the vertices at or on the normal's side of the plane and cuts each triangle that
        /// crosses it. cuts gets, for each cut triangle, the section edge from where its boundary
        /// leaves the kept side to where it comes back, as indices into the result.
        /// </summary>
        static Geometry3D Clip(Geometry3D geometry, Point3D point, Vector3D normal, out List<(int From, int To)> cuts)
        {
            var positions = geometry.Positions;
            var distance = new double[positions.Count];
            for (int i = 0; i < positions.Count; i++)
                distance[i] = Vector3D.DotProduct(positions[i] - point, normal);

            var sub = new Geometry3D();
            var kept = new Dictionary<int, int>();
            var crossings = new Dictionary<(int, int), int>();
            cuts = new List<(int, int)>();

            int Keep(int i)
            {
                if (!kept.TryGetValue(i, out var n))
                {
                    n = sub.Positions.Count;
                    sub.Positions.Add(positions[i]);
                    kept[i] = n;
                }
                return n;
            }

            // The crossing is always taken from the kept vertex, so both triangles sharing an
            // edge get the same point; a kept vertex on the plane is itself the crossing.
            int Cross(int inside, int outside)
            {
                if (distance[inside] == 0)
                    return Keep(inside);
                if (!crossings.TryGetValue((inside, outside), out var n))
                {
                    var t = distance[inside] / (distance[inside] - distance[outside]);
                    n = sub.Positions.Count;
                    sub.Positions.Add(positions[inside] + t * (positions[outside] - positions[inside]));
                    crossings[(inside, outside)] = n;
                }
                return n;
            }

            var indices = geometry.TriangleIndices;
            var polygon = new List<int>(4);
            for (int t = 0; t < indices.Count - 2; t += 3)
            {
                polygon.Clear();
                int leave = -1, enter = -1;
                for (int k = 0; k < 3; k++)
                {
                    int a = indices[t + k];
                    int b = indices[t + (k + 1) % 3];
                    bool aIn = distance[a] >= 0, bIn = distance[b] >= 0;
                    if (aIn)
                        polygon.Add(Keep(a));
                    if (aIn && !bIn)
                        polygon.Add(leave = Cross(a, b));
                    else if (!aIn && bIn)
                        polygon.Add(enter = Cross(b, a));
                }

                for (int k = 1; k < polygon.Count - 1; k++)
                    AddTriangle(sub, polygon[0], polygon[k], polygon[k + 1]);

                if (leave >= 0 && enter >= 0 && leave != enter)
                    cuts.Add((leave, enter));
            }
            return sub;
        }

        /// <summary>
        /// Chains the section edges into loops and closes each with its triangulation, wound
        /// against the loop so the cap faces away from the kept side like the clipped triangles.
        /// </summary>
        static void Cap(Geometry3D sub, List<(int From, int To)> cuts, TriangulationPlane triangulationPlane)
        {
            // Meshes that repeat vertices along seams give the same crossing point under
            // different indices; the loops are chained through the first index at each point.
            var first = new Dictionary<(double, double, double), int>();
            int Same(int i)
            {
                var p = sub.Positions[i];
                if (!first.TryGetValue((p.X, p.Y, p.Z), out var n))
                    first[(p.X, p.Y, p.Z)] = n = i;
                return n;
            }

            var next = new Dictionary<int, Queue<int>>();
            foreach (var cut in cuts)
            {
                int from = Same(cut.From), to = Same(cut.To);
                if (from == to)
                    continue;
                if (!next.TryGetValue(from, out var queue))
                    next[from] = queue = new Queue<int>();
                queue.Enqueue(to);
            }

            var triangulator = Triangulator.Activator();
            foreach (var start in next.Keys.ToList())
            {
                var loop = new List<int> { start };
                int current = start;
                while (next.TryGetValue(current, out var queue) && queue.Count > 0)
                {
                    current = queue.Dequeue();
                    if (current == start)
                        break;
                    loop.Add(current);
                }
                if (loop.Count < 3)
                    continue;

                var points = loop.ConvertAll(i => sub.Positions[i]);
                var triangles = triangulator.Triangulate(points, triangulationPlane);
                for (int k = 0; k < triangles.Count - 2; k += 3)
                    AddTriangle(sub, loop[triangles[k]], loop[triangles[k + 2]], loop[triangles[k + 1]]);
            }
        }

        static void AddTriangle(Geometry3D geometry, int a, int b, int c)
        {
            if (a == b || b == c || c == a)
                return;
            geometry.TriangleIndices.Add(a);
            geometry.TriangleIndices.Add(b);
            geometry.TriangleIndices.Add(c);
            geometry.Triangles.Add(new TriangleClass(geometry.Positions[a], geometry.Positions[b], geometry.Positions[c]));
        }
    }
}
