// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Geometry.ComponentIndex.
// The callers only pass it along; no member of it is read.
namespace Rhino.Geometry
{
    public struct ComponentIndex
    {
    }
}
