// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Commands.Result.
namespace Rhino.Commands
{
    public enum Result
    {
        Success = 0,
        Cancel = 1,
    }
}
