// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Geometry.Vector3f,
// the single-precision vector of mesh normals.
namespace Rhino.Geometry
{
    public struct Vector3f
    {
        internal Vector3f(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float X { get; }
        public float Y { get; }
        public float Z { get; }
    }
}
