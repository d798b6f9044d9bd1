// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.DocObjects.ObjectColorSource.
namespace Rhino.DocObjects
{
    public enum ObjectColorSource
    {
        ColorFromLayer = 0,
        ColorFromObject = 1,
    }
}
