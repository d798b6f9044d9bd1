// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry):
// Rhino.Input.Custom.GetObjectGeometryFilter.
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Input.Custom
{
    public delegate bool GetObjectGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex);
}
