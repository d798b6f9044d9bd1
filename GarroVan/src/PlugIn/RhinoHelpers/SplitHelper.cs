/*
 * Cuts breps with cutter surfaces and keeps one piece per cut, chosen by where its bounding-box
 * centre lies relative to the cutter's centre. The public Split overloads turn an OpenSurface or
 * breps into brep lists and split every target with every cutter independently. They wrap the
 * outcome in an OperationResult, reporting an empty list or any exception as an error. SplitBrep
 * performs a single cut and picks the kept piece, either by the side rule table or, when an anchor
 * is given, by nearness to the cutter. The Split overload that takes boundaries instead chains its
 * cuts, feeding each kept piece into the next cut and optionally capping planar holes after each
 * one.
 */
using GarroVan.Core.Data;
using GarroVan.Core.Data.Surfaces;
using GarroVan.PlugIn.RhinoHelpers;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System.Linq;

namespace GarroVan.PlugIn.RhinoHelpers
{
    public class SplitHelper
    {
        private RhinoService rhinoService;

        public SplitHelper(RhinoService rhinoService)
        {
            this.rhinoService = rhinoService;
        }

        /// <summary>
        /// Each boundary side keeps the split piece whose bounding-box centre lies on one side of
        /// the cutter's centre along a single axis. Aft keeps +X, Fore keeps -X, Port keeps -Y,
        /// Starboard keeps +Y, Bottom keeps +Z and Top keeps -Z. Equal coordinates count as kept, so a
        /// piece centred on the cutter passes for both opposite sides.
        /// </summary>
        private static Dictionary<GeometryBoundrySide, Func<Point3d, Point3d, bool>> SplitKeepConditions
            = new Dictionary<GeometryBoundrySide, Func<Point3d, Point3d, bool>>()
            {
                {GeometryBoundrySide.Aft,(srCenter,cutterCenter)=> srCenter.X>=cutterCenter.X},
                {GeometryBoundrySide.Fore,(srCenter,cutterCenter)=> srCenter.X<=cutterCenter.X},
                {GeometryBoundrySide.Port,(srCenter,cutterCenter)=> srCenter.Y<=cutterCenter.Y},
                {GeometryBoundrySide.Starboard,(srCenter,cutterCenter)=> srCenter.Y>=cutterCenter.Y},
                {GeometryBoundrySide.Bottom,(srCenter,cutterCenter)=> srCenter.Z>=cutterCenter.Z},
                {GeometryBoundrySide.Top,(srCenter,cutterCenter)=> srCenter.Z<=cutterCenter.Z},
            };

        /// <summary>
        /// Keeps a piece when its centre lies on the same side of the cutter centre as sideAnchor,
        /// along the side's axis. A zero offset has sign 0, so it matches only an anchor that is
        /// also level with the cutter; any side outside the six cases gives false.
        /// </summary>
        private bool KeepPointSide(Point3d srCenter, Point3d cutterCenter, Point3d sideAnchor, GeometryBoundrySide boundrySide)
        {
            var result = false;
            switch (boundrySide)
            {
                case GeometryBoundrySide.Aft:
                case GeometryBoundrySide.Fore:

                    result = Math.Sign(srCenter.X - cutterCenter.X) == Math.Sign(sideAnchor.X - cutterCenter.X);
                    break;

                case GeometryBoundrySide.Port:
                case GeometryBoundrySide.Starboard:
                    result = Math.Sign(srCenter.Y - cutterCenter.Y) == Math.Sign(sideAnchor.Y - cutterCenter.Y);

                    break;

                case GeometryBoundrySide.Bottom:
                case GeometryBoundrySide.Top:
                    result = Math.Sign(srCenter.Z - cutterCenter.Z) == Math.Sign(sideAnchor.Z - cutterCenter.Z);
                    break;

                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// The targets are duplicated before splitting. Each target is split by each cutter brep on
        /// its own, not in sequence, so 2 targets and 3 cutter breps give up to 6 pieces.
        /// </summary>
        public OperationResult<List<Brep>> Split(OpenSurface surface, OpenSurface cutter, GeometryBoundrySide side)
        {
            try
            {
                var breps = SplitInner(surface, cutter, side);
                if (breps.Any())
                {
                    return OperationResult<List<Brep>>.Success(breps);
                }
                else
                {
                    // An empty list means no cut kept a piece, and it is reported as an error
                    // rather than as an empty success.
                    return OperationResult<List<Brep>>.Error($"Split failed.");
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the table lookup throwing for a side it has no entry
                // for, comes back as an Error carrying the full exception text.
                return OperationResult<List<Brep>>.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Behaves like the OpenSurface overload, but splits the given breps without duplicating
        /// them first.
        /// </summary>
        public OperationResult<List<Brep>> Split(List<Brep> targetBreps, OpenSurface cutter, GeometryBoundrySide side)
        {
            try
            {
                var breps = SplitInner(targetBreps, cutter, side, false);
                if (breps.Any())
                {
                    return OperationResult<List<Brep>>.Success(breps);
                }
                else
                {
                    return OperationResult<List<Brep>>.Error($"Split failed.");
                }
            }
            catch (Exception ex)
            {
                return OperationResult<List<Brep>>.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Each target is cut once by the single cutter brep, and the piece nearest the cutter is
        /// kept.
        /// </summary>
        public OperationResult<List<Brep>> Split(IEnumerable<Brep> surface, Brep cutter, Point3d sideAnchor, GeometryBoundrySide targetBoundrySide)
        {
            try
            {
                var breps = SplitInner(surface, cutter, sideAnchor, targetBoundrySide);

                if (breps.Any())
                {
                    return OperationResult<List<Brep>>.Success(breps);
                }
                else
                {
                    return OperationResult<List<Brep>>.Error($"Split failed.");
                }
            }
            catch (Exception ex)
            {
                return OperationResult<List<Brep>>.Error(ex.ToString());
            }
        }

        private List<Brep> SplitInner(IEnumerable<Brep> target, Brep cutter, Point3d sideAnchor, GeometryBoundrySide geometryBoundrySide)
        {
            var breps = new List<Brep>();

            foreach (var s in target)
            {
                var splittedBrep = SplitBrep(s, cutter, sideAnchor, geometryBoundrySide);
                // Targets whose cut keeps no piece are left out, so the list can be shorter than
                // the input.
                if (splittedBrep != null)
                {
                    breps.Add(splittedBrep);
                }
            }

            return breps;
        }

        private List<Brep> SplitInner(OpenSurface target, OpenSurface cutter, GeometryBoundrySide side)
        {
            // Null breps from the conversion are dropped before splitting; the cutter's conversion
            // gets the same filter.
            return SplitInner(RhinoExtensions.AsBrep(target).Where(b => b != null), cutter, side);
        }

        private List<Brep> SplitInner(IEnumerable<Brep> target, OpenSurface cutter, GeometryBoundrySide side, bool preserveOriginal = true)
        {
            // Select is lazy, so the duplicates are made while the loop below enumerates them.
            var surface = preserveOriginal ? target.Select(t => t.DuplicateBrep()) : target;
            var brepCutter = RhinoExtensions.AsBrep(cutter).Where(b => b != null);
            var breps = new List<Brep>();

            foreach (var s in surface)
            {

                foreach (var b in brepCutter)
                {
                    var splittedBrep = SplitBrep(s, b, side);
                    if (splittedBrep != null)
                    {
                        breps.Add(splittedBrep);
                    }
                }
            }

            return breps;
        }

        /// <summary>
        /// Splits with a 0.1 tolerance and returns one piece, or null when the split yields nothing
        /// or no piece meets the rule. Without an anchor, the first piece in the split's own order
        /// that passes the side's condition wins: with the cutter centred at X = 10 and side Aft,
        /// pieces centred at X = 4 and X = 15 give the one at 15.
        /// </summary>
        public Brep SplitBrep(Brep target, Brep brepCutterSurface, GeometryBoundrySide side, Point3d? sideAnchor = null)
        {
            bool isSuccess = false;
            var splitResult = target.Split(brepCutterSurface, 0.1, out isSuccess);
            if (splitResult.Any())
            {
                var cutterCenter = brepCutterSurface.GetBoundingBox(true).Center;

                Brep splittedBrep = null;

                if (sideAnchor != null)
                {
                    // With an anchor, the piece whose bounding-box centre is nearest the cutter's
                    // centre is kept.
                    splittedBrep = splitResult.ToList().OrderBy(sr =>
                    {
                        var srCenter = sr.GetBoundingBox(true).Center;
                        return srCenter.DistanceTo(cutterCenter);
                    }).FirstOrDefault();
                }
                else
                {
                    foreach (var sp in splitResult)
                    {
                        var srCenter = sp.GetBoundingBox(true).Center;
                        // The dictionary indexer throws for a side that has no entry in the table.
                        if (SplitKeepConditions[side](srCenter, cutterCenter))
                        {
                            splittedBrep = sp;
                            break;
                        }
                    }
                }

                return splittedBrep;
            }

            return null;
        }

        /// <summary>
        /// Overload with a different argument order that forwards to the main SplitBrep.
        /// </summary>
        public Brep SplitBrep(Brep target, Brep brepCutterSurface,  Point3d? sideAnchor, GeometryBoundrySide targetBoundrySide)
        {
            return SplitBrep(target, brepCutterSurface, targetBoundrySide, sideAnchor);
        }

        /// <summary>
        /// Applies every set boundary in turn, and each kept piece becomes the input of the next
        /// cut. A cut that keeps nothing is skipped and the previous brep carries on, so when no
        /// cut succeeds the input surface itself is returned.
        /// </summary>
        public Brep Split(Brep surface, List<GeometryBoundry> boundries, bool capHoles=false)
        {
            var brep = surface;

            // OrderByDescending on a bool puts true first, so hull-bound-only boundaries cut
            // before the rest, and Aft/Fore cuts come before the other sides.
            foreach (var bound in boundries.Where(b => b.IsSet)
                                           .OrderByDescending(b => b.Surface.IsHullBoundOnly)
                                           .ThenByDescending(b=> b.Side == GeometryBoundrySide.Aft 
                                                              || b.Side == GeometryBoundrySide.Fore)
                                                              )
            {
                // A boundary surface may convert to several breps, and each one cuts the current
                // result in sequence.
                foreach (var cutter in bound.Surface.AsBrep().Where(c => c != null))
                {
                    var splittedBrep = SplitBrep(brep, cutter, bound.Side);
                    if (splittedBrep != null)
                    {
                        brep = splittedBrep;

                        if (brep != null && capHoles)
                        {
                            // Capping after every cut, not once at the end, means each later split
                            // works on a closed solid when capHoles is set. When capping finds
                            // nothing to cap, the cut piece is kept as it is.
                            brep = brep.CapPlanarHoles(rhinoService.ModelAbsoluteTolerance) ?? brep;

                        }
                    }
                }
            }

            return brep;
        }
    }
}
