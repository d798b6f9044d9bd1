// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Geometry.CurveOffsetCornerStyle.
namespace Rhino.Geometry
{
    public enum CurveOffsetCornerStyle
    {
        Chamfer = 4,
    }
}
