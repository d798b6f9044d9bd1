// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): the geometry of a point
// object (Rhino's Rhino.Geometry.Point). Internal: a public type named Point would clash with the
// WPF and System.Drawing points in the callers' files.
namespace Rhino.Geometry
{
    internal sealed class PointGeometry : GeometryBase
    {
        internal PointGeometry(Point3d location) : base(DocObjects.ObjectType.Point)
        {
            Location = location;
        }

        internal Point3d Location { get; private set; }

        internal override BoundingBox ComputeBoundingBox() => new BoundingBox(Location, Location);

        internal override GeometryBase Duplicate() => CopyUserStringsTo(new PointGeometry(Location));

        internal override void Scale(double factor) => Location = Scaled(Location, factor);
    }
}
