// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Geometry.MeshFace.
namespace Rhino.Geometry
{
    /// <summary>A triangle (C equals D, as in Rhino) or a quad of vertex indices.</summary>
    public struct MeshFace
    {
        public MeshFace(int a, int b, int c)
        {
            A = a;
            B = b;
            C = c;
            D = c;
        }

        internal MeshFace(int a, int b, int c, int d)
        {
            A = a;
            B = b;
            C = c;
            D = d;
        }

        public int A { get; }
        public int B { get; }
        public int C { get; }
        public int D { get; }

        public bool IsQuad => C != D;
        public bool IsTriangle => C == D;
    }
}
