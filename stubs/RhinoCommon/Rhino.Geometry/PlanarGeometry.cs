// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): internal helpers for the
// planar-faced geometry of the stand-in (polygon normals, planarity, triangulation, vertex welding).
using System;
using System.Collections.Generic;

namespace Rhino.Geometry
{
    internal static class PlanarGeometry
    {
        internal static Vector3d Add(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        /// <summary>
        /// Newell's normal of a closed polygon: it points to the side from which the polygon runs
        /// counter-clockwise, and its length is twice the polygon's area.
        /// </summary>
        internal static Vector3d NewellNormal(IReadOnlyList<Point3d> polygon)
        {
            double x = 0, y = 0, z = 0;
            for (int i = 0; i < polygon.Count; i++)
            {
                var p = polygon[i];
                var q = polygon[(i + 1) % polygon.Count];
                x += (p.Y - q.Y) * (p.Z + q.Z);
                y += (p.Z - q.Z) * (p.X + q.X);
                z += (p.X - q.X) * (p.Y + q.Y);
            }
            return new Vector3d(x, y, z);
        }

        /// <summary>
        /// The plane of a polygon with non-zero area, through its first point, normal by Newell's
        /// rule; false when the area is zero or a point lies farther than tolerance from the plane.
        /// </summary>
        internal static bool TryGetPolygonPlane(IReadOnlyList<Point3d> polygon, double tolerance, out Plane plane)
        {
            plane = default;
            if (polygon.Count < 3)
                return false;
            var normal = NewellNormal(polygon);
            if (!normal.Unitize() || normal.Length == 0)
                return false;
            var candidate = new Plane(polygon[0], normal);
            foreach (var p in polygon)
            {
                if (Math.Abs(candidate.DistanceTo(p)) > Math.Max(tolerance, 0))
                    return false;
            }
            plane = candidate;
            return true;
        }

        /// <summary>
        /// Splits a simple planar polygon into triangles (indices into the polygon) by ear clipping in
        /// the polygon's plane; the triangles keep the polygon's orientation.
        /// </summary>
        internal static List<int[]> Triangulate(IReadOnlyList<Point3d> polygon)
        {
            var triangles = new List<int[]>();
            if (polygon.Count < 3)
                return triangles;
            var normal = NewellNormal(polygon);
            if (!normal.Unitize())
                return triangles;
            var frame = new Plane(polygon[0], normal);
            var u = new double[polygon.Count];
            var v = new double[polygon.Count];
            for (int i = 0; i < polygon.Count; i++)
            {
                var d = polygon[i] - frame.Origin;
                u[i] = Vector3d.Multiply(d, frame.XAxis);
                v[i] = Vector3d.Multiply(d, frame.YAxis);
            }

            double Cross(int a, int b, int c) => (u[b] - u[a]) * (v[c] - v[a]) - (v[b] - v[a]) * (u[c] - u[a]);

            // Twice-areas below this count as zero (collinear points).
            double size = 0;
            for (int i = 0; i < polygon.Count; i++)
                size = Math.Max(size, Math.Max(Math.Abs(u[i]), Math.Abs(v[i])));
            double zero = 1e-12 * size * size;

            var remaining = new List<int>();
            for (int i = 0; i < polygon.Count; i++)
                remaining.Add(i);

            while (remaining.Count > 3)
            {
                bool clipped = false;
                for (int k = 0; k < remaining.Count; k++)
                {
                    int a = remaining[(k + remaining.Count - 1) % remaining.Count];
                    int b = remaining[k];
                    int c = remaining[(k + 1) % remaining.Count];
                    double cross = Cross(a, b, c);
                    if (Math.Abs(cross) <= zero)
                    {
                        // A straight-through vertex adds no area; drop it.
                        remaining.RemoveAt(k);
                        clipped = true;
                        break;
                    }
                    if (cross < 0)
                        continue;
                    bool empty = true;
                    foreach (int p in remaining)
                    {
                        if (p == a || p == b || p == c)
                            continue;
                        if (Cross(a, b, p) >= 0 && Cross(b, c, p) >= 0 && Cross(c, a, p) >= 0)
                        {
                            empty = false;
                            break;
                        }
                    }
                    if (!empty)
                        continue;
                    triangles.Add(new[] { a, b, c });
                    remaining.RemoveAt(k);
                    clipped = true;
                    break;
                }
                if (!clipped)
                    break;
            }
            if (remaining.Count == 3 && Math.Abs(Cross(remaining[0], remaining[1], remaining[2])) > zero)
                triangles.Add(new[] { remaining[0], remaining[1], remaining[2] });
            else if (remaining.Count > 3)
            {
                // Not a simple polygon: close what is left as a fan.
                for (int i = 1; i + 1 < remaining.Count; i++)
                    triangles.Add(new[] { remaining[0], remaining[i], remaining[i + 1] });
            }
            return triangles;
        }

        /// <summary>True when a planar quad is convex, so it can stay one mesh quad.</summary>
        internal static bool IsConvexQuad(IReadOnlyList<Point3d> quad)
        {
            var normal = NewellNormal(quad);
            for (int i = 0; i < 4; i++)
            {
                var e1 = quad[(i + 1) % 4] - quad[i];
                var e2 = quad[(i + 2) % 4] - quad[(i + 1) % 4];
                if (!(Vector3d.Multiply(Vector3d.CrossProduct(e1, e2), normal) > 0))
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Merges points that lie within a tolerance of each other into one vertex.
    /// </summary>
    internal sealed class VertexWelder
    {
        readonly double tolerance;
        readonly double cell;
        readonly Dictionary<(long, long, long), List<int>> grid = new Dictionary<(long, long, long), List<int>>();

        internal VertexWelder(double tolerance)
        {
            this.tolerance = Math.Max(tolerance, 0);
            cell = Math.Max(this.tolerance, 1e-9);
        }

        internal List<Point3d> Points { get; } = new List<Point3d>();

        (long, long, long) Key(Point3d p) => ((long)Math.Floor(p.X / cell), (long)Math.Floor(p.Y / cell), (long)Math.Floor(p.Z / cell));

        internal int Add(Point3d point)
        {
            var key = Key(point);
            for (long i = -1; i <= 1; i++)
                for (long j = -1; j <= 1; j++)
                    for (long k = -1; k <= 1; k++)
                    {
                        if (grid.TryGetValue((key.Item1 + i, key.Item2 + j, key.Item3 + k), out var list))
                        {
                            foreach (int index in list)
                            {
                                if (Points[index].DistanceTo(point) <= tolerance)
                                    return index;
                            }
                        }
                    }
            Points.Add(point);
            if (!grid.TryGetValue(key, out var bucket))
                grid[key] = bucket = new List<int>();
            bucket.Add(Points.Count - 1);
            return Points.Count - 1;
        }
    }
}
