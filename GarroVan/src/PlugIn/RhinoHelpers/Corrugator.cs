/*
 * Builds a corrugated profile as a polyline of points for a Section or Longitudinal surface. The
 * start point lies on the surface's position line, at the neighbouring boundary surface picked by
 * the corrugation direction, or at the envelope bounding box edge when that neighbour is not
 * found. From there the same trapezoid period is stepped forward and, mirrored, backward until
 * each side spans twice the envelope's extent along the run. The two halves are joined, shifted by
 * the definition's offsets, and clipped between the two bounding planes. StartPoint is rewritten
 * on every call and carries the same offset as the points.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GarroVan.Core;
using GarroVan.Core.Data.Base;
using GarroVan.Core.Data;
using GarroVan.Core.Data.Surfaces;
using GarroVan.Core.Geometry;

using MgLoadCore;

using Rhino.Geometry;

namespace GarroVan.PlugIn.RhinoHelpers
{
    internal class Corrugator
    {
        /// <summary>
        /// Supplies the envelope bounding box. Its X or Y extent sets how far the profile is grown,
        /// and its edges are used when a neighbouring surface is missing.
        /// </summary>
        private IEnvelopBoundingBoxProvider bBoxProvider;
        /// <summary>
        /// Resolves the neighbour ids stored on a surface (Starboard, Port, Aft, Fore) into
        /// Longitudinal and Section objects, whose Position gives the start and clip coordinates.
        /// </summary>
        private IObjectRepo objectRepo;

        public Corrugator(IEnvelopBoundingBoxProvider bBoxProvider, IObjectRepo objectRepo)
        {
            this.bBoxProvider = bBoxProvider;
            this.objectRepo = objectRepo;
        }

        /// <summary>
        /// Reset to the origin at the start of each GenerateCorrugationV2 call. It ends as the
        /// point the profile was grown from, shifted by the same offset as the returned points.
        /// </summary>
        public Point3D StartPoint { get; set; }

        public List<Point3D> GenerateCorrugationV2(OpenSurface surface)
        {

            // The lookups are deferred and run again at each use. A null result makes the caller
            // fall back to the envelope bounding box edge.
            Func<OpenSurface> GetStbd = () => this.objectRepo.GetObject<Longitudinal>(surface.Starboard);
            Func<OpenSurface> GetPort = () => this.objectRepo.GetObject<Longitudinal>(surface.Port);
            Func<OpenSurface> GetAft = () => this.objectRepo.GetObject<Section>(surface.Aft);
            Func<OpenSurface> GetFore = () => this.objectRepo.GetObject<Section>(surface.Fore);

            var def = surface.CorrugationDefinition;
            var envelopeBoundingBox = bBoxProvider.GetEnvelopeBoundingBox();
            // Four times the envelope length. Each direction is grown until its end is half of
            // this, twice the extent, away from the start point.
            var maxLengthToGenerate = (envelopeBoundingBox.Max.X - envelopeBoundingBox.Min.X) * 4;

            this.StartPoint = new Point3D();
            // A Section runs along Y at X = its Position. It starts on the starboard side for
            // Normal, the port side for Reversed and at Y = 0 for CenterLine; any other direction
            // throws.
            if (surface is Section)
            {
                maxLengthToGenerate = (envelopeBoundingBox.Max.Y - envelopeBoundingBox.Min.Y) * 4;
                var bounds = 0.0;
                if (def.CorrugateDirection == CorrugateDirection.Normal)
                {
                    bounds = GetStbd()?.Position ?? envelopeBoundingBox.Min.Y;
                }
                else if (def.CorrugateDirection == CorrugateDirection.Reversed)
                {
                    bounds = GetPort()?.Position ?? envelopeBoundingBox.Max.Y;
                }
                else if (def.CorrugateDirection == CorrugateDirection.CenterLine)
                {
                    bounds = 0;
                }
                else
                {
                    throw new NotSupportedException("Not supported corrugate direction");
                }

                this.StartPoint = new Point3D(surface.Position ?? 0.0, bounds, 0.0);
            }
            else if (surface is Longitudinal)
            {
                // A Longitudinal runs along X at Y = its Position. It starts at the aft side for
                // Normal and the fore side for Reversed; CenterLine is not handled here and
                // throws.
                double bounds;
                if (def.CorrugateDirection == CorrugateDirection.Normal)
                {
                    bounds = GetAft()?.Position ?? envelopeBoundingBox.Min.X;
                }
                else if (def.CorrugateDirection == CorrugateDirection.Reversed)
                {
                    bounds = GetFore()?.Position ?? envelopeBoundingBox.Max.X;
                }
                else
                {
                    throw new NotSupportedException("Not supported corrugate direction");
                }

                this.StartPoint = new Point3D(bounds, surface.Position ?? 0.0, 0.0);
            }

            // Sections are drawn in a frame turned by 90 degrees, so main-axis legs point along +Y
            // instead of +X.
            var angleCorrection = (surface is Section) ? 90 : 0;

            var upAngle = +def.Angle;
            var downAngle = -def.Angle;

            var points = new List<Point3D>() { this.StartPoint };
            var pointsReversed = new List<Point3D>() { this.StartPoint };

            // Each reversed step uses the forward angle minus 180 degrees, which points the same
            // leg the opposite way. The reversed chain is therefore the forward chain reflected
            // through StartPoint.
            Action goMainAxisRev = () => {
                double angle = -180 + angleCorrection;
                var p1 = pointsReversed.Last() + GetVector(def.MainAxisDimension, angle);
                pointsReversed.Add(p1);
            };

            Action goDownRev = () => {
                double angle = downAngle - 180 + angleCorrection;
                var p1 = pointsReversed.Last() + GetVector(def.CrossAxisDimension / 2, angle);
                pointsReversed.Add(p1);
            };

            Action goUpRev = () => {
                double angle = upAngle - 180 + angleCorrection;
                var p1 = pointsReversed.Last() + GetVector(def.CrossAxisDimension / 2, angle);
                pointsReversed.Add(p1);
            };

            Action goMainAxis = () => {
                double angle = 0 + angleCorrection;
                var p1 = points.Last() + GetVector(def.MainAxisDimension, angle);
                points.Add(p1);
            };

            Action goUp = () => {
                double angle = upAngle + angleCorrection;
                var p1 = points.Last() + GetVector(def.CrossAxisDimension / 2, angle);
                points.Add(p1);
            };

            Action goDown = () => {
                double angle = downAngle + angleCorrection;
                var p1 = points.Last() + GetVector(def.CrossAxisDimension / 2, angle);
                points.Add(p1);
            };

            // Distance is measured straight from the chain's first point to its last. A period
            // that crosses the limit is still finished, so a chain can overshoot by up to one
            // period.
            Func<bool> pointsLessThanNeeded = () => (points.Last() - points.First()).Length < maxLengthToGenerate / 2;
            Func<bool> pointsReversedLessThanNeeded = () => (pointsReversed.Last() - pointsReversed.First()).Length < maxLengthToGenerate / 2;

            // One period: rise half the cross dimension, run the main dimension, fall the full
            // cross dimension in two half legs, run again, then rise back. In the Longitudinal
            // frame with Angle 45, MainAxisDimension 100 and CrossAxisDimension 50, each diagonal
            // leg moves (25, ±25), so a period advances 300 in X and returns to the start Y.
            while (pointsLessThanNeeded())
            {
                goUp();
                goMainAxis();
                goDown();
                goDown();

                goMainAxis();
                goUp();
            }

            while (pointsReversedLessThanNeeded())
            {
                goUpRev();
                goMainAxisRev();
                goDownRev();
                goDownRev();
                goMainAxisRev();

                goUpRev();
            }

            // Skip(1) drops the reversed chain's copy of StartPoint, and Reverse orders that chain
            // from its far end. The result is one polyline running from the reversed end through
            // StartPoint to the forward end.
            points.InsertRange(0, pointsReversed.Skip(1).Reverse());

            // Offsets are applied after the chains are joined. For a Section the cross offset
            // moves X and the main offset moves Y, the reverse of a Longitudinal.
            if (surface is Section)
            {
                for (int i = 0; i < points.Count; i++)
                {
                    points[i] += new Vector3D(def.CrossAxisOffset, def.MainAxisOffset, 0);
                }
                this.StartPoint += new Vector3D(def.CrossAxisOffset, def.MainAxisOffset, 0);

                // The profile is cut between the starboard and port positions, or between the
                // envelope's Y edges when a neighbour is missing.
                points = SplitAtY(points, GetStbd()?.Position ?? envelopeBoundingBox.Min.Y, GetPort()?.Position ?? envelopeBoundingBox.Max.Y);
            }
            else if (surface is Longitudinal)
            {
                for (int i = 0; i < points.Count; i++)
                {
                    points[i] += new Vector3D(def.MainAxisOffset, def.CrossAxisOffset, 0);
                }

                this.StartPoint += new Vector3D(def.MainAxisOffset, def.CrossAxisOffset, 0);

                // The profile is cut between the aft and fore positions, or between the envelope's
                // X edges when a neighbour is missing.
                points = SplitAtX(points, GetAft()?.Position ?? envelopeBoundingBox.Min.X, GetFore()?.Position ?? envelopeBoundingBox.Max.X);
            }

            return points;
        }

        /// <summary>
        /// Returns an XY step pointing at angle degrees from +X. For angles other than 0 or 180
        /// (either sign), the length is width / sin(angle), so the Y part has magnitude width:
        /// width 25 at 30 degrees gives length 50 and vector (43.3, 25). At 0 or 180 the step is
        /// exactly width along X.
        /// </summary>
        public Vector3D GetVector(double width, double angle)
        {
            var stepLength = (angle.Abs() == 180 || angle.Abs() == 0 ? width : width / Math.Sin((angle).ToRadians()));

            var n = new Vector3D(Math.Cos(angle.ToRadians()), Math.Sin(angle.ToRadians()), 0);
            n.Normalize();

            // Using the absolute length keeps the direction set by n even when sin(angle) is
            // negative.
            return stepLength.Abs() * n;
        }

        private List<Point3D> SplitAtX(List<Point3D> points, double xMin, double xMax)
        {
            var planeXMin = new Plane3D(new Point3D(xMin, 0, 0), new Vector3D(1, 0, 0));
            var planeXMax = new Plane3D(new Point3D(xMax, 0, 0), new Vector3D(1, 0, 0));

            return SplitWithPlane(ref points, planeXMin, planeXMax);
        }

        private List<Point3D> SplitAtY(List<Point3D> points, double yMin, double yMax)
        {
            var planeYMin = new Plane3D(new Point3D(0, yMin, 0), new Vector3D(0, 1, 0));
            var planeYMax = new Plane3D(new Point3D(0, yMax, 0), new Vector3D(0, 1, 0));

            return SplitWithPlane(ref points, planeYMin, planeYMax);
        }

        /// <summary>
        /// Walks the segments in order. A segment crossing planeMin moves its start point onto the
        /// crossing and marks the first kept index, and a later crossing replaces it. Otherwise,
        /// the first segment crossing planeMax moves its end point onto the crossing and stops the
        /// walk. The points between the two marks, inclusive, are returned. The input list has its
        /// cut points overwritten in place. The min plane is tested first, so the polyline is
        /// expected to run from the min side to the max side, as the joined profile does.
        /// </summary>
        private static List<Point3D> SplitWithPlane(ref List<Point3D> points, Plane3D planeMin, Plane3D planeMax)
        {
            var left = -1;
            var right = -1;

            for (int i = 0; i < points.Count - 1; i++)
            {
                var start = points[i];
                var end = points[i + 1];

                var intersection = planeMin.LineSegmentIntersection(start, end);

                if (intersection is not null)
                {
                    left = i;

                    points[i] = intersection.Value;
                }
                else
                {
                    intersection = planeMax.LineSegmentIntersection(start, end);

                    if (intersection is not null)
                    {
                        right = i + 1;

                        points[i + 1] = intersection.Value;
                        break;
                    }
                }
            }

            points = points.Skip(left).Take(right - left + 1).ToList();
            return points;
        }
    }
}
