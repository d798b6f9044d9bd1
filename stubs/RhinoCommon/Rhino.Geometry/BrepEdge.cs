// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Geometry.BrepEdge.
namespace Rhino.Geometry
{
    /// <summary>A straight edge of a brep, with the number of faces that share it.</summary>
    public class BrepEdge : Curve
    {
        internal BrepEdge(Point3d[] points, EdgeAdjacency valence) : base(points)
        {
            Valence = valence;
        }

        public EdgeAdjacency Valence { get; }

        // A copy of an edge is a plain curve, as in Rhino.
        internal override GeometryBase Duplicate() => CopyUserStringsTo(new LineCurve(new Line(Points[0], Points[1])));
    }
}
