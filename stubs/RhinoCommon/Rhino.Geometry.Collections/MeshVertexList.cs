// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry):
// Rhino.Geometry.Collections.MeshVertexList, the vertices of a mesh (Mesh.Vertices).
using System.Collections;
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
    public class MeshVertexList : IEnumerable<Point3f>
    {
        internal MeshVertexList()
        {
        }

        internal List<Point3f> Items { get; } = new List<Point3f>();

        public int Count => Items.Count;

        public Point3f this[int index] => Items[index];

        /// <summary>Adds a vertex and returns its index.</summary>
        public int Add(double x, double y, double z)
        {
            Items.Add(new Point3f((float)x, (float)y, (float)z));
            return Items.Count - 1;
        }

        public IEnumerator<Point3f> GetEnumerator() => Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
