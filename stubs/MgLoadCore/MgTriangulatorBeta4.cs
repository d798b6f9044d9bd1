// Stand-in for MgLoadCore (the hydrostatics and mesh library, not served by any registry): an ear-clipping triangulator.
using System.Collections.Generic;
using MgLoadCore.Geometry;

namespace MgLoadCore
{
    /// <summary>
    /// Ear clipping of the polygon projected on the plane. When no ear is left (a degenerate or
    /// self-touching remainder) the rest is closed as a fan from its first corner, which still
    /// gives the polygon's signed area.
    /// </summary>
    public class MgTriangulatorBeta4 : Triangulator
    {
        public override List<int> Triangulate(IList<Point3D> polygon, TriangulationPlane plane)
        {
            var u = new double[polygon.Count];
            var v = new double[polygon.Count];
            for (int i = 0; i < polygon.Count; i++)
            {
                var p = polygon[i];
                u[i] = plane == TriangulationPlane.YZ ? p.Y : p.X;
                v[i] = plane == TriangulationPlane.XY ? p.Y : p.Z;
            }

            double area = 0;
            for (int i = 0; i < polygon.Count; i++)
            {
                int j = (i + 1) % polygon.Count;
                area += u[i] * v[j] - u[j] * v[i];
            }
            double sign = area < 0 ? -1 : 1;

            var result = new List<int>();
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
                    if (sign * Cross(u, v, a, b, c) <= 0)
                        continue;

                    bool empty = true;
                    foreach (int p in remaining)
                    {
                        if (p == a || p == b || p == c)
                            continue;
                        if (sign * Cross(u, v, a, b, p) >= 0 && sign * Cross(u, v, b, c, p) >= 0 && sign * Cross(u, v, c, a, p) >= 0)
                        {
                            empty = false;
                            break;
                        }
                    }
                    if (!empty)
                        continue;

                    result.Add(a);
                    result.Add(b);
                    result.Add(c);
                    remaining.RemoveAt(k);
                    clipped = true;
                    break;
                }

                if (!clipped)
                    break;
            }

            for (int k = 1; k < remaining.Count - 1; k++)
            {
                result.Add(remaining[0]);
                result.Add(remaining[k]);
                result.Add(remaining[k + 1]);
            }
            return result;
        }

        static double Cross(double[] u, double[] v, int a, int b, int c)
        {
            return (u[b] - u[a]) * (v[c] - v[a]) - (v[b] - v[a]) * (u[c] - u[a]);
        }
    }
}
