// Stand-in for MgLoadCore (the hydrostatics and mesh library, not served by any registry): volume integration over a triangle mesh.
using System.Collections.Generic;

namespace MgLoadCore.Geometry
{
    static class Tetrahedra
    {
        /// <summary>
        /// Sums the signed volumes of the tetrahedra from apex to each complete triangle, and
        /// their first moment (volume times centroid, in absolute coordinates). For a closed mesh
        /// the sum is the enclosed volume whatever the apex; an open mesh whose missing faces lie
        /// in one plane gives the same sums when apex lies in that plane.
        /// </summary>
        public static double Integrate(List<Point3D> positions, List<int> indices, Point3D apex, out Vector3D moment)
        {
            double volume = 0, mx = 0, my = 0, mz = 0;
            for (int i = 0; i < indices.Count - 2; i += 3)
            {
                var a = positions[indices[i]];
                var b = positions[indices[i + 1]];
                var c = positions[indices[i + 2]];
                var v = Vector3D.DotProduct(a - apex, Vector3D.CrossProduct(b - apex, c - apex)) / 6;
                volume += v;
                mx += v * (apex.X + a.X + b.X + c.X) / 4;
                my += v * (apex.Y + a.Y + b.Y + c.Y) / 4;
                mz += v * (apex.Z + a.Z + b.Z + c.Z) / 4;
            }
            moment = new Vector3D(mx, my, mz);
            return volume;
        }
    }
}
