// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Geometry.Mesh.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    /// <summary>Vertices, triangle and quad faces, and (optionally) one normal per vertex.</summary>
    public class Mesh : GeometryBase
    {
        public Mesh() : base(DocObjects.ObjectType.Mesh)
        {
            Vertices = new MeshVertexList();
            Faces = new MeshFaceList();
            Normals = new MeshVertexNormalList(this);
        }

        public MeshVertexList Vertices { get; }
        public MeshFaceList Faces { get; }
        public MeshVertexNormalList Normals { get; }

        /// <summary>
        /// One mesh per brep face, oriented like the face: a triangle stays a triangle, a convex
        /// quad a quad, and any other polygon is split into triangles. The faces are planar, so the
        /// meshing parameters do not change the result.
        /// </summary>
        public static Mesh[] CreateFromBrep(Brep brep, MeshingParameters meshingParameters)
        {
            if (brep == null)
                return Array.Empty<Mesh>();
            var meshes = new List<Mesh>();
            for (int f = 0; f < brep.FaceLoops.Count; f++)
            {
                var mesh = FromPolygon(brep.FacePoints(f));
                if (mesh != null)
                    meshes.Add(mesh);
            }
            return meshes.ToArray();
        }

        /// <summary>The closed polyline's area as a mesh; null when it is not closed or has no area.</summary>
        public static Mesh CreateFromClosedPolyline(Polyline polyline)
        {
            if (polyline == null || !polyline.IsClosed)
                return null;
            return FromPolygon(polyline.Take(polyline.Count - 1).ToList());
        }

        static Mesh FromPolygon(IReadOnlyList<Point3d> polygon)
        {
            var mesh = new Mesh();
            foreach (var p in polygon)
                mesh.Vertices.Add(p.X, p.Y, p.Z);
            if (polygon.Count == 4 && PlanarGeometry.IsConvexQuad(polygon))
                mesh.Faces.AddFace(new MeshFace(0, 1, 2, 3));
            else
            {
                foreach (var t in PlanarGeometry.Triangulate(polygon))
                    mesh.Faces.AddFace(new MeshFace(t[0], t[1], t[2]));
            }
            if (mesh.Faces.Count == 0)
                return null;
            mesh.Normals.ComputeNormals();
            return mesh;
        }

        /// <summary>Adds the other mesh's vertices and faces (vertices are not merged).</summary>
        public void Append(Mesh other)
        {
            if (other == null)
                return;
            int offset = Vertices.Count;
            bool keepNormals = Normals.Items.Count == Vertices.Count && other.Normals.Items.Count == other.Vertices.Count;
            Vertices.Items.AddRange(other.Vertices.Items);
            foreach (var face in other.Faces.Items)
                Faces.Items.Add(new MeshFace(face.A + offset, face.B + offset, face.C + offset, face.D + offset));
            if (keepNormals)
                Normals.Items.AddRange(other.Normals.Items);
            else
                Normals.Items.Clear();
        }

        /// <summary>Mesh reduction is not available here: the mesh is left unchanged and false returned.</summary>
        public bool Reduce(int desiredPolygonCount, bool allowDistortion, int accuracy, bool normalizeSize) => false;

        /// <summary>Mesh reduction is not available here: the mesh is left unchanged and false returned.</summary>
        public bool Reduce(int desiredPolygonCount, bool allowDistortion, int accuracy, bool normalizeSize, bool threaded) => false;

        /// <summary>
        /// The enclosed volume by the divergence theorem over the faces: positive for a closed mesh
        /// whose faces point outward.
        /// </summary>
        public double Volume()
        {
            if (Vertices.Count == 0)
                return 0;
            Point3d origin = Vertices[0];
            double sixTimes = 0;
            foreach (var t in Triangles())
            {
                var a = (Point3d)Vertices[t.Item1] - origin;
                var b = (Point3d)Vertices[t.Item2] - origin;
                var c = (Point3d)Vertices[t.Item3] - origin;
                sixTimes += Vector3d.Multiply(a, Vector3d.CrossProduct(b, c));
            }
            return sixTimes / 6.0;
        }

        IEnumerable<(int, int, int)> Triangles()
        {
            foreach (var face in Faces.Items)
            {
                yield return (face.A, face.B, face.C);
                if (face.IsQuad)
                    yield return (face.A, face.C, face.D);
            }
        }

        /// <summary>Splitting needs Rhino's mesh kernel: an empty array, as when Rhino finds no cut.</summary>
        public Mesh[] Split(Plane plane) => Array.Empty<Mesh>();

        /// <summary>Reverses the face orientation and/or the vertex normals (face normals are not stored).</summary>
        public void Flip(bool vertexNormals, bool faceNormals, bool faceOrientation)
        {
            if (faceOrientation)
            {
                for (int i = 0; i < Faces.Items.Count; i++)
                {
                    var f = Faces.Items[i];
                    Faces.Items[i] = f.IsQuad ? new MeshFace(f.A, f.D, f.C, f.B) : new MeshFace(f.A, f.C, f.B);
                }
            }
            if (vertexNormals)
            {
                for (int i = 0; i < Normals.Items.Count; i++)
                {
                    var n = Normals.Items[i];
                    Normals.Items[i] = new Vector3f(-n.X, -n.Y, -n.Z);
                }
            }
        }

        public void RebuildNormals() => Normals.ComputeNormals();

        /// <summary>Removes vertices no face uses. True on success.</summary>
        public bool Compact()
        {
            var used = new bool[Vertices.Count];
            foreach (var f in Faces.Items)
            {
                used[f.A] = used[f.B] = used[f.C] = used[f.D] = true;
            }
            var map = new int[Vertices.Count];
            var vertices = new List<Point3f>();
            var normals = new List<Vector3f>();
            bool keepNormals = Normals.Items.Count == Vertices.Count;
            for (int i = 0; i < used.Length; i++)
            {
                map[i] = vertices.Count;
                if (!used[i])
                    continue;
                vertices.Add(Vertices.Items[i]);
                if (keepNormals)
                    normals.Add(Normals.Items[i]);
            }
            Vertices.Items.Clear();
            Vertices.Items.AddRange(vertices);
            Normals.Items.Clear();
            Normals.Items.AddRange(normals);
            for (int i = 0; i < Faces.Items.Count; i++)
            {
                var f = Faces.Items[i];
                Faces.Items[i] = new MeshFace(map[f.A], map[f.B], map[f.C], map[f.D]);
            }
            return true;
        }

        /// <summary>Mesh repair is not available here: nothing is moved and false returned.</summary>
        public bool HealNakedEdges(double distance) => false;

        /// <summary>
        /// True when the point lies inside the closed mesh (an odd number of face crossings along a
        /// ray). A point within tolerance of a face counts as inside unless strictlyIn is set.
        /// </summary>
        public bool IsPointInside(Point3d point, double tolerance, bool strictlyIn)
        {
            var direction = new Vector3d(1, 0.3183098861837907, 0.2718281828459045);
            direction.Unitize();
            int crossings = 0;
            foreach (var t in Triangles())
            {
                Point3d a = Vertices[t.Item1], b = Vertices[t.Item2], c = Vertices[t.Item3];
                if (DistanceToTriangle(point, a, b, c) <= tolerance)
                    return !strictlyIn;
                if (RayHitsTriangle(point, direction, a, b, c))
                    crossings++;
            }
            return crossings % 2 == 1;
        }

        // Möller–Trumbore: true when the ray from origin along direction passes through the triangle.
        static bool RayHitsTriangle(Point3d origin, Vector3d direction, Point3d a, Point3d b, Point3d c)
        {
            var e1 = b - a;
            var e2 = c - a;
            var p = Vector3d.CrossProduct(direction, e2);
            double det = Vector3d.Multiply(e1, p);
            if (Math.Abs(det) < 1e-300)
                return false;
            var s = origin - a;
            double u = Vector3d.Multiply(s, p) / det;
            if (u < 0 || u > 1)
                return false;
            var q = Vector3d.CrossProduct(s, e1);
            double v = Vector3d.Multiply(direction, q) / det;
            if (v < 0 || u + v > 1)
                return false;
            return Vector3d.Multiply(e2, q) / det > 0;
        }

        // Distance from p to the nearest point of triangle abc.
        static double DistanceToTriangle(Point3d p, Point3d a, Point3d b, Point3d c)
        {
            var ab = b - a;
            var ac = c - a;
            var ap = p - a;
            double d1 = Vector3d.Multiply(ab, ap), d2 = Vector3d.Multiply(ac, ap);
            if (d1 <= 0 && d2 <= 0)
                return p.DistanceTo(a);
            var bp = p - b;
            double d3 = Vector3d.Multiply(ab, bp), d4 = Vector3d.Multiply(ac, bp);
            if (d3 >= 0 && d4 <= d3)
                return p.DistanceTo(b);
            double vc = d1 * d4 - d3 * d2;
            if (vc <= 0 && d1 >= 0 && d3 <= 0)
                return p.DistanceTo(a + ab * (d1 / (d1 - d3)));
            var cp = p - c;
            double d5 = Vector3d.Multiply(ab, cp), d6 = Vector3d.Multiply(ac, cp);
            if (d6 >= 0 && d5 <= d6)
                return p.DistanceTo(c);
            double vb = d5 * d2 - d1 * d6;
            if (vb <= 0 && d2 >= 0 && d6 <= 0)
                return p.DistanceTo(a + ac * (d2 / (d2 - d6)));
            double va = d3 * d6 - d5 * d4;
            if (va <= 0 && d4 - d3 >= 0 && d5 - d6 >= 0)
                return p.DistanceTo(b + (c - b) * ((d4 - d3) / (d4 - d3 + d5 - d6)));
            double denom = 1.0 / (va + vb + vc);
            return p.DistanceTo(a + ab * (vb * denom) + ac * (vc * denom));
        }

        internal override BoundingBox ComputeBoundingBox() => BoundingBox.FromPoints(Vertices.Items.Select(v => (Point3d)v));

        internal override GeometryBase Duplicate()
        {
            var copy = new Mesh();
            copy.Append(this);
            return CopyUserStringsTo(copy);
        }

        internal override void Scale(double factor)
        {
            for (int i = 0; i < Vertices.Items.Count; i++)
            {
                var v = Vertices.Items[i];
                Vertices.Items[i] = new Point3f((float)(v.X * factor), (float)(v.Y * factor), (float)(v.Z * factor));
            }
        }
    }
}
