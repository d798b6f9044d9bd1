/*
 * Finds where a polyline first reaches a given height by testing each segment of marks, in order,
 * against the horizontal plane at z. It returns the first crossing as a new point, or null when no
 * segment crosses or marks has fewer than two points.
 */
using System.Collections.Generic;

using Rhino.Geometry;

using GarroVan.Core;
using GarroVan.Core.Geometry;
using GarroVan.Core.Data.Base;
using GarroVan.Core.Data;

using MgLoadCore;

namespace GarroVan.PlugIn.RhinoHelpers
{
    public class PolylinePlaneIntersector
    {
        public static Point3D? GetPointAtZ(List<Point3D> marks, double z)
        {
            Point3D? point3d = null;
            var plane = new Plane3D(new Point3D(0, 0, z), new Vector3D(0.0, 0.0, -1));

            for (int i = 0; i < marks.Count - 1; i++)
            {
                var markP1 = marks[i];
                var markP2 = marks[i + 1];

                point3d = plane.LineSegmentIntersection(new Point3D(markP1.X, markP1.Y, markP1.Z), new Point3D(markP2.X, markP2.Y, markP2.Z));
                if (point3d.HasValue)
                {
                    break;
                }
            }
            return point3d.HasValue ? new Point3D(point3d.GetValueOrDefault().X, point3d.GetValueOrDefault().Y, point3d.GetValueOrDefault().Z) : null;
        }
    }
}
