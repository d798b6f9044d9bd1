// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Input.GetResult.
namespace Rhino.Input
{
    public enum GetResult
    {
        Cancel = 1,
        Option = 3,
        Object = 12,
    }
}
