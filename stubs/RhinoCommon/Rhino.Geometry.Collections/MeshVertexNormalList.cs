// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry):
// Rhino.Geometry.Collections.MeshVertexNormalList, the vertex normals of a mesh (Mesh.Normals).
using System.Collections;
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
    public class MeshVertexNormalList : IEnumerable<Vector3f>
    {
        readonly Mesh mesh;

        internal MeshVertexNormalList(Mesh mesh)
        {
            this.mesh = mesh;
        }

        internal List<Vector3f> Items { get; } = new List<Vector3f>();

        /// <summary>
        /// One normal per vertex: the unit sum of the (area-weighted) normals of the faces that use
        /// it. False for a mesh without faces.
        /// </summary>
        public bool ComputeNormals()
        {
            var sums = new Vector3d[mesh.Vertices.Count];
            foreach (var face in mesh.Faces)
            {
                var corners = face.IsQuad ? new[] { face.A, face.B, face.C, face.D } : new[] { face.A, face.B, face.C };
                var normal = PlanarGeometry.NewellNormal(System.Array.ConvertAll(corners, i => (Point3d)mesh.Vertices[i]));
                foreach (int i in corners)
                    sums[i] = PlanarGeometry.Add(sums[i], normal);
            }
            Items.Clear();
            foreach (var sum in sums)
            {
                var n = sum;
                if (!n.Unitize())
                    n = new Vector3d(0, 0, 0);
                Items.Add(new Vector3f((float)n.X, (float)n.Y, (float)n.Z));
            }
            return mesh.Faces.Count > 0;
        }

        public IEnumerator<Vector3f> GetEnumerator() => Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
