// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Geometry.Line.
namespace Rhino.Geometry
{
    public struct Line
    {
        public Line(Point3d from, Point3d to)
        {
            From = from;
            To = to;
        }

        public Point3d From { get; }
        public Point3d To { get; }

        public double FromX => From.X;
        public double FromY => From.Y;
        public double FromZ => From.Z;
        public double ToX => To.X;
        public double ToY => To.Y;
        public double ToZ => To.Z;

        public NurbsCurve ToNurbsCurve() => new NurbsCurve(new[] { From, To });
    }
}
