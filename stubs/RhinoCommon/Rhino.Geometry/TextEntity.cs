// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Geometry.TextEntity.
namespace Rhino.Geometry
{
    /// <summary>Text annotation. Nothing is laid out here, so its box is empty.</summary>
    public class TextEntity : GeometryBase
    {
        public TextEntity() : base(DocObjects.ObjectType.Annotation)
        {
        }

        public string PlainText { get; set; }

        internal override BoundingBox ComputeBoundingBox() => BoundingBox.Empty;

        internal override GeometryBase Duplicate() => CopyUserStringsTo(new TextEntity { PlainText = PlainText });

        internal override void Scale(double factor)
        {
        }
    }
}
