/*
 * Builds a closed Rhino solid for a compartment, either by combining its sub-compartments with
 * boolean union and difference, or by cutting geometry against the compartment's six bounding
 * surfaces. When every set bound is planar and bounded only by the hull, a copy of the model
 * envelope is split by all six bounds. Otherwise each bounding surface is trimmed against its
 * neighbours, and the pieces are joined and capped from the envelope or with small patches. That
 * result is kept only if it is nearly closed and its box centre lies on the inner side of each
 * bound. Exceptions in either split path yield null.
 */
using GarroVan.Core.Data;
using GarroVan.Core.Data.Surfaces;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Geometry.Intersect;

namespace GarroVan.PlugIn.RhinoHelpers
{
    public class CompartmentCreator
    {
        /// <summary>
        /// Supplies the model tolerance used for every boolean, split and join, and the envelope
        /// brep that both split paths copy before cutting.
        /// </summary>
        private RhinoService rhinoService;
        /// <summary>
        /// Resolves the boundary ids stored on a compartment into surface objects.
        /// </summary>
        private GarroVan.Core.Data.IObjectRepo objectRepo;


        public CompartmentCreator(Core.Data.IObjectRepo objectRepo, RhinoService rhinoService)
        {
            this.objectRepo = objectRepo;
            this.rhinoService = rhinoService;
        }

        /// <summary>
        /// Sub-compartments take precedence over the six bound ids, so a compartment that has any
        /// sub-compartments ignores its own bounds entirely.
        /// </summary>
        public Brep Create(Compartment compartment)
        {

            if (compartment.SubCompartments != null && compartment.SubCompartments.Any())
            {
                // Only the first brep of the boolean result is returned, so a result made of
                // several disjoint pieces yields just one of them, and a failed boolean yields
                // null.
                return CreateFromSubCompartments(compartment.SubCompartments)?.FirstOrDefault();
            }

            // Any bound the repository returns as null is treated as an absent side by the methods
            // below.
            return CreateFromBoundries(
                objectRepo.GetObject<Section>(compartment.Aft),
                objectRepo.GetObject<Section>(compartment.Fore),
                objectRepo.GetObject<Longitudinal>(compartment.Port),
                objectRepo.GetObject<Longitudinal>(compartment.Starboard),
                objectRepo.GetObject<Deck>(compartment.Top),
                objectRepo.GetObject<Deck>(compartment.Bottom));
        }

        /// <summary>
        /// A null bound counts as satisfied, so only a set bound that is non-planar or not bounded
        /// only by the hull sends all six sides to the advanced path.
        /// </summary>
        private Brep CreateFromBoundries(OpenSurface aft, OpenSurface fore, OpenSurface port, OpenSurface starboard, OpenSurface top, OpenSurface bottom)
        {
            if ((aft is null || aft.IsHullBoundOnly && aft.IsPlanar) &&
    (fore is null || fore.IsHullBoundOnly && fore.IsPlanar) &&
    (port is null || port.IsHullBoundOnly && port.IsPlanar) &&
    (starboard is null || starboard.IsHullBoundOnly && starboard.IsPlanar) &&
    (top is null || top.IsHullBoundOnly && top.IsPlanar) &&
    (bottom is null || bottom.IsHullBoundOnly && bottom.IsPlanar))
            {
                //All Sides are Planar Surfaces
                return CreateBySimpleSplits(aft, fore, port, starboard, top, bottom);
            }
            return CreateAdvanced(aft, fore, port, starboard, top, bottom);

        }

        /// <summary>
        /// Uses the plugin's current project to build each sub-compartment, so the result depends
        /// on that shared instance being loaded.
        /// </summary>
        private Brep[] CreateFromSubCompartments(List<SubCompartment> subCompartments)
        {
            // Every Union member contributes only its first brep, and all of them are fused at
            // model tolerance.
            var includedCompartments = Rhino.Geometry.Brep.CreateBooleanUnion(
                subCompartments.Where(sc => sc.BooleanOperation==BooleanOperations.Union )
                .Select(sc=>sc.GetCompartment(LoadStationRhinoPlugIn.Instance.Project).AsBrep().FirstOrDefault()),
                rhinoService.ModelAbsoluteTolerance);

            // With no union members, or a failed union, there is nothing to subtract from, so null
            // is returned.
            if (includedCompartments == null || !includedCompartments.Any()) return null;
            // Subtractions run in list order, each consuming the previous result, so a null
            // difference at any step aborts the whole chain with null.
            foreach (var excludedCompartments in subCompartments.Where(sc => sc.BooleanOperation==BooleanOperations.Substract ).Select(sc=>sc.GetCompartment(LoadStationRhinoPlugIn.Instance.Project).AsBrep()))
            {
                includedCompartments = Brep.CreateBooleanDifference(includedCompartments, excludedCompartments, rhinoService.ModelAbsoluteTolerance);
                if (includedCompartments == null) return null;
            }

            return includedCompartments;

        }

        /// <summary>
        /// Cuts a copy of the envelope, so the shared envelope itself is never altered; all six
        /// sides are passed, including the null ones.
        /// </summary>
        private Brep CreateBySimpleSplits(OpenSurface aft, OpenSurface fore, OpenSurface port, OpenSurface starboard, OpenSurface top, OpenSurface bottom)
        {
            try
            {
                var compartmentBrep = (rhinoService.Envelope.DuplicateGeometry() as Brep);

                var sortedAllSides = new List<GeometryBoundry>();
                sortedAllSides.Add(new GeometryBoundry(GeometryBoundrySide.Aft, aft));
                sortedAllSides.Add(new GeometryBoundry(GeometryBoundrySide.Fore, fore));
                sortedAllSides.Add(new GeometryBoundry(GeometryBoundrySide.Port, port));
                sortedAllSides.Add(new GeometryBoundry(GeometryBoundrySide.Starboard, starboard));
                sortedAllSides.Add(new GeometryBoundry(GeometryBoundrySide.Top, top));
                sortedAllSides.Add(new GeometryBoundry(GeometryBoundrySide.Bottom, bottom));

                SplitHelper splitHelper = new SplitHelper(this.rhinoService);
                return splitHelper.Split(compartmentBrep, sortedAllSides, true);

            }
            catch (Exception)
            {
                return null;
            }


        }

        private Brep CreateAdvanced(OpenSurface aft, OpenSurface fore, OpenSurface port, OpenSurface starboard, OpenSurface top, OpenSurface bottom)
        {
            Brep builtBrep = null;
            try
            {
                var compartmentBrep = (rhinoService.Envelope.DuplicateGeometry() as Brep);


                var sortedAllSides = new List<GeometryBoundry>() {
                                new GeometryBoundry(GeometryBoundrySide.Aft, aft),
                                new GeometryBoundry(GeometryBoundrySide.Fore, fore),
                                new GeometryBoundry(GeometryBoundrySide.Port, port),
                                new GeometryBoundry(GeometryBoundrySide.Starboard, starboard),
                                new GeometryBoundry(GeometryBoundrySide.Top, top),
                                new GeometryBoundry(GeometryBoundrySide.Bottom, bottom)};
                // Unset sides are dropped, and hull-bound-only surfaces come first because true
                // sorts above false when descending. LINQ ordering is stable, so ties keep the
                // aft, fore, port, starboard, top, bottom order.
                sortedAllSides = sortedAllSides.Where(b => b.IsSet).OrderByDescending(b => b.Surface.IsHullBoundOnly).ToList();

                var splitCutters = new List<Brep>();
                SplitHelper splitHelper = new SplitHelper(this.rhinoService);
                foreach (var targetBoundry in sortedAllSides)
                {
                    var isWorking = true;
                    var targetGeometry = targetBoundry.Surface.AsBrep().ToList();
                    // The neighbours to cut against exclude the target itself, its opposite side
                    // and any surface the target is already bounded by. For example, an aft bound
                    // with port, starboard, top and bottom set, and none of them bounding it, gets
                    // four neighbours.
                    var boundriesToIntersect = sortedAllSides.Where(b => b != targetBoundry && PossibleToIntersect(targetBoundry.Side, b.Side) && !targetBoundry.Surface.BoundedBy(b.Surface)).ToList();
                    if (!boundriesToIntersect.Any())
                    {
                        //no boundries to intersect -> just add it.
                        splitCutters.AddRange(targetGeometry);
                        continue;
                    }

                    //boundry target surface vs. each other brep *wich is on his edge
                    var permutations = new List<List<GeometryBoundry>>();
                    // Every order of the neighbours is tried, because a split sequence can fail in
                    // one order and succeed in another. Since the opposite side is always
                    // excluded, there are at most four neighbours, so at most 4! = 24 orders;
                    // three neighbours give 6.
                    GeneratePermutations(boundriesToIntersect, boundriesToIntersect.Count, permutations);
                    foreach (var permutation in permutations)
                    {
                        isWorking = true;
                        // Each order starts again from the uncut surface, not from the pieces left
                        // over by an earlier failed order.
                        targetGeometry = targetBoundry.Surface.AsBrep().ToList();
                        foreach (var sourceBoundry in permutation)
                        {
                            // Each cutter splits all of the current pieces, and its side tells the
                            // helper which part to keep.
                            var splitResult = splitHelper.Split(targetGeometry, sourceBoundry.Surface, sourceBoundry.Side);

                            // A successful split replaces the pieces. A failed split is tolerated
                            // only when the target's naked edges already touch its intersection
                            // with the cutter; otherwise this order is abandoned.
                            if (splitResult.Status && splitResult.Payload.Any())
                            {

                                targetGeometry = splitResult.Payload;
                            }
                            else if (!IsBoundaryOnOtherBrep(targetBoundry.Surface.AsBrep().FirstOrDefault(),
                                sourceBoundry.Surface.AsBrep().FirstOrDefault()))//In a right split this should not happen?
                            {
                                isWorking = false; break;
                            }
                        }

                        // The first order that finishes without being abandoned and still has
                        // pieces wins. If every order fails, this boundary adds nothing to the
                        // cutters.
                        if (targetGeometry.Any() & isWorking) { splitCutters.AddRange(targetGeometry); break; }

                    }

                }
                // Joining the trimmed pieces of all boundaries at model tolerance is what is
                // expected to form the compartment's shell.
                var joinedBrep = Brep.JoinBreps(splitCutters, rhinoService.ModelAbsoluteTolerance);
                if (joinedBrep != null)
                {

                    // A single joined brep is used directly when solid; otherwise its openings are
                    // capped from the envelope.
                    if (joinedBrep.Count() == 1) //only if there is ONE closed brep we can use it
                    {
                        var closedBrep = joinedBrep.FirstOrDefault();
                        if (closedBrep != null)
                            if (closedBrep.IsSolid) builtBrep = closedBrep;
                            else
                            {
                                // see if we need to cap the shape
                                var patches = CreatePatches(closedBrep, compartmentBrep);
                                if (patches.Any())
                                {
                                    splitCutters.AddRange(patches);
                                    // The rejoin uses a fixed tolerance of 1.0 rather than the
                                    // model tolerance, so pieces with gaps up to that size still
                                    // join.
                                    closedBrep = Brep.JoinBreps(splitCutters, 1.0).FirstOrDefault();

                                    if (!closedBrep.IsSolid)
                                    {
                                        // Closed loops of naked edges no longer than ten times the
                                        // model tolerance are patched. A negative volume means the
                                        // normals point inward, so the brep is flipped.
                                        closedBrep = TryCloseTinyHolesWithPatches(closedBrep, rhinoService.ModelAbsoluteTolerance * 10, rhinoService.ModelAbsoluteTolerance);
                                        if (closedBrep.GetVolume() < 0) closedBrep.Flip();
                                    }

                                    // With a model tolerance of 0.001, for example, the brep is
                                    // accepted only if each naked edge is at most 0.001 long and
                                    // all naked edges together are at most 0.01.
                                    if (IsClosedEnough(closedBrep, rhinoService.ModelAbsoluteTolerance, rhinoService.ModelAbsoluteTolerance * 10, rhinoService.ModelAbsoluteTolerance))
                                        builtBrep = closedBrep;
                                }
                            }



                    }
                    else //we need to cap combine them with patches...
                    {
                        // Several separate joined pieces are capped by the array overload, which
                        // carves one cap out of the envelope.
                        var patches = CreatePatches(joinedBrep, compartmentBrep);
                        if (patches.Any())
                        {
                            splitCutters.AddRange(patches);
                            var closedBrep = Brep.JoinBreps(splitCutters, 1.0).FirstOrDefault();
                            if (!closedBrep.IsSolid)
                            {
                                closedBrep = TryCloseTinyHolesWithPatches(closedBrep, rhinoService.ModelAbsoluteTolerance * 10, rhinoService.ModelAbsoluteTolerance);
                                if (closedBrep.GetVolume() < 0) closedBrep.Flip();
                            }

                            if (IsClosedEnough(closedBrep, rhinoService.ModelAbsoluteTolerance, rhinoService.ModelAbsoluteTolerance * 10, rhinoService.ModelAbsoluteTolerance))
                                builtBrep = closedBrep;
                        }
                    }


                }

                // This rejects a brep that closed on the wrong side of any bound, and it also
                // leaves a null result as null.
                if (!BoundingBoxCenterCheck(aft, fore, port, starboard, top, bottom, builtBrep)) builtBrep = null;

            }
            catch (Exception)
            {

                // Any geometry exception anywhere in the advanced path makes the compartment
                // unbuildable rather than propagating.
                builtBrep = null;
            }

            return builtBrep;
        }

        /// <summary>
        /// Returns true when any naked edge of brepA comes within tolerance of any curve where the
        /// two breps intersect, and false when they do not intersect at all. The 0.01 default is an
        /// absolute distance, independent of the model tolerance.
        /// </summary>
        public bool IsBoundaryOnOtherBrep(Brep brepA, Brep brepB, double tolerance = 0.01)
        {
            Intersection.BrepBrep(brepA, brepB, tolerance, out var curveIntersections, out _);

            if (curveIntersections == null || curveIntersections.Length == 0)
                return false;

            var nakedEdgesA = brepA.DuplicateEdgeCurves(true);

            foreach (Curve boundryCurve in nakedEdgesA)
            {
                foreach (Curve curve in curveIntersections)
                {
                    boundryCurve.ClosestPoints(curve, out Point3d point1, out Point3d point2);

                    if (point1.DistanceTo(point2) <= tolerance)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks stop at the first failing bound, and an unset bound is skipped. For example, with
        /// the aft box centre at X=10 and the fore at X=20, a compartment centre at X=15 passes
        /// both checks, while X=25 fails the fore check.
        /// </summary>
        private static bool BoundingBoxCenterCheck(OpenSurface aft, OpenSurface fore, OpenSurface port, OpenSurface starboard, OpenSurface top, OpenSurface bottom, Brep compBrep)
        {
            bool result = compBrep!=null;
            if (result)
            {
                // This uses the centre of the accurate bounding box. Each
                // bound is compared by the centre of its own box on one axis: X runs aft to fore,
                // port lies at greater Y, and top lies at greater Z.
                Point3d compartmentCenter = compBrep.GetBoundingBox(true).Center;
                if (aft is not null)
                {
                    Point3d center = aft.AsBrep().GetBoundingBox().Center;
                    result = compartmentCenter.X > center.X;
                }
                if (result && fore is not null)
                {
                    Point3d center = fore.AsBrep().GetBoundingBox().Center;
                    result = compartmentCenter.X < center.X;
                }
                if (result && port is not null)
                {
                    Point3d center = port.AsBrep().GetBoundingBox().Center;
                    result = compartmentCenter.Y < center.Y;
                }
                if (result && starboard is not null)
                {
                    Point3d center = starboard.AsBrep().GetBoundingBox().Center;
                    result = compartmentCenter.Y > center.Y;
                }
                if (result && top is not null)
                {
                    Point3d center = top.AsBrep().GetBoundingBox().Center;
                    result = compartmentCenter.Z < center.Z;
                }
                if (result && bottom is not null)
                {
                    Point3d center = bottom.AsBrep().GetBoundingBox().Center;
                    result = compartmentCenter.Z > center.Z;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns false only for the opposite side of the pair. Any unlisted enum value falls to
        /// the default case and also gives false.
        /// </summary>
        private bool PossibleToIntersect(GeometryBoundrySide side1, GeometryBoundrySide side2)
        {
            bool result = false;

            switch (side1)
            {
                case GeometryBoundrySide.Aft:
                    result = side2 != GeometryBoundrySide.Fore;//!=fore
                    break;
                case GeometryBoundrySide.Fore:
                    result = side2 != GeometryBoundrySide.Aft;
                    break;
                case GeometryBoundrySide.Port:
                    result = side2 != GeometryBoundrySide.Starboard;
                    break;
                case GeometryBoundrySide.Starboard:
                    result = side2 != GeometryBoundrySide.Port;
                    break;
                case GeometryBoundrySide.Top:
                    result = side2 != GeometryBoundrySide.Bottom;
                    break;
                case GeometryBoundrySide.Bottom:
                    result = side2 != GeometryBoundrySide.Top;
                    break;
                default:
                    break;
            }


            return result;
        }

        /// <summary>
        /// Splits a copy of the envelope along the joined naked edges of the brep. When the split
        /// gives several pieces, it keeps those whose accurate box centre lies inside the brep's
        /// accurate box. A split that leaves one piece, or none, is returned as it is.
        /// </summary>
        private IEnumerable<Brep> CreatePatches(Brep brepToPatch, Brep envelope)
        {
            var edges = brepToPatch.DuplicateEdgeCurves(true);
            if (edges.Any())
            {
                var joinedEdges = Curve.JoinCurves(edges, rhinoService.ModelAbsoluteTolerance);
                var splitResults = envelope.DuplicateBrep().Split(joinedEdges, rhinoService.ModelAbsoluteTolerance);
                if (splitResults.Length > 1)
                    return splitResults.Where(p =>
                    {
                        var boundingBoxMain = brepToPatch.GetBoundingBox(true);
                        return boundingBoxMain.Contains(p.GetBoundingBox(true).Center);
                    });
                return splitResults;
            }
            return Array.Empty<Brep>();
        }

        /// <summary>
        /// Requires at least one brep, because the combined box starts from the first element. If
        /// any brep has no naked edges, no cap is made and an empty sequence is returned; otherwise
        /// the result always holds exactly one brep.
        /// </summary>
        private IEnumerable<Brep> CreatePatches(Brep[] breps, Brep envelope)
        {
            BoundingBox unifiedBoundingBox = breps.FirstOrDefault().GetBoundingBox(true);
            foreach (var brep in breps.Skip(1))
                unifiedBoundingBox.Union(brep.GetBoundingBox(true));

            var remainingBrep = envelope.DuplicateBrep();

            foreach (var brepToPatch in breps)
            {
                var edges = brepToPatch.DuplicateEdgeCurves(true);
                if (edges.Any())
                {
                    var joinedEdges = Curve.JoinCurves(edges, rhinoService.ModelAbsoluteTolerance);

                    // Each step keeps the first envelope piece that lies on the same side of that
                    // brep as the centre of the combined box; when no piece does, the remaining
                    // piece is kept as it was. The pieces left form a single cap.
                    remainingBrep = remainingBrep.Split(joinedEdges, rhinoService.ModelAbsoluteTolerance)
                        .Where(p => ArePointsOnSameSideOfBrep(brepToPatch, p.GetBoundingBox(true).Center, unifiedBoundingBox.Center))
                        .ToList().FirstOrDefault() ?? remainingBrep;
                }
                else
                    return Array.Empty<Brep>();
            }

            return new List<Brep> { remainingBrep };
        }
        /// <summary>
        /// Projects each point onto the brep and takes the dot product of its offset with the
        /// surface normal at that point; matching signs mean the same side. The search distance is
        /// unlimited. For example, offsets of +2 and +3 along the normals give 6 &gt; 0, so true,
        /// while +2 and −1 give −2, so false. A point lying on the brep gives zero and counts as
        /// not on the same side.
        /// </summary>
        private bool ArePointsOnSameSideOfBrep(Brep brep, Point3d pointA, Point3d pointB)
        {
            if (!brep.ClosestPoint(pointA, out Point3d closestPointA, out ComponentIndex ciA, out double sA, out double tA, double.MaxValue, out Vector3d normalA))
            {
                return false;
            }

            if (!brep.ClosestPoint(pointB, out Point3d closestPointB, out ComponentIndex ciB, out double sB, out double tB, double.MaxValue, out Vector3d normalB))
            {
                return false;
            }

            Vector3d vectorA = pointA - closestPointA;
            Vector3d vectorB = pointB - closestPointB;

            double dotProductA = Vector3d.Multiply(vectorA, normalA);
            double dotProductB = Vector3d.Multiply(vectorB, normalB);

            return dotProductA * dotProductB > 0;
        }

        /// <summary>
        /// Heap's algorithm: it reorders the list in place and adds a copy at each leaf. A list of
        /// n items therefore yields n! lists, for example 6 lists for 3 items, and the caller's
        /// list is left in a different order.
        /// </summary>
        private static void GeneratePermutations(List<GeometryBoundry> list, int n, List<List<GeometryBoundry>> result)
        {
            if (n == 1)
            {
                result.Add(new List<GeometryBoundry>(list));
            }
            else
            {
                for (int i = 0; i < n; i++)
                {
                    GeneratePermutations(list, n - 1, result);
                    if (n % 2 == 0)
                    {
                        var tempItem = list[n - 1];
                        list[n - 1] = list[i];
                        list[i] = tempItem;
                    }
                    else
                    {
                        var tempItem = list[n - 1];
                        list[n - 1] = list[0];
                        list[0] = tempItem;
                    }
                }
            }
        }

        /// <summary>
        /// A solid passes outright. A non-solid with no naked edges fails, as does any naked edge
        /// longer than the individual limit, a total above the overall limit, or more than one
        /// connected piece. Anything else passes.
        /// </summary>
        public static bool IsClosedEnough(Brep brep, double docTolerance, double maxTotalNakedEdgeLength = 1.0, double maxIndividualNakedEdgeLength = 0.5)
        {
            if (brep == null) return false;

            if (brep.IsSolid) return true;

            var nakedEdges = brep.Edges.Where(edge => edge.Valence == EdgeAdjacency.Naked).ToList();
            if (nakedEdges.Count == 0) return false;

            double totalNakedEdgeLength = 0.0;

            foreach (var edge in nakedEdges)
            {
                var edgeLength = edge.GetLength();

                if (edgeLength > maxIndividualNakedEdgeLength) return false;

                totalNakedEdgeLength += edgeLength;
            }

            if (totalNakedEdgeLength > maxTotalNakedEdgeLength) return false;

            if (brep.GetConnectedComponents().Length > 1) return false;

            var cap = brep.CapPlanarHoles(docTolerance);
            if (cap != null)
            {
                return true;
            }

            return true;
        }

        /// <summary>
        /// Joins the naked edges into loops and patches each closed loop no longer than
        /// maxLoopLength with a 10 by 10 surface. Open or longer loops are left as they are. With a
        /// tolerance of 0.001 and a limit of 0.01, for example, a loop of 0.008 is patched but one
        /// of 0.05 is not. The input is returned unchanged when it has no naked edges or the join
        /// yields nothing.
        /// </summary>
        public static Brep TryCloseTinyHolesWithPatches(Brep brep, double maxLoopLength, double tolerance)
        {
            if (brep == null) return null;

            var listOfBreps = new List<Brep>();

            listOfBreps.Add(brep);

            var nakedEdges = new List<Curve>();
            foreach (var edge in brep.Edges)
            {
                if (edge.Valence == EdgeAdjacency.Naked)
                {
                    nakedEdges.Add(edge.DuplicateCurve());
                }
            }

            if (nakedEdges.Count == 0) return brep;

            var edgeLoops = Curve.JoinCurves(nakedEdges, tolerance);

            foreach (var edgeLoop in edgeLoops)
            {
                if (edgeLoop.IsClosed && edgeLoop.GetLength() <= maxLoopLength)
                {
                    var patch = Brep.CreatePatch(new List<GeometryBase> { edgeLoop }, 10, 10, tolerance);

                    if (patch != null)
                    {
                        listOfBreps.Add(patch);
                    }
                }
            }

            var joinedBreps = Brep.JoinBreps(listOfBreps, tolerance);

            if (joinedBreps == null || joinedBreps.Length == 0) return brep;

            return joinedBreps[0];
        }
    }
}
