/*
 * Builds the Brep pieces of an open boundary surface (section, longitudinal or deck), clipped to
 * the project envelope. Create picks one of three generators: the contour offset helper when
 * contours exist, an extruded corrugation profile trimmed by the envelope, or a large plane split
 * by the envelope. It then drops pieces boxed inside the largest one, keeps those that reach past
 * every set GeometryBoundry limit, and splits them by those limits. For decks with aft, fore and a
 * margin plate width it adds left and right margin plates. Envelope and tolerances come from
 * rhinoService, and exceptions are returned as error results.
 */
using GarroVan.Core.Data.Base;
using GarroVan.Core.Data.Surfaces;
using GarroVan.Core.Data;
using GarroVan.PlugIn.RhinoHelpers;
using GarroVan.PlugIn.Shared.RhinoHelpers;
using MgLoadCore;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using GarroVan.Core;
using Rhino.Display;

namespace GarroVan.PlugIn.RhinoHelpers
{
    public class BoundryCreator
    {
        /// <summary>
        /// Supplies the envelope object and the model absolute and angle tolerances that every
        /// geometry step here uses.
        /// </summary>
        RhinoService rhinoService;
        /// <summary>
        /// Passed on to GetBoundries and to each Corrugator that this class creates.
        /// </summary>
        GarroVan.Core.Data.IObjectRepo objectRepo;
        public BoundryCreator(RhinoService rhinoService, GarroVan.Core.Data.IObjectRepo objectRepo)
        {
            this.rhinoService = rhinoService;
            this.objectRepo = objectRepo;
        }

        /// <summary>
        /// Returns Success with the final pieces, or Error when nothing survives the filtering; any
        /// exception becomes an Error carrying ex.ToString().
        /// </summary>
        public OperationResult<List<Brep>> Create<T>(T boundry) where T : OpenSurface
        {
            try
            {
                Brep[] bondriedBoundries;
                // Non-empty Contours take precedence over IsCorrugated; the "?.Any() == true" form
                // treats null Contours the same as an empty list.
                if (boundry.Contours?.Any() == true)
                {
                    BoundryOffsetHelper boundryOffsetHelper = new BoundryOffsetHelper(rhinoService);
                    bondriedBoundries = new Brep[] { boundryOffsetHelper.ApplyOffsetPoints(boundry,boundry.Contours) };
                }
                else if (boundry.IsCorrugated)
                {
                    bondriedBoundries = CreateCorrugatedBoundrySurface(boundry);
                }
                else
                {
                    bondriedBoundries = CreateEnvelopeBoundedPlanarBoundry(boundry);
                }

                // Only a null array is rejected here; the corrugated path can yield null straight
                // from Trim, while the planar path returns an empty array instead.
                if (bondriedBoundries == null)
                {
                    throw new Exception("Couldn't create bounded planar boundry.");
                }

                // For a flat piece normal to an axis the box has zero thickness, so its volume is
                // 0. OrderByDescending is stable, so when all volumes tie, the first piece in
                // generator order becomes the reference.
                var biggestBoundry = bondriedBoundries.OrderByDescending(b => b.GetBoundingBox(true).Volume).FirstOrDefault();
                var boundries = new List<Brep>();
                boundries.Add(biggestBoundry);
                // Pieces are compared by reference; any piece whose box lies wholly inside the
                // reference box is dropped and the others are kept.
                foreach (var brep in bondriedBoundries)
                {
                    if (brep != biggestBoundry)
                    {
                        if (!biggestBoundry.GetBoundingBox(true).Contains(brep.GetBoundingBox(true)))
                        {
                            boundries.Add(brep);
                        }
                    }
                }
                bondriedBoundries = boundries.ToArray();
                var finalBoundries = new List<Brep>();
                var splitHelper = new SplitHelper(rhinoService);
                // GetBoundries is called twice per piece, once for the overlap test and once for
                // the split. Pieces that fail the test are discarded rather than split.
                foreach (var piece in bondriedBoundries)
                {
                    if (IsWithinBoundries(piece, boundry.GetBoundries(objectRepo)))
                    {
                        // capHoles false leaves the split result open, which suits a sheet
                        // surface.
                        var splittedBrep = splitHelper.Split(piece, boundry.GetBoundries(objectRepo), capHoles: false);
                        finalBoundries.Add(splittedBrep);
                    }
                }

                // An empty list falls through to the generic error below instead of returning an
                // empty success.
                if (finalBoundries.Any())
                {
                    if (boundry is Deck)
                    {
                        // MarginPlateWidth is nullable; the lifted "> 0" comparison is false for
                        // null, which is why the later "!.Value" cannot throw.
                        if (boundry.Aft != null && boundry.Fore != null && boundry.MarginPlateWidth > 0)
                        {
                            // Contours are cut from the envelope Brep across the X range of the
                            // first final piece, spaced by GetOneMeterInUnit.
                            var contorus = GetSectionContours(finalBoundries.FirstOrDefault().GetBoundingBox(true), LoadStationRhinoPlugIn.Instance.ProjectManager.GetEnvelope().AsBrep().FirstOrDefault(), LoadStationRhinoPlugIn.GetOneMeterInUnit(), rhinoService.ModelAbsoluteTolerance);
                            List<Line> rightLines = new List<Line>();
                            List<Line> leftLines = new List<Line>();

                            foreach (var contour in contorus)
                            {
                                // The offset lines are measured against the first filtered piece
                                // before the boundary split, not against finalBoundries. Positive
                                // keys feed rightLines, negative keys feed leftLines, and key 0 is
                                // dropped.
                                var perpendicularLines = CurveOffsetHelper.GetPerpendicularOffsetLine(contour, bondriedBoundries.FirstOrDefault(), boundry.MarginPlateWidth!.Value, rhinoService.ModelAbsoluteTolerance);

                                if (perpendicularLines is not null && perpendicularLines.Any())
                                {

                                    rightLines.AddRange(perpendicularLines.Where(p => p.Key > 0).Select(p => p.Value).ToList());
                                    leftLines.AddRange(perpendicularLines.Where(p => p.Key < 0).Select(p => p.Value).ToList());
                                }
                                    
                            }

                            // Each side becomes one network surface, or null if its curves cannot
                            // be built, in which case that side is skipped.
                            var rightMarginPlate = MakeMarginPlateSurface(rightLines);
                            var leftMarginPlate = MakeMarginPlateSurface(leftLines);

                            if (rightMarginPlate is not null)
                            {
                                // After the split, the fragment whose box centre lies closest to Y
                                // = 0 in absolute value is kept. The plate is then joined onto it
                                // in place, and Join reports success as a bool.
                                var rightSplittedBreps = finalBoundries.FirstOrDefault().Split(rightMarginPlate.AsBrep(), rhinoService.ModelAbsoluteTolerance);
                                if (rightSplittedBreps is not null)
                                {
                                    var closestRightSplittedBrep = rightSplittedBreps.OrderBy(sr => sr.GetBoundingBox(true).Center.Y.Abs()).FirstOrDefault();
                                    if (closestRightSplittedBrep is not null)
                                    {
                                        var joinned = closestRightSplittedBrep.Join(rightMarginPlate.AsBrep(), rhinoService.ModelAbsoluteTolerance, true);
                                        if (joinned && leftMarginPlate is not null)
                                        {
                                            // The left plate splits the already joined right
                                            // result, so both plates end up on one Brep.
                                            var leftSplittedBreps = closestRightSplittedBrep.Split(leftMarginPlate.AsBrep(), rhinoService.ModelAbsoluteTolerance);
                                            if (leftSplittedBreps is not null)
                                            {
                                                var closestLeftSplittedBrep = leftSplittedBreps.OrderBy(sr => sr.GetBoundingBox(true).Center.Y.Abs()).FirstOrDefault();
                                                if (closestLeftSplittedBrep is not null)
                                                {
                                                    var joinnedLeft = closestLeftSplittedBrep.Join(leftMarginPlate.AsBrep(), rhinoService.ModelAbsoluteTolerance, true);
                                                    if (joinnedLeft)
                                                    {
                                                        // The result is replaced by this single Brep only
                                                        // when every split and join succeeds. Any failure
                                                        // leaves finalBoundries as it came from the boundary
                                                        // split.
                                                        finalBoundries = new List<Brep> { closestLeftSplittedBrep };
                                                    }

                                                }
                                                
                                            }
                                            
                                        }
                                    }
                                  
                                }
                            }
                        }
                    }
                    return OperationResult<List<Brep>>.Success(finalBoundries);
                }
                return OperationResult<List<Brep>>.Error("Couldn't create boundry.");
            }
            catch (Exception ex)
            {
                return OperationResult<List<Brep>>.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Lofts a plate through a list of offset lines. Degree-3 curves are interpolated through
        /// all start points and all end points in list order, which is contour order. Those two
        /// rails and each line form the network.
        /// </summary>
        private NurbsSurface? MakeMarginPlateSurface(List<Line> lines)
        {         
            // If either interpolation fails, the method returns null and the caller leaves that
            // side without a plate.
            var interpolatedCurve1 = Curve.CreateInterpolatedCurve(lines.Select(l => l.From), 3);
            var interpolatedCurve2 = Curve.CreateInterpolatedCurve(lines.Select(l => l.To), 3);
            if (interpolatedCurve1 is null || interpolatedCurve2 is null)
                return null;
            List<Curve> crvs = new List<Curve>();
            foreach (var line in lines)
            {        
                var lineCurve = new LineCurve(line);
                crvs.Add(lineCurve);
            }
            crvs.Add(interpolatedCurve1);
            crvs.Add(interpolatedCurve2);
            // The out error code is discarded; a failed network surface simply comes back as null.
            return NurbsSurface.CreateNetworkSurface(crvs, 1, rhinoService.ModelAbsoluteTolerance, rhinoService.ModelAbsoluteTolerance, rhinoService.ModelAngleToleranceRadians, out _);
        }

        /// <summary>
        /// Rejects the Brep as soon as any set limit leaves its whole box on the excluded side.
        /// Touching counts as outside: with an Aft limit at 10 and box Max.X = 10, the result is
        /// false.
        /// </summary>
        private bool IsWithinBoundries(Brep brep, List<GeometryBoundry> geometryBoundries)
        {
            var bbox = brep.GetBoundingBox(true);
            foreach (var boundry in geometryBoundries)
            {
                // Unset limits, and sides not listed in the switch, never reject.
                if (boundry.IsSet)
                {
                    switch (boundry.Side)
                    {
                        case GeometryBoundrySide.Aft:
                            if (bbox.Max.X <= boundry.Surface!.Position)
                            {
                                return false;
                            }
                            break;
                        case GeometryBoundrySide.Fore:
                            if (bbox.Min.X >= boundry.Surface!.Position)
                            {
                                return false;
                            }
                            break;
                        case GeometryBoundrySide.Starboard:
                            if (bbox.Max.Y <= boundry.Surface!.Position)
                            {
                                return false;
                            }
                            break;
                        case GeometryBoundrySide.Port:
                            if (bbox.Min.Y >= boundry.Surface!.Position)
                            {
                                return false;
                            }
                            break;
                        case GeometryBoundrySide.Bottom:
                            if (bbox.Max.Z <= boundry.Surface!.Position)
                            {
                                return false;
                            }
                            break;
                        case GeometryBoundrySide.Top:
                            if (bbox.Min.Z >= boundry.Surface!.Position)
                            {
                                return false;
                            }
                            break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Older plane builder keyed on the generic type instead of the instance. If T matches none
        /// of the three types, normal and origin stay Unset.
        /// </summary>
        private Brep[] CreateEnvelopeBoundedPlanarBoundry_OLD<T>(double position) where T : OpenSurface
        {
            RhinoObject envelopeRhino = rhinoService.Envelope;
            Brep envelopeBrep = envelopeRhino.AsBrep();
            BoundingBox envelopeBox = envelopeRhino.Geometry.GetBoundingBox(true);
            // size is the largest Max coordinate, not the extent. A box with Max (30, 8, 12) gives
            // 30, so the plane spans -30..30 about its origin.
            double size = Math.Max(Math.Max(envelopeBox.Max.X, envelopeBox.Max.Y), envelopeBox.Max.Z);
            Vector3d normal = Vector3d.Unset;
            Point3d origin = Point3d.Unset;
            var typeOfBoundry = typeof(T);
            if (typeOfBoundry == typeof(Section))
            {
                normal = Vector3d.XAxis;
                origin = new Point3d(position, envelopeBox.Center.Y, envelopeBox.Center.Z);
            }

            if (typeOfBoundry == typeof(Longitudinal))
            {
                normal = Vector3d.YAxis;
                origin = new Point3d(envelopeBox.Center.X, position, envelopeBox.Center.Z);
            }


            if (typeOfBoundry == typeof(Deck))
            {
                normal = Vector3d.ZAxis;
                origin = new Point3d(envelopeBox.Center.X, envelopeBox.Center.Y, position);
            }

            PlaneSurface plane = new PlaneSurface(new Plane(origin, normal), new Interval(-size, size), new Interval(-size, size));
            return plane.ToBrep().Trim(envelopeBrep, rhinoService.ModelAbsoluteTolerance);
        }
        /// <summary>
        /// Splits a large axis-normal plane at boundry.Position by the envelope and keeps the
        /// pieces inside the envelope's box.
        /// </summary>
        private Brep[] CreateEnvelopeBoundedPlanarBoundry(OpenSurface boundry)
        {
            RhinoObject envelopeRhino = rhinoService.Envelope;
            Brep envelopeBrep = envelopeRhino.AsBrep();
            BoundingBox envelopeBox = envelopeRhino.Geometry.GetBoundingBox(true);
            double tolerance = rhinoService.ModelAbsoluteTolerance;
            // A missing Position places the plane at coordinate 0.
            double boundryPosition = boundry.Position ?? 0;

            Vector3d normal = Vector3d.Unset;
            Point3d origin = Point3d.Unset;
            if (boundry is Section)
            {
                normal = Vector3d.XAxis;
                origin = new Point3d(boundryPosition, envelopeBox.Center.Y, envelopeBox.Center.Z);
            }
            else if (boundry is Longitudinal)
            {
                normal = Vector3d.YAxis;
                origin = new Point3d(envelopeBox.Center.X, boundryPosition, envelopeBox.Center.Z);
            }
            else if (boundry is Deck)
            {
                normal = Vector3d.ZAxis;
                origin = new Point3d(envelopeBox.Center.X, envelopeBox.Center.Y, boundryPosition);
            }
            else
            {
                throw new InvalidOperationException("Unsupported boundary type");
            }

            // The origin sits at the box centre in the two in-plane axes, so a half-width of the
            // full diagonal always covers the box. For a 30 × 8 × 12 box that half-width is about
            // 33.3.
            double size = envelopeBox.Diagonal.Length;
            Plane plane = new Plane(origin, normal);

            PlaneSurface boundryPlane = new PlaneSurface(plane, new Interval(-size, size), new Interval(-size, size));
            // The parameter domains match the geometric extents, so u and v read directly as
            // offsets from the origin.
            boundryPlane.SetDomain(0, new Interval(-size, size));
            boundryPlane.SetDomain(1, new Interval(-size, size));
            var boundryBrep = boundryPlane.ToBrep();
           
            // Without any intersection curve the plane misses the envelope; a message goes to the
            // command line and an empty array is returned.
            if (!Rhino.Geometry.Intersect.Intersection.BrepBrep(boundryBrep, envelopeBrep, tolerance, out var curves, out var points) || curves == null || curves.Length == 0)
            {
                Rhino.RhinoApp.WriteLine("No intersection detected.");
                return Array.Empty<Brep>();
            }

            // If the split fails, the section curves of the envelope with the plane are joined and
            // filled as planar Breps instead.
            var splittedBrep = boundryBrep.Split(envelopeBrep, tolerance);
            if (splittedBrep == null || splittedBrep.Length == 0)
            {
                if (Rhino.Geometry.Intersect.Intersection.BrepPlane(envelopeBrep, plane, tolerance, out var intersectionCurves, out var intersectionPoints) && intersectionCurves.Length > 0)
                {
                    return Brep.CreatePlanarBreps(Curve.JoinCurves(intersectionCurves, tolerance), tolerance);
                }
            }

            // Only fragments whose boxes fit in the envelope box survive; this drops the outer
            // ring of the oversized plane. A null split with no fallback yields an empty array.
            return splittedBrep?.Where(part => envelopeBox.Contains(part.GetBoundingBox(true))).ToArray() ?? Array.Empty<Brep>();
        }

        /// <summary>
        /// Extrudes the corrugation profile along +Z and trims it by the envelope. A failed
        /// extrusion gives an empty array.
        /// </summary>
        private Brep[] CreateCorrugatedBoundrySurface<T>(T surface) where T : OpenSurface
        {
            var unit = LoadStationRhinoPlugIn.GetOneMeterInUnit();
            var polylineCurve = GetCorrugatedPolyline(surface, unit);
            // The height is 200 times GetOneMeterInUnit.
            var boundryObj =  Surface.CreateExtrusion(polylineCurve, new Vector3d(0, 0, 200 * unit));
            var bondryBrep = boundryObj?.ToBrep();

            if(bondryBrep is null)
            {
                return new Brep[0];
            }
            var envelopeRhino = rhinoService.Envelope;
            var envelopeBrep = envelopeRhino.AsBrep();
            return bondryBrep.Trim(envelopeBrep, rhinoService.ModelAbsoluteTolerance);
        }

        /// <summary>
        /// Takes the points from Corrugator.GenerateCorrugationV2, converts them with
        /// ToRhinoPoint3d, and rounds the corners. The result is null when FilletCorners gets fewer
        /// than three vertices.
        /// </summary>
        public PolylineCurve GetCorrugatedPolyline<T>(T surface, double unit) where T : OpenSurface
        {        
            Corrugator corrugator = new Corrugator(rhinoService, objectRepo);
            var points = corrugator.GenerateCorrugationV2(surface);
            var polyline = new PolylineCurve(points.Select(p => p.ToRhinoPoint3d(-2*unit)));
            return FilletCorners(polyline, surface.CorrugationDefinition.CornerRadius);           
        }

        /// <summary>
        /// Rebuilds the polyline as first vertex, then the sampled fillet arc of each interior
        /// corner, then last vertex. Interior vertices themselves are not kept, and a corner whose
        /// fillet fails adds no points.
        /// </summary>
        public PolylineCurve FilletCorners(PolylineCurve polylineCurve, double radius)
        {
            // A zero or negative radius returns the same curve object unchanged.
            if (radius <= 0) return polylineCurve;

            if(!polylineCurve.TryGetPolyline(out var polyline) || polyline.Count < 3)
            {
                return null;
            }

            List<Point3d> filletedPoints = new List<Point3d>();

            // The loop only acts on interior vertices; the endpoints are added after it.
            for (int i = 0; i < polyline.Count; i++)
            {
                if (i > 0 && i < polyline.Count - 1)
                {
                    // Create a fillet arc with the specified radius and add its points
                    Point3d p1 = polyline[i - 1];
                    Point3d p2 = polyline[i];
                    Point3d p3 = polyline[i + 1];


                    var line1 = new Line(p1, p2);
                    var line2 = new Line(p2, p3);
                    // The fillet is computed between the incoming and outgoing segments of the
                    // current corner.
                    var filletArc = Curve.CreateFillet(line1.ToNurbsCurve(), line2.ToNurbsCurve(), radius, 1.490116119385E-08, 1.490116119385E-08);

                   
                    // A positive arc length is the test that the fillet succeeded.
                    if (filletArc.Length > 0)
                    {
                        double unitScale = LoadStationRhinoPlugIn.GetOneMeterInUnit();
                        // The edge lengths run from a thousandth to a hundredth of
                        // GetOneMeterInUnit. A value of 1000 gives edges between 1 and 10 units.
                        var polylineFromArc = filletArc.ToNurbsCurve().ToPolyline(rhinoService.ModelAbsoluteTolerance, rhinoService.ModelAngleToleranceRadians, unitScale/1000, unitScale/100);
                        if(polylineFromArc.TryGetPolyline(out var polylineFromArcline))
                        {
                            filletedPoints.AddRange(polylineFromArcline);
                        }
                        
                    }
                }
            }

            // The endpoints are inserted last so they bracket the arc points in order.
            filletedPoints.Insert(0, polyline.First);
            filletedPoints.Add(polyline.Last);

            return new PolylineCurve(filletedPoints);
        }

        /// <summary>
        /// Returns section contours of the brep over the X range of the deck bounding box.
        /// </summary>
        public static List<Curve> GetSectionContours(BoundingBox deckBbox, Brep brep, double contourInterval, double tolerance)
        {
            // Contour planes are normal to the start-to-end direction, here X, starting at
            // deckBbox.Min.X and spaced by contourInterval. Only X matters, so Y and Z are 0.
            var crvsFore = new List<Curve>();
            Point3d start = new Point3d(deckBbox.Min.X, 0, 0);
            Point3d end = new Point3d(deckBbox.Max.X, 0, 0);

            // A null result from CreateContourCurves leaves the returned list empty.
            var curvesFore = Brep.CreateContourCurves(brep, start, end, contourInterval);
            if (curvesFore != null)
            {
                crvsFore.AddRange(curvesFore);
            }

            return crvsFore;
        }
    }
}
