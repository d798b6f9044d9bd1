// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry):
// Rhino.Geometry.Intersect.Intersection.
using System;

namespace Rhino.Geometry.Intersect
{
    /// <summary>
    /// Brep, curve and mesh intersections need Rhino's NURBS and mesh kernel. Each answers as Rhino
    /// does when it finds nothing: false with empty (not null) results.
    /// </summary>
    public static class Intersection
    {
        public static bool BrepBrep(Brep brepA, Brep brepB, double tolerance, out Curve[] intersectionCurves, out Point3d[] intersectionPoints)
        {
            intersectionCurves = Array.Empty<Curve>();
            intersectionPoints = Array.Empty<Point3d>();
            return false;
        }

        public static bool BrepPlane(Brep brep, Plane plane, double tolerance, out Curve[] intersectionCurves, out Point3d[] intersectionPoints)
        {
            intersectionCurves = Array.Empty<Curve>();
            intersectionPoints = Array.Empty<Point3d>();
            return false;
        }

        public static bool CurveBrep(Curve curve, Brep brep, double tolerance, out Curve[] overlapCurves, out Point3d[] intersectionPoints)
        {
            overlapCurves = Array.Empty<Curve>();
            intersectionPoints = Array.Empty<Point3d>();
            return false;
        }

        public static Polyline[] MeshPlane(Mesh mesh, Plane plane) => Array.Empty<Polyline>();
    }
}
