using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace GarroVan.PlugIn.Shared.RhinoHelpers
{
    /// <summary>
    /// Builds lines perpendicular to a closed planar curve, at the points where its inward offset
    /// crosses a Brep.
    /// </summary>
    public static class CurveOffsetHelper
    {
        /// <summary>
        /// Lines are keyed by the sign of the intersection point's Y value (-1, 0 or 1), so at most
        /// one line per sign is returned: of several points with the same sign, the one furthest
        /// from Y zero is kept.
        /// </summary>
        public static Dictionary<int, Line> GetPerpendicularOffsetLine(Curve closedCurve, Brep brep, double offsetDistance, double tolerance)
        {
            // Returns null if the curve is open or not planar within the tolerance, since the
            // offset and the normal both need a plane.
            if (!closedCurve.IsClosed || !closedCurve.TryGetPlane(out Plane plane, tolerance))
                return null;

            // A negative distance is passed to Offset, and only the first resulting curve is used
            // below.
            var offsetCurves = closedCurve.Offset(plane, -offsetDistance, tolerance, CurveOffsetCornerStyle.Chamfer);

            if (offsetCurves == null || offsetCurves.Length == 0)
                return null;

            if (!Intersection.CurveBrep(offsetCurves[0], brep, tolerance, out Curve[] overlap, out Point3d[] intersectionPoints)
                || intersectionPoints == null || intersectionPoints.Length == 0)
                return null;

            var lines = new Dictionary<int, Line>();
            foreach (var intersectionPoint in intersectionPoints)
            {
                var ySign = System.Math.Sign(intersectionPoint.Y);
                // Any failed step returns null for the whole result, even if some lines were
                // already built.
                if (!closedCurve.ClosestPoint(intersectionPoint, out double t))
                    return null;
                // Tangent × plane normal lies in the plane, at right angles to the curve. Its
                // direction depends on the curve orientation.
                var vec = Vector3d.CrossProduct(closedCurve.TangentAt(t), plane.Normal);
                if (!vec.Unitize())
                    return null;
                // After unitizing, each line is exactly offsetDistance long; for example, a
                // distance of 0.5 gives lines 0.5 units long.
                var lineEndPoint = intersectionPoint + (vec * offsetDistance);
                if (!lines.TryGetValue(ySign, out var kept) || Math.Abs(intersectionPoint.Y) > Math.Abs(kept.From.Y))
                    lines[ySign] = new Line(intersectionPoint, lineEndPoint);
            }

            return lines;
        }
    }
}
