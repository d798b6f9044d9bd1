// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry):
// Rhino.Geometry.Collections.MeshFaceList, the faces of a mesh (Mesh.Faces).
using System.Collections;
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
    public class MeshFaceList : IEnumerable<MeshFace>
    {
        internal MeshFaceList()
        {
        }

        internal List<MeshFace> Items { get; } = new List<MeshFace>();

        public int Count => Items.Count;

        /// <summary>Adds a face and returns its index.</summary>
        public int AddFace(MeshFace face)
        {
            Items.Add(face);
            return Items.Count - 1;
        }

        /// <summary>
        /// Splits every quad ABCD into the triangles ABC and ACD, keeping the orientation. True when
        /// a quad was split.
        /// </summary>
        public bool ConvertQuadsToTriangles()
        {
            bool converted = false;
            for (int i = Items.Count - 1; i >= 0; i--)
            {
                var face = Items[i];
                if (!face.IsQuad)
                    continue;
                Items[i] = new MeshFace(face.A, face.B, face.C);
                Items.Insert(i + 1, new MeshFace(face.A, face.C, face.D));
                converted = true;
            }
            return converted;
        }

        public IEnumerator<MeshFace> GetEnumerator() => Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
