// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): the namespace
// Rhino.UI.Gumball, which the callers import but take nothing from. An internal type makes the
// namespace exist without adding a name to the callers' files.
namespace Rhino.UI.Gumball
{
    internal static class NamespacePlaceholder
    {
    }
}
