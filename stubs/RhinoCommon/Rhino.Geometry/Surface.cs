// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Geometry.Surface,
// PlaneSurface and NurbsSurface.
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    /// <summary>A surface here is one or more planar polygons that meet along shared edges.</summary>
    public abstract class Surface : GeometryBase
    {
        internal Surface(IEnumerable<Point3d[]> polygons) : base(DocObjects.ObjectType.Surface)
        {
            Polygons = polygons.ToList();
        }

        internal List<Point3d[]> Polygons { get; private set; }

        /// <summary>
        /// Extrudes a profile along direction: one planar strip per profile segment. Null for a
        /// missing profile or a zero direction.
        /// </summary>
        public static Surface CreateExtrusion(Curve profile, Vector3d direction)
        {
            if (profile == null || profile.Points.Count < 2 || !(direction.Length > 0))
                return null;
            var strips = new List<Point3d[]>();
            for (int i = 0; i + 1 < profile.Points.Count; i++)
            {
                var a = profile.Points[i];
                var b = profile.Points[i + 1];
                if (a.DistanceTo(b) <= RhinoMath.ZeroTolerance)
                    continue;
                strips.Add(new[] { a, b, b + direction, a + direction });
            }
            return strips.Count == 0 ? null : new ExtrusionSurface(strips);
        }

        /// <summary>
        /// Changes the parameter range in one direction (0 or 1); the shape, and so every result
        /// here, does not depend on it.
        /// </summary>
        public bool SetDomain(int direction, Interval domain) => (direction == 0 || direction == 1) && domain.T0 < domain.T1;

        /// <summary>A brep with one face per polygon, joined along the shared edges.</summary>
        public Brep ToBrep() => Brep.FromPolygons(Polygons);

        internal override BoundingBox ComputeBoundingBox() => BoundingBox.FromPoints(Polygons.SelectMany(p => p));

        internal override void Scale(double factor) =>
            Polygons = Polygons.Select(p => p.Select(q => Scaled(q, factor)).ToArray()).ToList();
    }

    /// <summary>Rhino.Geometry.PlaneSurface: a rectangle in a plane.</summary>
    public class PlaneSurface : Surface
    {
        /// <summary>The rectangle xExtents by yExtents measured along the plane's axes from its origin.</summary>
        public PlaneSurface(Plane plane, Interval xExtents, Interval yExtents)
            : base(new[]
            {
                new[]
                {
                    plane.PointAt(xExtents.T0, yExtents.T0),
                    plane.PointAt(xExtents.T1, yExtents.T0),
                    plane.PointAt(xExtents.T1, yExtents.T1),
                    plane.PointAt(xExtents.T0, yExtents.T1),
                }
            })
        {
        }

        PlaneSurface(IEnumerable<Point3d[]> polygons) : base(polygons)
        {
        }

        internal override GeometryBase Duplicate() => CopyUserStringsTo(new PlaneSurface(Polygons.Select(p => (Point3d[])p.Clone())));
    }

    /// <summary>Rhino.Geometry.NurbsSurface.</summary>
    public class NurbsSurface : Surface
    {
        NurbsSurface(IEnumerable<Point3d[]> polygons) : base(polygons)
        {
        }

        /// <summary>
        /// Network surfaces need the NURBS kernel: null with error 3 (the surface could not be
        /// built), as Rhino answers when it builds none.
        /// </summary>
        public static NurbsSurface CreateNetworkSurface(IEnumerable<Curve> curves, int continuity, double edgeTolerance, double interiorTolerance, double angleTolerance, out int error)
        {
            error = 3;
            return null;
        }

        internal override GeometryBase Duplicate() => CopyUserStringsTo(new NurbsSurface(Polygons.Select(p => (Point3d[])p.Clone())));
    }

    /// <summary>The surface Surface.CreateExtrusion returns.</summary>
    internal sealed class ExtrusionSurface : Surface
    {
        internal ExtrusionSurface(IEnumerable<Point3d[]> polygons) : base(polygons)
        {
        }

        internal override GeometryBase Duplicate() => CopyUserStringsTo(new ExtrusionSurface(Polygons.Select(p => (Point3d[])p.Clone())));
    }
}
