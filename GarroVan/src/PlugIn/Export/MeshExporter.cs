/*
 * Turns a project's envelope and compartments into simplified triangle meshes in metres, and
 * records how closely the simplified volumes match the originals at a ladder of draughts. Export
 * walks the envelope and then each compartment, calling ExtractMesh. ExtractMesh either reuses a
 * compartment's stored geometry or meshes the brep of its first Rhino object. It converts that
 * mesh to the MgLoadCore Geometry3D type, measures cut volumes at heights spaced a tenth of the
 * bounding-box top apart, and reduces the mesh repeatedly until every sampled volume is within
 * 0.25 percent. The two Map methods convert between Rhino meshes and Geometry3D, and
 * GetScaledToMeterGeometry rescales positions by the active document's unit system.
 */
using GarroVan.Core.Data;
using GarroVan.Core.Data.Base;
using GarroVan.PlugIn.RhinoHelpers;
using MgLoadCore;
using MgLoadCore.Geometry;
using MgLoadCore.MeshOp;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using System.Linq;
using System.Threading;

namespace GarroVan.PlugIn.Export
{
    public class MeshExporter
    {
        /// <summary>
        /// Supplies the envelope and the compartment list that Export walks.
        /// </summary>
        private readonly ProjectManager projectManager;
        /// <summary>
        /// Resolves a compartment's first Rhino id to a document object inside ExtractMesh.
        /// </summary>
        private readonly RhinoService rhinoService;

        public MeshExporter(ProjectManager projectManager, RhinoService rhinoService)
        {
            this.projectManager = projectManager;
            this.rhinoService = rhinoService;
        }

        /// <summary>
        /// The envelope is always extracted first and titled "Envelop". Compartments follow in
        /// CompartmentId order. An envelope or compartment that yields no brep is left out.
        /// Cancellation throws rather than returning a partial list.
        /// </summary>
        public List<MeshExtractionResult> Export(IProgress<string> progress, CancellationToken token)
        {
            var result = new List<MeshExtractionResult>();
            var envelope = projectManager.GetEnvelope();
            progress.Report("Extracting Mesh for envelop...");
            var envelopResult = ExtractMesh(envelope, progress, token);
            // Checked after the envelope, so a cancel during its extraction stops before any
            // compartment starts; ExtractMesh also checks the token between its own stages.
            token.ThrowIfCancellationRequested();
            if (envelopResult != null)
            {
                // Overwrites the title that ExtractMesh built, so the envelope reports this fixed
                // title.
                envelopResult.CompartmentTitle = "Envelop";
                result.Add(envelopResult);
            }
            var compartments = projectManager.GetCompartments().OrderBy(c => c.CompartmentId).ToList();

            // One-based counter for the "i of n" progress text; the envelope is not counted.
            var i = 1;
            foreach (var compartment in compartments)
            {
                token.ThrowIfCancellationRequested();
                // Falls back to the title when the id is null or empty, but only for the progress
                // text; the result title built in ExtractMesh still uses the raw id.
                var compartmentId = string.IsNullOrEmpty(compartment.CompartmentId) ? compartment.Title : compartment.CompartmentId;
                progress.Report($"Extracting Mesh for {compartmentId} - {compartment.Title} ({i} of {compartments.Count})");
                var compMeshInfo = ExtractMesh(compartment, progress, token);

                if (compMeshInfo != null)
                {
                    result.Add(compMeshInfo);
                }
                i++;
            }

            return result;
        }

        /// <summary>
        /// A compartment that already holds Geometry is returned as it is, with zeroed statistics,
        /// an empty comparison list and no volume checks. Otherwise its first linked Rhino object
        /// must convert to a brep, or null is returned.
        /// </summary>
        public MeshExtractionResult ExtractMesh(Compartment compartment, IProgress<string> progress = null, CancellationToken token = default)
        {
            if (compartment.Geometry != null)
            {
                return new MeshExtractionResult()
                {
                    CompartmentTitle = compartment.CompartmentId + " - " + compartment.Title,
                    CompartmentObjectId = compartment.Id,
                    Mesh = compartment.Geometry,
                    VolumeComparisons = new List<ProjectManager.VolumeComparison>(),
                    OriginalFaceCount = 0,
                    OriginalMgMeshVolume = 0,
                    OriginalMeshVolume = 0,
                    OriginalNurbsVolume = 0,
                    ReducedFaceCount = 0,
                    Success = true
                };
            }

            bool isEnvelope = compartment is Envelope;

            // Assigns the static Triangulator factory before any cut volume is computed below;
            // being static, the setting outlives this call.
            Triangulator.Activator = () => new MgTriangulatorBeta4();

            // Only the first Rhino id of the compartment is used.
            var rhinoObj = rhinoService.GetObject(compartment.RhinoIds.FirstOrDefault());
            var brep = rhinoObj.AsBrep();
            var volComparisons = new List<ProjectManager.VolumeComparison>();

            token.ThrowIfCancellationRequested();
            if (brep == null)
                return null;

            var brepVolume = brep.GetVolume();

            token.ThrowIfCancellationRequested();
            var mesh = CreateOptimalMesh(brep);
            var bb = brep.GetBoundingBox(true);
            var maxZ = bb.Max.Z;

            // Draughts start at a tenth of the top Z and rise in steps of a tenth, stopping below
            // the top: with maxZ 5 they are 0.5, 1.0 … 4.5. A top at or below zero gives no
            // draughts, and then the tolerance loop passes on its first reduction.
            var increment = maxZ / 10;

            var draft = new List<double>();

            for (double s = increment; s < maxZ; s += increment)
            {
                draft.Add(s);
            }

            // Converted once at full resolution; every reduction below starts again from this
            // geometry, not from the previous reduced result.
            var inputGeometry = Map(mesh);


            foreach (var d in draft)
            {
                token.ThrowIfCancellationRequested();
                var volume = CalculateVolume(inputGeometry, d);

                // Draughts whose cut volume is zero are dropped, so they are never tested against
                // the tolerance.
                if (volume > 0)
                {
                    var result = new ProjectManager.VolumeComparison(d, volume, 0);
                    volComparisons.Add(result);
                }
            }

            // Initial target is 30% of the faces, capped at 75,000 for the envelope or 5,000
            // otherwise: a compartment mesh of 40,000 faces gives min(12,000, 5,000) = 5,000, a
            // reduction ratio of 0.125.
            var geometryTriangleCount = Math.Min(mesh.Faces.Count * 0.3, isEnvelope ? 75000 : 5000);
            bool volumesWithinTolerance = false;
            Geometry3D outputGeometry = null;

            while (volumesWithinTolerance == false)
            {
                token.ThrowIfCancellationRequested();
                // The ratio is always taken against the original face count, so a larger target
                // keeps a larger share of the same input.
                outputGeometry = MeshSimplifier.Reduce(inputGeometry, (float)geometryTriangleCount / mesh.Faces.Count);

                foreach (var vc in volComparisons)
                {
                    token.ThrowIfCancellationRequested();
                    var vol = CalculateVolume(outputGeometry, vc.Draught);
                    vc.ReducedVolume = vol;
                }

                // Every sampled draught must match within 0.25% of its original volume: an
                // original of 200 allows a difference of at most 0.5.
                volumesWithinTolerance = volComparisons.TrueForAll(v => Math.Abs(v.OriginalVolume - v.ReducedVolume) <= (v.OriginalVolume * 0.0025));

                if (!volumesWithinTolerance)
                {
                    // The next attempt aims 10% above the triangles actually produced, so 5,000
                    // becomes 5,500; the loop repeats until every draught passes or the token is
                    // cancelled.
                    geometryTriangleCount = outputGeometry.Triangles.Count * 1.1;
                }
            }
            // Volumes and comparisons above stay in model units; only the returned mesh is
            // rescaled to metres.
            var finalGeom = GetScaledToMeterGeometry(outputGeometry);


            return new MeshExtractionResult()
            {
                CompartmentTitle = compartment.CompartmentId + " - " + compartment.Title,
                CompartmentObjectId = compartment.Id,
                Mesh = finalGeom,
                VolumeComparisons = volComparisons,
                OriginalFaceCount = inputGeometry.Triangles.Count,
                OriginalMgMeshVolume = inputGeometry.Volume,
                OriginalMeshVolume = mesh.Volume(),
                OriginalNurbsVolume = brepVolume,
                ReducedFaceCount = finalGeom.Triangles.Count,
                Success = volumesWithinTolerance
            };

        }


        /// <summary>
        /// Cuts the geometry with the horizontal plane through (0, 0, draught), passing a downward
        /// normal, and returns the hydrostatic volume of the cut part; a missing volume reads as 0,
        /// which the caller's positive-volume filter then drops.
        /// </summary>
        private double CalculateVolume(Geometry3D geometry, double draught)
        {
            var pointInWater = new Point3D(0, 0, draught);
            var normal = new Vector3D(0, 0, -1);

            var subGeom = MeshHelper.GetSubMeshNoAABBTetrahedron(geometry, pointInWater, normal, false, false);

            var hst = new BaseCalcOp.HydrostaticPropertiesTetrahedron(null, subGeom, pointInWater, normal, default(Point3D), 0, 0, 1, 100);

            return hst.Volume ?? 0;
        }

        /// <summary>
        /// Meshes the object's brep with density-zero parameters, simple planes, closed-object
        /// post-processing and jagged seams, then joins the pieces into one mesh and splits quads
        /// into triangles.
        /// </summary>
        private static Mesh GetMeshFromBrep(Rhino.DocObjects.RhinoObject rhinoObj)
        {
            Mesh[] meshesFromBrep = Mesh.CreateFromBrep(rhinoObj.AsBrep(), new MeshingParameters(0)
            {
                SimplePlanes = true,
                ClosedObjectPostProcess = true,
                JaggedSeams = true
            });

            var mesh = new Mesh();

            foreach (var item in meshesFromBrep)
            {
                mesh.Append(item);
            }

            mesh.Faces.ConvertQuadsToTriangles();

            return mesh;
        }

        /// <summary>
        /// Joins the per-face meshes into one and splits quads so every face is a triangle, as Map
        /// expects. A mesh above 75,000 faces is reduced to that count before any volume work.
        /// </summary>
        private Mesh CreateOptimalMesh(Brep brep)
        {
            MeshingParameters meshParams = MeshingParameters.FastRenderMesh;
            Mesh[] meshes = Mesh.CreateFromBrep(brep, meshParams);
            Mesh mesh = new Mesh();
            foreach (var item in meshes)
            {
                mesh.Append(item);
            }

            mesh.Faces.ConvertQuadsToTriangles();

            if (mesh.Faces.Count > 75000)
            {
                int maxFaceCount = 75000;
                bool allowDistortion = false;
                int accuracy = 10;
                bool normalizeSize = true;

                mesh.Reduce(maxFaceCount, allowDistortion, accuracy, normalizeSize);
            }

            return mesh;
        }

        /// <summary>
        /// Vertices are copied in order so Rhino face indices stay valid as position indices; faces
        /// are read as A, B and C only, which holds because quads were already split.
        /// </summary>
        private Geometry3D Map(Mesh mesh)
        {
            var geom = new Geometry3D();

            foreach (Point3f p in mesh.Vertices)
            {
                geom.Positions.Add(new MgLoadCore.Geometry.Point3D(p.X, p.Y, p.Z));
            }

            foreach (var face in mesh.Faces)
            {
                var p1 = geom.Positions[face.A];
                var p2 = geom.Positions[face.B];
                var p3 = geom.Positions[face.C];

                geom.TriangleIndices.Add(face.A);
                geom.TriangleIndices.Add(face.B);
                geom.TriangleIndices.Add(face.C);

                geom.Triangles.Add(new MgLoadCore.MeshOp.TriangleClass(p1, p2, p3));
            }

            return geom;
        }

        /// <summary>
        /// Reads TriangleIndices in groups of three and rebuilds normals once all faces are added.
        /// </summary>
        private Mesh Map(MgLoadCore.Geometry.Geometry3D mesh)
        {
            var meshRhino = new Mesh();

            foreach (var v in mesh.Positions)
            {
                meshRhino.Vertices.Add(v.X, v.Y, v.Z);
            }

            for (int i = 0; i < mesh.TriangleIndices.Count; i += 3)
            {
                meshRhino.Faces.AddFace(new MeshFace(mesh.TriangleIndices[i],
                                                     mesh.TriangleIndices[i + 1],
                                                     mesh.TriangleIndices[i + 2]));
            }

            meshRhino.RebuildNormals();

            return meshRhino;
        }
        /// <summary>
        /// The factor maps the active document's model units to metres, for example 0.001 for
        /// millimetres; only positions change, and the index list is passed through.
        /// </summary>
        public Geometry3D GetScaledToMeterGeometry(Geometry3D mesh)
        {
            var unitScale = RhinoMath.UnitScale(RhinoDoc.ActiveDoc.ModelUnitSystem, UnitSystem.Meters);

            return CreateGeometry(mesh.Positions.Select(p => p.Scale(unitScale)).ToList(), mesh.TriangleIndices);
        }

        private Geometry3D CreateGeometry(List<Point3D> positions, List<int> indices)
        {
            var myGeom = new Geometry3D();
            myGeom.Positions = positions;
            myGeom.TriangleIndices = indices;

            // Rebuilds Triangles from index triples; a trailing incomplete triple is skipped, so 7
            // indices give two triangles.
            for (int i = 0; i < indices.Count - 2; i += 3)
            {
                myGeom.Triangles.Add(new MgLoadCore.MeshOp.TriangleClass(positions[indices[i]], positions[indices[i + 1]], positions[indices[i + 2]]));
            }

            return myGeom;
        }
    }

    /// <summary>
    /// Per-compartment outcome: volumes of the NURBS brep, the Rhino mesh and the mapped mesh, face
    /// counts before and after reduction, the per-draught comparisons and the metre-scaled mesh.
    /// </summary>
    public class MeshExtractionResult
    {
        public string CompartmentTitle { get; set; }
        public double OriginalNurbsVolume { get; set; }
        public double OriginalMeshVolume { get; set; }
        public double? OriginalMgMeshVolume { get; internal set; }
        public List<ProjectManager.VolumeComparison> VolumeComparisons { get; set; }
        public int OriginalFaceCount { get; set; }
        public int ReducedFaceCount { get; set; }
        public Guid CompartmentObjectId { get; internal set; }
        public Geometry3D Mesh { get; set; }
        public bool Success { get; set; }
    }
}
