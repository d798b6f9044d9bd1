// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Geometry.BoundingBox,
// an axis-aligned box (a mutable value type, as in Rhino).
using System;
using System.Collections.Generic;

namespace Rhino.Geometry
{
    public struct BoundingBox
    {
        internal BoundingBox(Point3d min, Point3d max)
        {
            Min = min;
            Max = max;
        }

        // Rhino's empty box: Min greater than Max, so it is not valid.
        internal static BoundingBox Empty => new BoundingBox(new Point3d(1, 1, 1), new Point3d(-1, -1, -1));

        internal static BoundingBox FromPoints(IEnumerable<Point3d> points)
        {
            var box = Empty;
            bool first = true;
            foreach (var p in points)
            {
                if (first)
                {
                    box = new BoundingBox(p, p);
                    first = false;
                    continue;
                }
                box.Min = new Point3d(Math.Min(box.Min.X, p.X), Math.Min(box.Min.Y, p.Y), Math.Min(box.Min.Z, p.Z));
                box.Max = new Point3d(Math.Max(box.Max.X, p.X), Math.Max(box.Max.Y, p.Y), Math.Max(box.Max.Z, p.Z));
            }
            return box;
        }

        public Point3d Min { get; private set; }
        public Point3d Max { get; private set; }

        public Point3d Center => new Point3d((Min.X + Max.X) / 2, (Min.Y + Max.Y) / 2, (Min.Z + Max.Z) / 2);

        public Vector3d Diagonal => Max - Min;

        public double Volume
        {
            get
            {
                var d = Diagonal;
                return d.X * d.Y * d.Z;
            }
        }

        /// <summary>
        /// Min is not greater than Max on any axis and neither corner is unset; default(BoundingBox)
        /// is a valid box of zero size at the origin, as in Rhino.
        /// </summary>
        public bool IsValid => Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z && Min.IsValid && Max.IsValid;

        /// <summary>True when the box lies inside this one; touching faces count as inside.</summary>
        public bool Contains(BoundingBox box) => IsValid && box.IsValid && Contains(box.Min) && Contains(box.Max);

        /// <summary>True when the point lies inside the box or on its faces.</summary>
        public bool Contains(Point3d point) =>
            IsValid &&
            point.X >= Min.X && point.X <= Max.X &&
            point.Y >= Min.Y && point.Y <= Max.Y &&
            point.Z >= Min.Z && point.Z <= Max.Z;

        /// <summary>Grows this box in place to hold other as well. An invalid box takes no part.</summary>
        public void Union(BoundingBox other) => this = Union(this, other);

        public static BoundingBox Union(BoundingBox a, BoundingBox b)
        {
            if (!a.IsValid)
                return b;
            if (!b.IsValid)
                return a;
            return new BoundingBox(
                new Point3d(Math.Min(a.Min.X, b.Min.X), Math.Min(a.Min.Y, b.Min.Y), Math.Min(a.Min.Z, b.Min.Z)),
                new Point3d(Math.Max(a.Max.X, b.Max.X), Math.Max(a.Max.Y, b.Max.Y), Math.Max(a.Max.Z, b.Max.Z)));
        }
    }
}
