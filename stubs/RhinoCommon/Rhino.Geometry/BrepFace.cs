// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Geometry.BrepFace.
namespace Rhino.Geometry
{
    /// <summary>One planar face of a brep.</summary>
    public class BrepFace
    {
        readonly Brep brep;
        readonly int index;

        internal BrepFace(Brep brep, int index)
        {
            this.brep = brep;
            this.index = index;
        }

        /// <summary>Three or more vertices.</summary>
        public bool IsValid => brep.FaceLoops[index].Length >= 3;

        /// <summary>A one-face brep with a copy of this face (there are no render meshes to copy).</summary>
        public Brep DuplicateFace(bool duplicateMeshes) => brep.SubBrep(new[] { index });
    }
}
