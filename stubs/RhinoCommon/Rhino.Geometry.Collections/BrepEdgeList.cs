// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry):
// Rhino.Geometry.Collections.BrepEdgeList, the edges of a brep (Brep.Edges).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry.Collections
{
    public class BrepEdgeList : IEnumerable<BrepEdge>
    {
        readonly List<BrepEdge> edges;

        internal BrepEdgeList(IEnumerable<BrepEdge> edges)
        {
            this.edges = edges.ToList();
        }

        public IEnumerator<BrepEdge> GetEnumerator() => edges.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
