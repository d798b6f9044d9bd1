// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Geometry.Ray3d.
namespace Rhino.Geometry
{
    public struct Ray3d
    {
        public Ray3d(Point3d position, Vector3d direction)
        {
            Position = position;
            Direction = direction;
        }

        internal Point3d Position { get; }
        internal Vector3d Direction { get; }
    }
}
