// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry):
// Rhino.Geometry.Collections.BrepFaceList, the faces of a brep (Brep.Faces).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry.Collections
{
    public class BrepFaceList : IEnumerable<BrepFace>
    {
        readonly List<BrepFace> faces;

        internal BrepFaceList(IEnumerable<BrepFace> faces)
        {
            this.faces = faces.ToList();
        }

        public IEnumerator<BrepFace> GetEnumerator() => faces.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
