// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Geometry.TextDot.
namespace Rhino.Geometry
{
    public class TextDot : GeometryBase
    {
        public TextDot(string text, Point3d location) : base(DocObjects.ObjectType.TextDot)
        {
            Text = text;
            Point = location;
        }

        internal string Text { get; }
        internal Point3d Point { get; private set; }

        internal override BoundingBox ComputeBoundingBox() => new BoundingBox(Point, Point);

        internal override GeometryBase Duplicate() => CopyUserStringsTo(new TextDot(Text, Point));

        internal override void Scale(double factor) => Point = Scaled(Point, factor);
    }
}
