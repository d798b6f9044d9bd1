// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Geometry.Brep.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    /// <summary>
    /// A brep here is a set of planar polygon faces over shared vertices. Each face runs
    /// counter-clockwise about its normal; faces meet where they share two consecutive vertices
    /// (an edge). Topology (edges, naked edges, solidity), boxes and volumes are computed from the
    /// faces. Operations that need Rhino's NURBS kernel (split, trim, booleans, patches, contours,
    /// closest points) answer as Rhino does when it finds nothing.
    /// </summary>
    public class Brep : GeometryBase
    {
        internal Brep(List<Point3d> vertices, List<int[]> faces) : base(DocObjects.ObjectType.Brep)
        {
            Vertices = vertices;
            FaceLoops = faces;
        }

        internal List<Point3d> Vertices { get; private set; }

        internal List<int[]> FaceLoops { get; private set; }

        internal static Brep FromPolygons(IEnumerable<IReadOnlyList<Point3d>> polygons, double weldTolerance = 0)
        {
            var welder = new VertexWelder(weldTolerance);
            var faces = new List<int[]>();
            foreach (var polygon in polygons)
            {
                var loop = CleanLoop(polygon.Select(welder.Add));
                if (loop.Length >= 3)
                    faces.Add(loop);
            }
            return new Brep(welder.Points, faces);
        }

        // Drops repeated consecutive vertices, including a closing copy of the first.
        static int[] CleanLoop(IEnumerable<int> loop)
        {
            var result = new List<int>();
            foreach (int v in loop)
            {
                if (result.Count == 0 || result[result.Count - 1] != v)
                    result.Add(v);
            }
            while (result.Count > 1 && result[0] == result[result.Count - 1])
                result.RemoveAt(result.Count - 1);
            return result.ToArray();
        }

        internal Point3d[] FacePoints(int face) => FaceLoops[face].Select(i => Vertices[i]).ToArray();

        // Undirected edge (low, high) -> the faces using it, and whether each runs low to high.
        internal Dictionary<(int, int), List<(int Face, bool Forward)>> EdgeUses()
        {
            var uses = new Dictionary<(int, int), List<(int, bool)>>();
            for (int f = 0; f < FaceLoops.Count; f++)
            {
                var loop = FaceLoops[f];
                for (int i = 0; i < loop.Length; i++)
                {
                    int a = loop[i];
                    int b = loop[(i + 1) % loop.Length];
                    var key = a < b ? (a, b) : (b, a);
                    if (!uses.TryGetValue(key, out var list))
                        uses[key] = list = new List<(int, bool)>();
                    list.Add((f, a < b));
                }
            }
            return uses;
        }

        #region Properties

        /// <summary>
        /// Closed and oriented: every edge is shared by exactly two faces that run along it in
        /// opposite directions.
        /// </summary>
        public bool IsSolid
        {
            get
            {
                if (FaceLoops.Count == 0)
                    return false;
                foreach (var use in EdgeUses().Values)
                {
                    if (use.Count != 2 || use[0].Forward == use[1].Forward)
                        return false;
                }
                return true;
            }
        }

        /// <summary>At least one face, and every face has three or more vertices.</summary>
        public bool IsValid => FaceLoops.Count > 0 && FaceLoops.All(l => l.Length >= 3);

        public BrepFaceList Faces => new BrepFaceList(Enumerable.Range(0, FaceLoops.Count).Select(f => new BrepFace(this, f)));

        public BrepEdgeList Edges => new BrepEdgeList(EdgeUses().Select(pair => new BrepEdge(
            new[] { Vertices[pair.Key.Item1], Vertices[pair.Key.Item2] },
            pair.Value.Count == 1 ? EdgeAdjacency.Naked : pair.Value.Count == 2 ? EdgeAdjacency.Interior : EdgeAdjacency.NonManifold)));

        #endregion

        #region Measures and copies

        /// <summary>
        /// The enclosed volume of a solid, by the divergence theorem over its faces: positive when
        /// the faces point outward, negative when they point inward. 0 for a brep that is not solid.
        /// </summary>
        public double GetVolume()
        {
            if (!IsSolid)
                return 0;
            return SignedVolume();
        }

        internal double SignedVolume()
        {
            if (Vertices.Count == 0)
                return 0;
            var origin = Vertices[0];
            double sixTimes = 0;
            foreach (var loop in FaceLoops)
            {
                var p0 = Vertices[loop[0]] - origin;
                for (int i = 1; i + 1 < loop.Length; i++)
                {
                    var p1 = Vertices[loop[i]] - origin;
                    var p2 = Vertices[loop[i + 1]] - origin;
                    sixTimes += Vector3d.Multiply(p0, Vector3d.CrossProduct(p1, p2));
                }
            }
            return sixTimes / 6.0;
        }

        /// <summary>Reverses every face, so the normals point the other way.</summary>
        public void Flip()
        {
            FaceLoops = FaceLoops.Select(l => l.Reverse().ToArray()).ToList();
        }

        public Brep DuplicateBrep() => CopyUserStringsTo(new Brep(new List<Point3d>(Vertices), FaceLoops.Select(l => (int[])l.Clone()).ToList()));

        /// <summary>One straight curve per edge, or per naked edge when nakedOnly is set.</summary>
        public Curve[] DuplicateEdgeCurves(bool nakedOnly) =>
            Edges.Where(e => !nakedOnly || e.Valence == EdgeAdjacency.Naked)
                .Select(e => (Curve)new LineCurve(new Line(e.Points[0], e.Points[1])))
                .ToArray();

        /// <summary>The pieces of the brep that do not share an edge with each other.</summary>
        public Brep[] GetConnectedComponents()
        {
            var sets = new DisjointSets(FaceLoops.Count);
            foreach (var use in EdgeUses().Values)
            {
                for (int i = 1; i < use.Count; i++)
                    sets.Union(use[0].Face, use[i].Face);
            }
            return Enumerable.Range(0, FaceLoops.Count)
                .GroupBy(sets.Find)
                .Select(g => SubBrep(g))
                .ToArray();
        }

        // A new brep made of the given faces (with only the vertices they use).
        internal Brep SubBrep(IEnumerable<int> faces) => FromPolygons(faces.Select(f => (IReadOnlyList<Point3d>)FacePoints(f)));

        /// <summary>
        /// Closes each loop of naked edges that is planar within tolerance with a new face. Returns
        /// the capped copy, or null when no hole could be capped.
        /// </summary>
        public Brep CapPlanarHoles(double tolerance)
        {
            var uses = EdgeUses();
            // Naked edges in the direction their face runs along them: start vertex -> end vertex.
            var next = new Dictionary<int, List<int>>();
            foreach (var pair in uses.Where(p => p.Value.Count == 1))
            {
                int a = pair.Value[0].Forward ? pair.Key.Item1 : pair.Key.Item2;
                int b = pair.Value[0].Forward ? pair.Key.Item2 : pair.Key.Item1;
                if (!next.TryGetValue(a, out var list))
                    next[a] = list = new List<int>();
                list.Add(b);
            }

            var caps = new List<int[]>();
            while (next.Count > 0)
            {
                int start = next.Keys.First();
                var loop = new List<int> { start };
                int current = start;
                bool closed = false;
                while (next.TryGetValue(current, out var targets))
                {
                    int target = targets[0];
                    targets.RemoveAt(0);
                    if (targets.Count == 0)
                        next.Remove(current);
                    if (target == start)
                    {
                        closed = true;
                        break;
                    }
                    loop.Add(target);
                    current = target;
                }
                if (!closed || loop.Count < 3)
                    continue;
                // The cap runs against its neighbours' naked edges, so the brep stays oriented.
                loop.Reverse();
                if (PlanarGeometry.TryGetPolygonPlane(loop.Select(i => Vertices[i]).ToList(), tolerance, out _))
                    caps.Add(loop.ToArray());
            }
            if (caps.Count == 0)
                return null;

            var capped = DuplicateBrep();
            capped.FaceLoops.AddRange(caps);
            if (capped.IsSolid && capped.SignedVolume() < 0)
                capped.Flip();
            return capped;
        }

        #endregion

        #region Joining

        /// <summary>
        /// Joins breps that share edges (vertices within tolerance are merged) into as few breps as
        /// possible. Faces are turned so that each joined brep is consistently oriented, and a closed
        /// result points outward. Null entries are skipped; nothing to join gives an empty array.
        /// </summary>
        public static Brep[] JoinBreps(IEnumerable<Brep> brepsToJoin, double tolerance)
        {
            var welder = new VertexWelder(tolerance);
            var faces = new List<int[]>();
            var owners = new List<int>();
            int owner = 0;
            foreach (var brep in brepsToJoin ?? Enumerable.Empty<Brep>())
            {
                if (brep == null)
                    continue;
                var map = brep.Vertices.Select(welder.Add).ToArray();
                foreach (var loop in brep.FaceLoops)
                {
                    var welded = CleanLoop(loop.Select(i => map[i]));
                    if (welded.Length < 3)
                        continue;
                    faces.Add(welded);
                    owners.Add(owner);
                }
                owner++;
            }
            if (faces.Count == 0)
                return Array.Empty<Brep>();

            var all = new Brep(welder.Points, faces);
            var sets = new DisjointSets(faces.Count);
            // A brep given to join stays in one piece; different breps are joined where they share
            // an edge.
            var firstOfOwner = new Dictionary<int, int>();
            for (int f = 0; f < faces.Count; f++)
            {
                if (firstOfOwner.TryGetValue(owners[f], out int first))
                    sets.Union(first, f);
                else
                    firstOfOwner[owners[f]] = f;
            }
            foreach (var use in all.EdgeUses().Values)
            {
                for (int i = 1; i < use.Count; i++)
                    sets.Union(use[0].Face, use[i].Face);
            }

            var joined = new List<Brep>();
            foreach (var group in Enumerable.Range(0, faces.Count).GroupBy(sets.Find))
            {
                var brep = all.SubBrep(group);
                brep.Orient();
                joined.Add(brep);
            }
            return joined.ToArray();
        }

        /// <summary>
        /// Joins otherBrep into this brep in place. True when the two became one piece.
        /// </summary>
        public bool Join(Brep otherBrep, double tolerance, bool compact)
        {
            if (otherBrep == null)
                return false;
            var joined = JoinBreps(new[] { this, otherBrep }, tolerance);
            if (joined.Length != 1)
                return false;
            Vertices = joined[0].Vertices;
            FaceLoops = joined[0].FaceLoops;
            return true;
        }

        // Turns faces so that neighbours run along each shared edge in opposite directions, then
        // points a closed brep outward.
        void Orient()
        {
            var uses = EdgeUses();
            var adjacent = new List<int>[FaceLoops.Count];
            for (int f = 0; f < FaceLoops.Count; f++)
                adjacent[f] = new List<int>();
            foreach (var use in uses.Values.Where(u => u.Count == 2 && u[0].Face != u[1].Face))
            {
                adjacent[use[0].Face].Add(use[1].Face);
                adjacent[use[1].Face].Add(use[0].Face);
            }

            var done = new bool[FaceLoops.Count];
            for (int seed = 0; seed < FaceLoops.Count; seed++)
            {
                if (done[seed])
                    continue;
                done[seed] = true;
                var queue = new Queue<int>();
                queue.Enqueue(seed);
                while (queue.Count > 0)
                {
                    int f = queue.Dequeue();
                    foreach (int g in adjacent[f])
                    {
                        if (done[g])
                            continue;
                        if (RunsSameWay(FaceLoops[f], FaceLoops[g]))
                            FaceLoops[g] = FaceLoops[g].Reverse().ToArray();
                        done[g] = true;
                        queue.Enqueue(g);
                    }
                }
            }
            if (IsSolid && SignedVolume() < 0)
                Flip();
        }

        // True when the two loops run along a shared edge in the same direction.
        static bool RunsSameWay(int[] loopA, int[] loopB)
        {
            var directed = new HashSet<(int, int)>();
            for (int i = 0; i < loopA.Length; i++)
                directed.Add((loopA[i], loopA[(i + 1) % loopA.Length]));
            for (int i = 0; i < loopB.Length; i++)
            {
                if (directed.Contains((loopB[i], loopB[(i + 1) % loopB.Length])))
                    return true;
            }
            return false;
        }

        #endregion

        #region Planar breps

        /// <summary>A one-face brep filling a closed planar curve; empty when the curve is not one.</summary>
        public static Brep[] CreatePlanarBreps(Curve inputLoop, double tolerance) => CreatePlanarBreps(new[] { inputLoop }, tolerance);

        /// <summary>
        /// One one-face brep per closed planar curve (a curve inside another makes its own face, not
        /// a hole); curves that are open, not planar within tolerance or without area are skipped.
        /// </summary>
        public static Brep[] CreatePlanarBreps(IEnumerable<Curve> inputLoops, double tolerance)
        {
            var breps = new List<Brep>();
            foreach (var curve in inputLoops ?? Enumerable.Empty<Curve>())
            {
                if (curve == null || !curve.IsClosed)
                    continue;
                var polygon = curve.Points.Take(curve.Points.Count - 1).ToList();
                if (!PlanarGeometry.TryGetPolygonPlane(polygon, tolerance, out _))
                    continue;
                var brep = FromPolygons(new[] { polygon });
                if (brep.FaceLoops.Count == 1)
                    breps.Add(brep);
            }
            return breps.ToArray();
        }

        #endregion

        #region Operations that need the NURBS kernel

        /// <summary>Splitting needs the NURBS kernel: an empty array, as when Rhino finds no cut.</summary>
        public Brep[] Split(Brep cutter, double intersectionTolerance) => Array.Empty<Brep>();

        /// <summary>Splitting needs the NURBS kernel: an empty array, as when Rhino finds no cut.</summary>
        public Brep[] Split(Brep cutter, double intersectionTolerance, out bool toleranceWasRaised)
        {
            toleranceWasRaised = false;
            return Array.Empty<Brep>();
        }

        /// <summary>Splitting needs the NURBS kernel: an empty array, as when Rhino finds no cut.</summary>
        public Brep[] Split(IEnumerable<Curve> cutters, double intersectionTolerance) => Array.Empty<Brep>();

        /// <summary>Trimming needs the NURBS kernel: an empty array, as when Rhino finds no cut.</summary>
        public Brep[] Trim(Brep cutter, double tolerance) => Array.Empty<Brep>();

        /// <summary>Closest-point search needs the NURBS kernel: false, as when Rhino finds none.</summary>
        public bool ClosestPoint(Point3d testPoint, out Point3d closestPoint, out ComponentIndex ci, out double s, out double t, double maximumDistance, out Vector3d normal)
        {
            closestPoint = Point3d.Unset;
            ci = default;
            s = 0;
            t = 0;
            normal = Vector3d.Unset;
            return false;
        }

        /// <summary>Booleans need the NURBS kernel: an empty array, as when Rhino finds no result.</summary>
        public static Brep[] CreateBooleanUnion(IEnumerable<Brep> breps, double tolerance) => Array.Empty<Brep>();

        /// <summary>Booleans need the NURBS kernel: an empty array, as when Rhino finds no result.</summary>
        public static Brep[] CreateBooleanDifference(IEnumerable<Brep> firstSet, IEnumerable<Brep> secondSet, double tolerance) => Array.Empty<Brep>();

        /// <summary>Contouring needs the NURBS kernel: an empty array, as when Rhino finds no contour.</summary>
        public static Curve[] CreateContourCurves(Brep brepToContour, Point3d contourStart, Point3d contourEnd, double interval) => Array.Empty<Curve>();

        /// <summary>Patches need the NURBS kernel: null, as when Rhino builds none.</summary>
        public static Brep CreatePatch(IEnumerable<GeometryBase> geometry, int uSpans, int vSpans, double tolerance) => null;

        #endregion

        internal override BoundingBox ComputeBoundingBox() => BoundingBox.FromPoints(FaceLoops.SelectMany(l => l).Distinct().Select(i => Vertices[i]));

        internal override GeometryBase Duplicate() => DuplicateBrep();

        internal override void Scale(double factor) => Vertices = Vertices.Select(p => Scaled(p, factor)).ToList();

        sealed class DisjointSets
        {
            readonly int[] parent;

            internal DisjointSets(int count)
            {
                parent = Enumerable.Range(0, count).ToArray();
            }

            internal int Find(int i)
            {
                while (parent[i] != i)
                {
                    parent[i] = parent[parent[i]];
                    i = parent[i];
                }
                return i;
            }

            internal void Union(int a, int b) => parent[Find(a)] = Find(b);
        }
    }
}
