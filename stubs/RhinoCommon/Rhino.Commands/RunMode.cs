// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Commands.RunMode.
namespace Rhino.Commands
{
    public enum RunMode
    {
        Interactive = 0,
    }
}
