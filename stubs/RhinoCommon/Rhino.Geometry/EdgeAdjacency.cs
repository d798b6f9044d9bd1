// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Geometry.EdgeAdjacency.
namespace Rhino.Geometry
{
    public enum EdgeAdjacency
    {
        /// <summary>The edge belongs to one face.</summary>
        Naked = 1,
        /// <summary>The edge is shared by two faces.</summary>
        Interior = 2,
        /// <summary>The edge is shared by more than two faces.</summary>
        NonManifold = 3,
    }
}
