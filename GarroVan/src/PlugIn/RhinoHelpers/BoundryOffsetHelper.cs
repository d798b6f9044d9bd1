/*
 * Builds a faceted surface from a set of contours and can turn it into a render mesh. The contours
 * are first reduced to one per position and offset pair and padded past the envelope at both ends.
 * They are then sampled into a rectangular grid of points, where each row is a contour and each
 * column is a detail position. Each grid cell is split into two planar triangles, which are joined
 * and then trimmed by the envelope brep.
 */
using GarroVan.Core;
using GarroVan.Core.Data;
using GarroVan.Core.Data.Surfaces;
using Newtonsoft.Json;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
namespace GarroVan.PlugIn.RhinoHelpers
{
    public class BoundryOffsetHelper
    {
        private RhinoService rhinoService;

        public BoundryOffsetHelper(RhinoService rhinoService)
        {
            this.rhinoService = rhinoService; 
        }
        public Brep ApplyOffsetPoints(OpenSurface surface, List<Contour> contours)
        {
            Point3d[,] pointGrid = CreatePointGrid(surface, contours);

            List<Brep> breps = new List<Brep>();

            // Loops stop one short of each dimension because every cell reaches to index i+1 and
            // j+1.
            for (int i = 0; i < pointGrid.GetLength(0) - 1; i++)
            {
                for (int j = 0; j < pointGrid.GetLength(1) - 1; j++)
                {
                    Point3d point1 = pointGrid[i, j];
                    Point3d point2 = pointGrid[i + 1, j];
                    Point3d point3 = pointGrid[i + 1, j + 1];
                    Point3d point4 = pointGrid[i, j + 1];

                    // The cell is split along its point1–point3 diagonal into two triangles, each
                    // a polyline closed by repeating point1.
                    var webPL = new PolylineCurve(new List<Point3d> { point1, point3, point4, point1 });
                    Brep[] webs = Brep.CreatePlanarBreps(webPL, this.rhinoService.ModelAbsoluteTolerance);
                    var webPL2 = new PolylineCurve(new List<Point3d> { point1, point2, point3, point1 });
                    Brep[] webs2 = Brep.CreatePlanarBreps(webPL2, this.rhinoService.ModelAbsoluteTolerance);

                    breps.Add(webs.FirstOrDefault());
                    breps.Add(webs2.FirstOrDefault());
                }
            }

            Brep joinedBreps = Brep.JoinBreps(breps, this.rhinoService.ModelAbsoluteTolerance).FirstOrDefault();
            var envelopeBrep = this.rhinoService.Envelope.AsBrep(false);
            // Only the first piece returned by the trim is kept.
            return joinedBreps.Trim(envelopeBrep, this.rhinoService.ModelAbsoluteTolerance).FirstOrDefault();
        }

        /// <summary>
        /// Create 3D Grid from Contours
        /// </summary>
        public Point3d[,] CreatePointGrid(OpenSurface surface, List<Contour> contours)
        {
            var envelopeBoundingBox = rhinoService.GetEnvelopeBoundingBox();

            // Mirrors Max.X so the grid spans at least symmetric about zero, plus 10%; e.g.
            // Min.X=-2, Max.X=5 gives xMin=min(-5,-2)*1.1=-5.5 and xMax=5.5.
            var xMin = Math.Min(-envelopeBoundingBox.Max.X, envelopeBoundingBox.Min.X) * 1.1;
            var xMax = envelopeBoundingBox.Max.X * 1.1;
            // The extension along the detail direction is also derived from Max.X, not from the
            // other box axes.
            var extendOffset = envelopeBoundingBox.Max.X * 1.1;

            var normalizedContours = new List<Contour>();

            foreach (var positionContours in contours.GroupBy(c => c.Position))
            {
                foreach (var offsetContours in positionContours.GroupBy(c => c.Offset))
                {
                    // Within each Position and Offset group, the contour with the most details is
                    // kept and copied.
                    normalizedContours.Add(offsetContours.OrderByDescending(cd => cd.Details.Count).First().GetCopy(0));
                }
            }

            var oContours = normalizedContours.OrderBy(p => p.Position).ToList();
            // Padding contours at xMin and xMax copy the outermost contours; an empty contour list
            // makes First throw here.
            oContours.Insert(0, oContours.First().GetCopyWithPosition(xMin));
            oContours.Add(oContours.Last().GetCopyWithPosition(xMax));

            foreach (var contour in oContours)
            {
                // Each contour gets end details at -extendOffset and +extendOffset, copied from
                // its first and last detail, so every row reaches past the envelope.
                contour.Details.Insert(0, contour.Details.First().GetCopyWithPosition(-extendOffset));
                contour.Details.Add(contour.Details.Last().GetCopyWithPosition(extendOffset));
                var contourPoints = contour.GetPoint3dList(surface).Select(p => new Point3d(p.X, p.Y, p.Z));
            }

            // The sorted union of all detail positions becomes the column axis; a contour lacking
            // one of these positions is filled in below.
            var distinctSorted = oContours.SelectMany(c => c.Details).Select(d => d.Position).Distinct().OrderBy(d => d);

            Point3d[,] grid = new Point3d[oContours.Count, distinctSorted.Count()];

            var countI = 0;
            var countJ = 0;
            foreach (var c in oContours)
            {
                countJ = 0;
                foreach (double d in distinctSorted)
                {
                    // Exact double equality works because each column value was read from some
                    // contour's own details.
                    var offsetPoint = c.Details.FirstOrDefault(o => o.Position == d);
                    if (offsetPoint == null)
                    {
                        // A missing position is found by intersecting the contour's polyline at
                        // height d; no intersection aborts the whole grid.
                        var point3D = PolylinePlaneIntersector.GetPointAtZ(c.GetPoint3dList(surface).ToList(), d);
                        if (point3D != null)
                        {
                            grid[countI, countJ] = point3D.Value.ToRhinoPoint3d(0);
                        }
                        else
                        {
                            throw new Exception("There should have been an intersection.");
                        }
                    }
                    else
                    {
                        grid[countI, countJ] = c.GetPoint3d(surface, offsetPoint).ToRhinoPoint3d(0);
                    }

                    countJ++;
                }
                countI++;
            }

            return grid;

        }

        public Mesh[] GetBrepMesh(OpenSurface surface, List<Contour> contours)
        {
            var resultBrep = ApplyOffsetPoints(surface, contours);
            var parameters = MeshingParameters.Default;
            return Mesh.CreateFromBrep(resultBrep, parameters);
            
        }
    }
}
