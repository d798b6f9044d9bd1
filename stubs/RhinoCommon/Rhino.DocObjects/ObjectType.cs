// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.DocObjects.ObjectType.
using System;

namespace Rhino.DocObjects
{
    [Flags]
    public enum ObjectType : uint
    {
        None = 0,
        Point = 1,
        Curve = 4,
        Surface = 8,
        Brep = 0x10,
        Mesh = 0x20,
        Annotation = 0x200,
        TextDot = 0x2000,
        PolysrfFilter = 0x200000,
        Extrusion = 0x40000000,
    }
}
