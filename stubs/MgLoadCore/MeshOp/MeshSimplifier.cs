// Stand-in for MgLoadCore (the hydrostatics and mesh library, not served by any registry): mesh reduction that keeps the shape.
using System;
using System.Collections.Generic;
using System.Linq;
using MgLoadCore.Geometry;

namespace MgLoadCore.MeshOp
{
    public static class MeshSimplifier
    {
        /// <summary>
        /// A copy of the mesh with about ratio times its triangles, e.g. 0.3 of 1000 aims at 300.
        /// Only vertices inside a flat region are removed (collapsed onto a neighbour), so the
        /// shape, and with it every volume, is kept; a mesh with too few such vertices stays
        /// above the aim. Edges used by one triangle only (seams, holes) are never moved.
        /// </summary>
        public static Geometry3D Reduce(Geometry3D geometry, double ratio)
        {
            var positions = geometry.Positions;
            var triangles = new List<int[]>();
            for (int i = 0; i < geometry.TriangleIndices.Count - 2; i += 3)
                triangles.Add(new[] { geometry.TriangleIndices[i], geometry.TriangleIndices[i + 1], geometry.TriangleIndices[i + 2] });

            var alive = new bool[triangles.Count];
            for (int i = 0; i < alive.Length; i++)
                alive[i] = true;
            int count = triangles.Count;
            double target = triangles.Count * ratio;

            bool progress = true;
            while (count > target && progress)
            {
                progress = false;
                var around = new Dictionary<int, List<int>>();
                var edgeUse = new Dictionary<(int, int), int>();
                for (int t = 0; t < triangles.Count; t++)
                {
                    if (!alive[t])
                        continue;
                    for (int k = 0; k < 3; k++)
                    {
                        int a = triangles[t][k], b = triangles[t][(k + 1) % 3];
                        if (!around.TryGetValue(a, out var list))
                            around[a] = list = new List<int>();
                        list.Add(t);
                        var edge = (Math.Min(a, b), Math.Max(a, b));
                        edgeUse[edge] = edgeUse.TryGetValue(edge, out var n) ? n + 1 : 1;
                    }
                }

                // A vertex whose neighbourhood changed in this pass waits for the next one.
                var touched = new HashSet<int>();
                foreach (var v in around.Keys.ToList())
                {
                    if (count <= target)
                        break;
                    if (touched.Contains(v))
                        continue;

                    var star = around[v];
                    var neighbours = new HashSet<int>(star.SelectMany(t => triangles[t]).Where(w => w != v));
                    if (neighbours.Any(w => touched.Contains(w) || edgeUse[(Math.Min(v, w), Math.Max(v, w))] != 2))
                        continue;

                    var planeNormal = Normal(positions, triangles[star[0]]);
                    if (planeNormal.Length == 0 || star.Any(t => !SameDirection(Normal(positions, triangles[t]), planeNormal)))
                        continue;

                    foreach (var u in neighbours)
                    {
                        if (!CanCollapse(positions, triangles, star, v, u, planeNormal, around))
                            continue;

                        foreach (var t in star)
                        {
                            if (triangles[t].Contains(u))
                            {
                                alive[t] = false;
                                count--;
                            }
                            else
                            {
                                triangles[t][Array.IndexOf(triangles[t], v)] = u;
                            }
                        }
                        touched.Add(v);
                        touched.UnionWith(neighbours);
                        progress = true;
                        break;
                    }
                }
            }

            var result = new Geometry3D();
            var map = new Dictionary<int, int>();
            for (int t = 0; t < triangles.Count; t++)
            {
                if (!alive[t])
                    continue;
                foreach (var i in triangles[t])
                {
                    if (!map.TryGetValue(i, out var n))
                    {
                        map[i] = n = result.Positions.Count;
                        result.Positions.Add(positions[i]);
                    }
                    result.TriangleIndices.Add(n);
                }
                var last = result.TriangleIndices.Count - 3;
                result.Triangles.Add(new TriangleClass(result.Positions[result.TriangleIndices[last]], result.Positions[result.TriangleIndices[last + 1]], result.Positions[result.TriangleIndices[last + 2]]));
            }
            return result;
        }

        /// <summary>
        /// Moving v onto u keeps the flat region covered when v and u share exactly the two
        /// triangles on their edge and every other triangle around v stays facing the same way
        /// with a non-zero area.
        /// </summary>
        static bool CanCollapse(List<Point3D> positions, List<int[]> triangles, List<int> star, int v, int u, Vector3D planeNormal, Dictionary<int, List<int>> around)
        {
            var shared = star.Where(t => triangles[t].Contains(u)).ToList();
            if (shared.Count != 2)
                return false;

            var opposite = new HashSet<int>(shared.SelectMany(t => triangles[t]).Where(w => w != v && w != u));
            var ofV = new HashSet<int>(star.SelectMany(t => triangles[t]).Where(w => w != v && w != u));
            var ofU = new HashSet<int>(around[u].SelectMany(t => triangles[t]).Where(w => w != v && w != u));
            ofV.IntersectWith(ofU);
            if (!ofV.SetEquals(opposite))
                return false;

            foreach (var t in star)
            {
                if (shared.Contains(t))
                    continue;
                var moved = triangles[t].Select(w => w == v ? u : w).ToArray();
                var n = Normal(positions, moved);
                if (n.Length <= 1e-12 * planeNormal.Length || !SameDirection(n, planeNormal))
                    return false;
            }
            return true;
        }

        static Vector3D Normal(List<Point3D> positions, int[] triangle)
        {
            return Vector3D.CrossProduct(positions[triangle[1]] - positions[triangle[0]], positions[triangle[2]] - positions[triangle[0]]);
        }

        static bool SameDirection(Vector3D a, Vector3D b)
        {
            double la = a.Length, lb = b.Length;
            return la > 0 && lb > 0 && Vector3D.DotProduct(a, b) >= la * lb * (1 - 1e-12);
        }
    }
}
