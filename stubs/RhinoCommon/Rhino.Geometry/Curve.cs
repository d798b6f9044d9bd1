// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Geometry.Curve.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    /// <summary>
    /// Every curve here is a polyline through its points; the parameter t runs from 0 at the first
    /// point to Count - 1 at the last, one unit per segment.
    /// </summary>
    public abstract class Curve : GeometryBase
    {
        internal Curve(IEnumerable<Point3d> points) : base(DocObjects.ObjectType.Curve)
        {
            Points = points.ToList();
        }

        internal List<Point3d> Points { get; private set; }

        public bool IsClosed => Points.Count >= 4 && Points[0].DistanceTo(Points[Points.Count - 1]) <= RhinoMath.ZeroTolerance;

        public double GetLength()
        {
            double length = 0;
            for (int i = 0; i + 1 < Points.Count; i++)
                length += Points[i].DistanceTo(Points[i + 1]);
            return length;
        }

        /// <summary>
        /// The plane of a planar curve (through its first point; a closed curve runs counter-clockwise
        /// about the normal). A straight curve gets a plane that contains it. False when a point lies
        /// farther than tolerance from the plane.
        /// </summary>
        public bool TryGetPlane(out Plane plane, double tolerance)
        {
            plane = default;
            if (Points.Count < 2)
                return false;
            var normal = PlanarGeometry.NewellNormal(Points);
            if (!normal.Unitize())
            {
                var direction = Points.Select(p => p - Points[0]).OrderByDescending(d => d.Length).First();
                if (!direction.Unitize())
                    return false;
                normal = new Plane(Points[0], direction).XAxis;
            }
            var candidate = new Plane(Points[0], normal);
            if (Points.Any(p => Math.Abs(candidate.DistanceTo(p)) > Math.Max(tolerance, 0)))
                return false;
            plane = candidate;
            return true;
        }

        /// <summary>Offsetting needs the NURBS kernel: null, as Rhino answers when it finds no offset.</summary>
        public Curve[] Offset(Plane plane, double distance, double tolerance, CurveOffsetCornerStyle cornerStyle) => null;

        /// <summary>Closest-point search needs the NURBS kernel: false, as when Rhino finds none.</summary>
        public bool ClosestPoint(Point3d testPoint, out double t)
        {
            t = 0;
            return false;
        }

        /// <summary>Closest-point search needs the NURBS kernel: false, as when Rhino finds none.</summary>
        public bool ClosestPoints(Curve otherCurve, out Point3d pointOnThisCurve, out Point3d pointOnOtherCurve)
        {
            pointOnThisCurve = Point3d.Unset;
            pointOnOtherCurve = Point3d.Unset;
            return false;
        }

        /// <summary>The unit direction of the segment at parameter t.</summary>
        public Vector3d TangentAt(double t)
        {
            if (Points.Count < 2)
                return Vector3d.Unset;
            int segment = Math.Max(0, Math.Min(Points.Count - 2, (int)Math.Floor(t)));
            var tangent = Points[segment + 1] - Points[segment];
            return tangent.Unitize() ? tangent : Vector3d.Unset;
        }

        public bool TryGetPolyline(out Polyline polyline)
        {
            polyline = new Polyline(Points);
            return Points.Count >= 2;
        }

        /// <summary>The curve's points, with segments longer than maximumLength divided evenly.</summary>
        public PolylineCurve ToPolyline(double tolerance, double angleTolerance, double minimumLength, double maximumLength)
        {
            if (Points.Count < 2)
                return null;
            var points = new List<Point3d> { Points[0] };
            for (int i = 0; i + 1 < Points.Count; i++)
            {
                var a = Points[i];
                var b = Points[i + 1];
                int parts = maximumLength > 0 ? Math.Max(1, (int)Math.Ceiling(a.DistanceTo(b) / maximumLength)) : 1;
                for (int k = 1; k <= parts; k++)
                    points.Add(a + (b - a) * ((double)k / parts));
            }
            return new PolylineCurve(points);
        }

        public Curve DuplicateCurve() => (Curve)Duplicate();

        /// <summary>
        /// A degree-1 curve through the points (curves here are polylines); null for fewer than two
        /// points.
        /// </summary>
        public static Curve CreateInterpolatedCurve(IEnumerable<Point3d> points, int degree)
        {
            var list = points?.ToList();
            if (list == null || list.Count < 2)
                return null;
            return new NurbsCurve(list);
        }

        /// <summary>Fillets need the NURBS kernel: the unset arc, as Rhino answers when no fillet is found.</summary>
        public static Arc CreateFillet(Curve curve0, Curve curve1, double radius, double t0Base, double t1Base) => default;

        /// <summary>
        /// Joins curves whose ends lie within joinTolerance into polylines (reversing curves where
        /// needed); a chain whose two ends meet is closed.
        /// </summary>
        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves, double joinTolerance)
        {
            var pieces = inputCurves?.Where(c => c != null && c.Points.Count >= 2).Select(c => new List<Point3d>(c.Points)).ToList()
                ?? new List<List<Point3d>>();
            var joined = new List<Curve>();
            bool Near(Point3d a, Point3d b) => a.DistanceTo(b) <= Math.Max(joinTolerance, RhinoMath.ZeroTolerance);

            while (pieces.Count > 0)
            {
                var chain = pieces[0];
                pieces.RemoveAt(0);
                bool extended = true;
                while (extended && !(chain.Count > 2 && Near(chain[0], chain[chain.Count - 1])))
                {
                    extended = false;
                    for (int i = 0; i < pieces.Count; i++)
                    {
                        var piece = pieces[i];
                        var start = chain[0];
                        var end = chain[chain.Count - 1];
                        if (Near(piece[0], end))
                            chain.AddRange(piece.Skip(1));
                        else if (Near(piece[piece.Count - 1], end))
                            chain.AddRange(Enumerable.Reverse(piece).Skip(1));
                        else if (Near(piece[piece.Count - 1], start))
                            chain.InsertRange(0, piece.Take(piece.Count - 1));
                        else if (Near(piece[0], start))
                            chain.InsertRange(0, Enumerable.Reverse(piece).Take(piece.Count - 1));
                        else
                            continue;
                        pieces.RemoveAt(i);
                        extended = true;
                        break;
                    }
                }
                if (chain.Count > 3 && Near(chain[0], chain[chain.Count - 1]))
                    chain[chain.Count - 1] = chain[0];
                joined.Add(new PolylineCurve(chain));
            }
            return joined.ToArray();
        }

        internal override BoundingBox ComputeBoundingBox() => BoundingBox.FromPoints(Points);

        internal override void Scale(double factor) => Points = Points.Select(p => Scaled(p, factor)).ToList();
    }

    /// <summary>Rhino.Geometry.NurbsCurve: here the polyline through its control points (degree 1).</summary>
    public class NurbsCurve : Curve
    {
        internal NurbsCurve(IEnumerable<Point3d> points) : base(points)
        {
        }

        internal override GeometryBase Duplicate() => CopyUserStringsTo(new NurbsCurve(Points));
    }

    /// <summary>Rhino.Geometry.PolylineCurve.</summary>
    public class PolylineCurve : Curve
    {
        public PolylineCurve(IEnumerable<Point3d> points) : base(points)
        {
        }

        public Polyline ToPolyline() => new Polyline(Points);

        internal override GeometryBase Duplicate() => CopyUserStringsTo(new PolylineCurve(Points));
    }

    /// <summary>Rhino.Geometry.LineCurve.</summary>
    public class LineCurve : Curve
    {
        public LineCurve(Line line) : base(new[] { line.From, line.To })
        {
        }

        internal override GeometryBase Duplicate() => CopyUserStringsTo(new LineCurve(new Line(Points[0], Points[Points.Count - 1])));
    }
}
