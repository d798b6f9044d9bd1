/*
 * Connects a load-station project model with the Rhino document through a RhinoService, and keeps
 * both in step. Selection methods ask the service for picked objects and map the Rhino ids back to
 * project entries. Create methods build Rhino geometry through CreateOrReplace, store the returned
 * ids on the item, then add or replace it in the project and raise events for listeners.
 * Regenerate and the delete methods undo or rebuild that mapping, and frame queries are limited to
 * the envelope's X extent. Every member reads the shared project field, which SelectEnvelope and
 * SetProject can swap out, so results always reflect the project current at call time.
 */
using GarroVan.Core.Data;
using GarroVan.Core.Data.Base;
using GarroVan.Core.Data.Spec;
using GarroVan.Core.Data.Surfaces;
using GarroVan.PlugIn.EventArguments;
using GarroVan.PlugIn.Export;
using GarroVan.PlugIn.RhinoHelpers;
using MgLoadCore.Geometry;
using MgLoadCore.MeshOp;
using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GarroVan.PlugIn
{



    /// <summary>
    /// Passed as `this` to MeshExporter and Corrugator, which can read the envelope bounding box
    /// and project data back through it.
    /// </summary>
    public class ProjectManager : IEnvelopBoundingBoxProvider
    {
        private RhinoService rhinoService;
        /// <summary>
        /// Replaced by SelectEnvelope and SetProject; lists or objects obtained before a swap still
        /// belong to the previous project.
        /// </summary>
        private LoadStationProject project;

        internal List<Compartment> GetCompartments()
        {
            return project.Compartments;
        }

        internal List<Compartment> GetSubCompartments()
        {
            return project.SubCompartments;
        }

        /// <summary>
        /// Builds a new list on each call, with subcompartments first and then compartments.
        /// Changing the list does not change the project, but the Compartment objects in it are
        /// shared with the project.
        /// </summary>
        internal List<Compartment> GetAllCompartments()
        {
            List<Compartment> list = new List<Compartment>();
            list.AddRange(project.SubCompartments);
            list.AddRange(project.Compartments);
            return list;
        }

        public ProjectManager(RhinoService rhinoService, LoadStationProject project)
        {
            this.rhinoService = rhinoService;
            this.project = project;
        }

        /// <summary>
        /// Only swaps the reference: it raises no event and touches nothing in Rhino.
        /// </summary>
        public void SetProject(LoadStationProject project)
        {
            this.project = project;
        }

        /// <summary>
        /// The model flag is set before Rhino is updated so that both agree; Regenerate later reads
        /// IsVisible to hide a rebuilt object again.
        /// </summary>
        internal void SetVisibility(RhinoMappedObject data, bool isVisible, bool isLockedItem)
        {
            data.IsVisible = isVisible;
            rhinoService.SetVisibility(data, isVisible, isLockedItem);
        }

        public event EventHandler EnvelopeSelected;

        /// <summary>
        /// On a successful pick, a fresh project from InitProject replaces the current one, so
        /// every section, deck and compartment held before is dropped from this manager. With
        /// raiseSelectedEvent false, no envelope mesh is made and no event fires. On failure the
        /// project stays as it was and the service's error text is passed on.
        /// </summary>
        public OperationResult<object> SelectEnvelope(bool raiseSelectedEvent = true)
        {
            OperationResult<Guid> operationResult = rhinoService.SelectEnvelope();

            if (operationResult.Status)
            {
                project = LoadStationRhinoPlugIn.Instance.InitProject();
                project.Envelope = new Envelope(operationResult.Payload);

                if (raiseSelectedEvent)
                {
                    GenerateEnvelopMeshAndRaiseEvent();
                }
                return OperationResult<object>.Success(null);
            }

            return OperationResult<object>.Error(operationResult.ErrorText);
        }

        /// <summary>
        /// The mesh is extracted synchronously on the calling thread. The event is raised even when
        /// extraction gave nothing, so handlers can see an envelope with no geometry set.
        /// </summary>
        public void GenerateEnvelopMeshAndRaiseEvent(bool raiseEvent = true)
        {
            MeshExporter meshExporter = new MeshExporter(this, rhinoService);
            var result = meshExporter.ExtractMesh(project.Envelope);
            // An envelope that gives no brep, such as a mesh, gives no result.
            if (result?.Success == true)
            {
                project.Envelope.SetGeometry(result.Mesh);
            }

            if (raiseEvent)
            {
                RaiseEnvelopeSelected();
            }
        }

        /// <summary>
        /// Copies only the Ship; every other part of newInstance is ignored.
        /// </summary>
        internal void UpdateProject(LoadStationProject newInstance)
        {
            this.project.Ship = newInstance.Ship;
        }

        /// <summary>
        /// Returns null when the pick fails or when no picked id maps to a boundary in the project.
        /// </summary>
        public OpenSurface GetSingleBoundrySelection(GeometryBoundrySide side)
        {
            OperationResult<List<Guid>> operationResult = rhinoService.SelectSingleBoundry(side);

            if (operationResult.Status)
            {
                // Each picked Rhino id is converted to a project id, and ids with no mapping are
                // skipped; the first one that resolves to a boundary wins. Example: if the first
                // of two picked ids has no mapping and the second maps to a deck, the deck is
                // returned.
                var firstResult = operationResult.Payload.Select(p => project.ConvertToId(p)).Where(id => id.HasValue).Select(p => project.FindBoundryById(p.Value)).Where(p => p != null).ToList().FirstOrDefault();
                // Every picked id is selected again in Rhino, including ids that matched nothing
                // in the project.
                rhinoService.SetSelection(operationResult.Payload, true);
                return firstResult;
            }

            return null;
        }

        /// <summary>
        /// Unlike the boundary pick, the raw Rhino id of the first picked object is returned
        /// without looking it up in the project; a failed pick gives null.
        /// </summary>
        public Guid? GetCustomBoundrySelection(bool isClosed)
        {
            OperationResult<List<Guid>> operationResult = rhinoService.SelectCustomObjectForBoundry(isClosed);

            if (operationResult.Status)
            {
                rhinoService.SetSelection(operationResult.Payload, true);
                return operationResult.Payload.FirstOrDefault();
            }

            return null;
        }


        public Compartment GetSingleCompartmentSelection()
        {
            OperationResult<List<Guid>> operationResult = rhinoService.SelectCompartment();

            if (operationResult.Status)
            {
                // Uses the same id-to-project lookup as the boundary pick, but resolves
                // compartments; the first match is returned, or null when none matches.
                var firstResult = operationResult.Payload.Select(p => project.ConvertToId(p)).Where(id => id.HasValue).Select(p => project.FindCompartmentById(p.Value)).Where(p => p != null).ToList().FirstOrDefault();
                rhinoService.SetSelection(operationResult.Payload, true);
                return firstResult;
            }

            return null;
        }

        public BoundingBox GetEnvelopeBoundingBox()
        {
            return rhinoService.GetEnvelopeBoundingBox();
        }

        /// <summary>
        /// Item1 is the maximum X and Item2 the minimum, and the frame-table calls below pass them
        /// in that order. The Y and Z variants follow the same max-then-min order.
        /// </summary>
        public Tuple<double, double> GetEnvelopExtentsX()
        {
            var bb = GetEnvelopeBoundingBox();
            return Tuple.Create(bb.Max.X, bb.Min.X);
        }

        public Tuple<double, double> GetEnvelopExtentsY()
        {
            var bb = GetEnvelopeBoundingBox();
            return Tuple.Create(bb.Max.Y, bb.Min.Y);
        }

        public Tuple<double, double> GetEnvelopExtentsZ()
        {
            var bb = GetEnvelopeBoundingBox();
            return Tuple.Create(bb.Max.Z, bb.Min.Z);
        }


        /// <summary>
        /// The envelope bounding box is fetched again on each call, so frames follow the envelope's
        /// current X range.
        /// </summary>
        public IReadOnlyDictionary<int, double> GetFrames()
        {
            var extent = GetEnvelopExtentsX();
            return project.Ship.FrameTableDefinition.GetFramePositions(extent.Item1, extent.Item2);
        }

        public double? GetFramePosition(int? value)
        {
            var extent = GetEnvelopExtentsX();
            // A null frame number becomes frame 0 through GetValueOrDefault.
            return project.Ship.FrameTableDefinition.GetFramePosition(value.GetValueOrDefault(), extent.Item1, extent.Item2);
        }

        internal int? GetMinFrame()
        {
            var extent = GetEnvelopExtentsX();
            return project.Ship.FrameTableDefinition.GetMinFrame(extent.Item1, extent.Item2);
        }

        internal int? GetMaxFrame()
        {
            var extent = GetEnvelopExtentsX();
            return project.Ship.FrameTableDefinition.GetMaxFrame(extent.Item1, extent.Item2);
        }

        public void RaiseEnvelopeSelected()
        {
            EnvelopeSelected?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Carries the ids that project.InvalidateObjectAndDependents reported as affected.
        /// </summary>
        public event EventHandler<IEnumerable<Guid>> ObjectInvalidated;
        public void RaiseObjectInvalidated(IEnumerable<Guid> ids)
        {
            ObjectInvalidated?.Invoke(this, ids);
        }

        public event EventHandler<RhinoMappedObject> ObjectAdded;
        private void RaiseObjectAdded(RhinoMappedObject newObject)
        {
            ObjectAdded?.Invoke(this, newObject);
        }

        public event EventHandler<RhinoMappedObject> ObjectDeleted;
        private void RaiseObjectDeleted(RhinoMappedObject deletedObject)
        {
            ObjectDeleted?.Invoke(this, deletedObject);
        }

        /// <summary>
        /// The event args wrap only the new object.
        /// </summary>
        public event EventHandler<ObjectReplacedEventArgs> ObjectReplaced;
        private void RaiseObjectReplaced(RhinoMappedObject newObject)
        {
            ObjectReplaced?.Invoke(this, new ObjectReplacedEventArgs(newObject));
        }

        public event EventHandler<RhinoObjectSelectionEventArgs> SelectObjects;
        private void RaiseSelectObjects(RhinoObjectSelectionEventArgs e)
        {
            SelectObjects?.Invoke(this, e);
        }

        public event EventHandler<RhinoDeselectAllObjectsEventArgs> DeselectAllObjects;
        private void RaiseDeselectAllObjects(RhinoDeselectAllObjectsEventArgs e)
        {
            DeselectAllObjects?.Invoke(this, e);
        }


        public OperationResult<List<Guid>> CreateSection(Section section, bool forRegeneration = false)
        {
            // forRegeneration true is used only by Regenerate; callers editing an item leave it
            // false so the item is added or replaced in the project.
            return CreateOrReplace(section, (Section l) => rhinoService.CreateSection(l), forRegeneration);
        }

        public OperationResult<List<Guid>> CreateDeck(Deck deck, bool forRegeneration = false)
        {
            return CreateOrReplace(deck, (Deck l) => rhinoService.CreateDeck(l), forRegeneration);
        }

        public OperationResult<List<Guid>> CreateLongitudinal(Longitudinal longitudinal, bool forRegeneration = false)
        {
            return CreateOrReplace(longitudinal, (Longitudinal l) => rhinoService.CreateLongitudinal(l), forRegeneration);
        }

        public OperationResult<List<Guid>> CreateCompartment(Compartment compartment, bool forRegeneration = false)
        {
            // The ship's categories are passed both to the service's creation call and, for custom
            // objects, to the mapping call inside CreateOrReplace.
            var createResult = CreateOrReplace(compartment, (Compartment l) => rhinoService.CreateCompartment(l, project.Ship.Categories), forRegeneration, project.Ship.Categories);

            if (createResult.Status)
            {
                // The stored mesh belongs to the old solid; dropped so that ExtractMesh meshes the
                // new one.
                compartment.Geometry = null;
                compartment.Positions = null;
                compartment.Indices = null;
                // The token is given only to Task.Run, so it can stop the task only before the
                // task starts; an extraction already running is not interrupted by the five-minute
                // timeout.
                var source = new CancellationTokenSource(TimeSpan.FromMinutes(5));
                // The mesh is extracted on a pool thread, so the call returns before compartment
                // geometry is set, and SetGeometry runs off the caller's thread. When the
                // extraction fails, the compartment has no mesh until one is extracted.
                Task.Run(() =>
                {
                    MeshExporter meshExporter = new MeshExporter(this, rhinoService);
                    var result = meshExporter.ExtractMesh(compartment);
                    if (result.Success)
                    {
                        compartment.SetGeometry(result.Mesh);
                    }
                }, source.Token);
            }

            return createResult;
        }


        /// <summary>
        /// Creates or maps Rhino geometry for an item and records the result in the project. Items
        /// of type RhinoBoundedGeometry with a CustomObjectId are mapped to an existing Rhino
        /// object and creationMethod is not called. On failure the item, the project and the old
        /// Rhino object are left as they were, and the failed result is returned.
        /// </summary>
        private OperationResult<List<Guid>> CreateOrReplace<T>(T item, Func<T, ObjectCreationResult> creationMethod, bool forRegeneration = false, List<Category> categories = null) where T : RhinoMappedObject
        {
            // Computed before creation because SetRhinoId below makes the item mapped in every
            // case. Example: a deck that was never drawn gives false and is added; an edited deck
            // already in Rhino gives true and is replaced.
            bool shouldReplace = !forRegeneration && item.HasRhinoObjectMapped;

            bool isCustomObject = false;
            if (item is RhinoBoundedGeometry geometry)
            {
                isCustomObject = geometry.CustomObjectId.HasValue;
            }

            ObjectCreationResult result;
            if (isCustomObject)
            {
                result = rhinoService.MapCustomObjectToLoadStationEntity(item, categories);
            }
            else
            {
                result = creationMethod(item);
            }

            if (result.Status)
            {
                // The old Rhino object is deleted only after the new one was created, so a failed
                // creation keeps the old geometry.
                if (item.HasRhinoObjectMapped)
                {
                    rhinoService.DeleteObject(item);
                }
                item.SetRhinoId(result.Payload);
                if (!forRegeneration)
                {
                    // Three outcomes: a new item is added and ObjectAdded fires; a mapped item is
                    // replaced in the project and ObjectReplaced fires; a regenerated item only
                    // has its dependents invalidated.
                    if (!shouldReplace)
                    {
                        project.Add(item);
                        RaiseObjectAdded(item);
                    }
                    else
                    {
                        project.Replace(item);
                        // false leaves the replaced item itself valid and marks only the objects
                        // that depend on it.
                        InvalidateObject(item.Id, false);
                        RaiseObjectReplaced(item);
                    }
                } else
                {
                    InvalidateObject(item.Id,false);
                }

            }
            return result;
        }

        /// <summary>
        /// Refuses to rebuild while any dependency is invalid, and returns one message per invalid
        /// dependency together. Example: a section that depends on deck D1, which is invalid, gets
        /// "D1 is invalid. Please regenerate D1 first." and nothing is deleted or rebuilt.
        /// </summary>
        public OperationResult Regenerate(RhinoMappedObject obj)
        {
            var projectAccessor = GetObjectRepo();
            var invalidDependencies = new List<string>();
            foreach (var id in obj.GetDependencyIds())
            {
                var objDependent = projectAccessor.GetObject(id);
                // A dependency id that GetObject cannot find gives null, and it does not count as
                // invalid.
                if (objDependent?.Invalid == true)
                {
                    invalidDependencies.Add($"{objDependent.Title} is invalid. Please regenerate {objDependent.Title} first.");
                }
            }
            if (invalidDependencies.Any())
            {
                return OperationResult.Error(invalidDependencies);
            }
            // The object is deleted before it is rebuilt with forRegeneration true.
            // CreateOrReplace then finds no mapping and does not delete a second time. A failed
            // rebuild is returned, and the object stays invalid.
            rhinoService.DeleteObject(obj);
            OperationResult createResult = OperationResult.Success();
            if (obj is Section section)
            {
                createResult = CreateSection(section, true);
            }
            else if (obj is Deck deck)
            {
                createResult = CreateDeck(deck, true);
            }
            else if (obj is Longitudinal longitudinal)
            {
                createResult = CreateLongitudinal(longitudinal, true);
            }
            else if (obj is Compartment compartment)
            {
                createResult = CreateCompartment(compartment, true);
            }
            if (!createResult.Status)
            {
                return createResult;
            }

            // A hidden object is hidden again in Rhino after the rebuild; the model flag is not
            // changed.
            if (!obj.IsVisible)
                rhinoService.SetVisibility(obj, obj.IsVisible, false);

            // This runs also when the type is not one of the four handled above.
            InvalidateObject(obj.Id, false);
            return OperationResult.Success();
        }

        /// <summary>
        /// With invalidateSourceObject false, only the dependents of the object are marked, not the
        /// object itself.
        /// </summary>
        public void InvalidateObject(Guid id, bool invalidateSourceObject = true)
        {
            var ids = project.InvalidateObjectAndDependents(id, invalidateSourceObject);
            RaiseObjectInvalidated(ids);
        }

        public OperationResult<object> DeleteSection(Section surface)
        {
            return DeleteMappedObject(surface, project.Sections);
        }

        public OperationResult<object> DeleteDeck(Deck surface)
        {
            return DeleteMappedObject(surface, project.Decks);
        }

        public OperationResult<object> DeleteLongitudinal(Longitudinal surface)
        {
            return DeleteMappedObject(surface, project.Longitudinals);
        }

        public OperationResult<object> DeleteCompartment(Compartment compartment)
        {
            return DeleteMappedObject(compartment, project.Compartments);
        }

        /// <summary>
        /// The Rhino object is deleted only when one is mapped. After that the item is removed from
        /// the project and ObjectDeleted fires. Any exception becomes an error result with its
        /// message; if Remove throws, the Rhino object is already gone while the project entry
        /// remains.
        /// </summary>
        public OperationResult<object> DeleteMappedObject<T>(T obj, List<T> collection) where T : RhinoMappedObject
        {
            try
            {
                if (obj.HasRhinoObjectMapped)
                {
                    rhinoService.DeleteObject(obj);
                }
                project.Remove(obj);
                RaiseObjectDeleted(obj);

            }
            catch (Exception ex)
            {
                return OperationResult<object>.Error(ex.Message);
            }

            return OperationResult<object>.Success(null);
        }

        /// <summary>
        /// Forwards the service's event args unchanged to subscribers of DeselectAllObjects.
        /// </summary>
        private void RhinoService_DeselectAllObjects(object sender, RhinoDeselectAllObjectsEventArgs e)
        {
            RaiseDeselectAllObjects(e);
        }

        /// <summary>
        /// Forwards the service's selection args unchanged to subscribers of SelectObjects.
        /// </summary>
        private void RhinoService_SelectObjects(object sender, RhinoObjectSelectionEventArgs e)
        {
            RaiseSelectObjects(e);
        }

        public void TestConduit()
        {
            rhinoService.TestConduit();
        }

        /// <summary>
        /// Applies two hard-coded contours, at positions 4 and 2, to the first section in the
        /// project; with no sections, null is passed to ApplyOffsetPoints.
        /// </summary>
        public void TestOffsetterForSection()
        {
            var section = project.Sections.FirstOrDefault();
            var test = new BoundryOffsetHelper(rhinoService);
            var offsetPoints = new List<Contour>();

            offsetPoints.Add(new Contour()
            {
                Position = 4,
                Offset = 0,
                Details = new List<OffsetPoint>() {
                    new OffsetPoint() { Position = 0, Offset = 0},
                    new OffsetPoint() { Position = 5, Offset = 0},
                    new OffsetPoint() { Position = 6, Offset = 2},
                }
            });

            offsetPoints.Add(new Contour()
            {
                Position = 2,
                Offset = 0,
                Details = new List<OffsetPoint>() {
                    new OffsetPoint() { Position = 0, Offset = 0},
                    new OffsetPoint() { Position = 2, Offset = 2},
                    new OffsetPoint() { Position = 5, Offset = 0},
                    new OffsetPoint() { Position = 6, Offset = 2},
                    new OffsetPoint() { Position = 9, Offset = 5},
                }
            });

            test.ApplyOffsetPoints(section, offsetPoints);
        }

        /// <summary>
        /// Returns the project instance itself, so a repo held by a caller keeps pointing at that
        /// project after SetProject or SelectEnvelope swaps the field.
        /// </summary>
        internal IObjectRepo GetObjectRepo()
        {
            return project;
        }

        /// <summary>
        /// Same pattern as the section test, with contours at positions 100 and 110, applied to the
        /// first longitudinal.
        /// </summary>
        public void TestOffsetterForLongitdinal()
        {
            var longitudinal = project.Longitudinals.FirstOrDefault();
            var test = new BoundryOffsetHelper(rhinoService);
            var offsetPoints = new List<Contour>();

            offsetPoints.Add(new Contour()
            {
                Position = 100,
                Offset = 0,
                Details = new List<OffsetPoint>() {
                    new OffsetPoint() { Position = 0, Offset = 0},
                }
            });

            offsetPoints.Add(new Contour()
            {
                Position = 110,
                Offset = 0,
                Details = new List<OffsetPoint>() {
                    new OffsetPoint() { Position = 0, Offset = 4},
                    new OffsetPoint() { Position = 2, Offset = 4},
                    new OffsetPoint() { Position = 5, Offset = 3},
                    new OffsetPoint() { Position = 6, Offset = 0},
                    new OffsetPoint() { Position = 9, Offset = 0},
                }
            });

            test.ApplyOffsetPoints(longitudinal, offsetPoints);
        }

        /// <summary>
        /// Same pattern applied to the first deck, using single-point contours at 100 and 110, the
        /// second with an offset of 2.
        /// </summary>
        public void TestOffsetterForDeck()
        {
            var deck = project.Decks.FirstOrDefault();
            var test = new BoundryOffsetHelper(rhinoService);
            var offsetPoints = new List<Contour>();

            offsetPoints.Add(new Contour()
            {
                Position = 100,
                Offset = 0,
                Details = new List<OffsetPoint>() {
                    new OffsetPoint() { Position = 0, Offset = 0},
                }
            });

            offsetPoints.Add(new Contour()
            {
                Position = 110,
                Offset = 2,
                Details = new List<OffsetPoint>() {
                    new OffsetPoint() { Position = 0, Offset = 0},
                }
            });

            test.ApplyOffsetPoints(deck, offsetPoints);
        }

        public void TestSplit()
        {
        }
        /// <summary>
        /// Samples the corrugator at i = 0, 15, …, 270, which gives 19 calls, and writes each
        /// vector after a "_point" line; the text is built in memory only.
        /// </summary>
        internal void TestCorrugateVectorMethod()
        {
            var corrugator = new Corrugator(this, project);
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < 280; i += 15)
            {
                var point = corrugator.GetVector(1.0, i);
                sb.AppendLine("_point");
                sb.AppendLine(point.ToString());
            }

            sb.ToString();
        }
        public void TestMeshExtraction3()
        {
        }

        /// <summary>
        /// Compares volumes below a series of draughts on a simplified envelope mesh. The
        /// triangulator activator is a static setting, so later triangulations in MgLoadCore use
        /// the same triangulator.
        /// </summary>
        public void TestMeshExtraction2()
        {
            // Sets the MgLoadCore triangulator used from here on.
            MgLoadCore.Triangulator.Activator = () => new MgLoadCore.MgTriangulatorBeta4();
            var env = rhinoService.GetObject(project.Envelope.RhinoIds.FirstOrDefault());
            var envelopeBrep = env.AsBrep(false);
            List<VolumeComparison> result = new List<VolumeComparison>();

            int meshSize = 2;
            // Draughts start at meshSize and step by it while below the top of the envelope.
            // Example: a top Z of 9 gives draughts 2, 4, 6 and 8.
            double maxDraft = envelopeBrep.GetBoundingBox(true).Max.Z;
            List<double> draftsForFullRes = new List<double>();

            for (double current = meshSize; current < maxDraft; current += meshSize)
            {
                draftsForFullRes.Add(current);
            }

            foreach (var draft in draftsForFullRes)
            {
                // Every draught gets the same original volume of 5, so the positive check always
                // passes.
                var volume = 5;
                if (volume > 0)
                {
                    VolumeComparison volumeComparison = new VolumeComparison(draft, volume, 0);
                    result.Add(volumeComparison);

                }
            }

            var meshes = Mesh.CreateFromBrep(env.AsBrep(false), new MeshingParameters(0)
            {
                SimplePlanes = true,
                ClosedObjectPostProcess = true,
                JaggedSeams = true
            });
            Mesh cp = new Mesh();
            foreach (var m in meshes)
            {
                cp.Append(m);
            }

            cp.Faces.ConvertQuadsToTriangles();
            var optimal = CreateOptimalMesh(env.AsBrep(false));
            optimal.Faces.ConvertQuadsToTriangles();
            var geom = Map(optimal);
            // The ratio is 75000 divided by the face count. Example: 150,000 faces give 0.5, and
            // 50,000 faces give 1.5.
            var geosimple = MeshSimplifier.Reduce(geom, 75000.0f / optimal.Faces.Count); ;

            foreach (var compareVolume in result)
            {
                // Keeps the part of the reduced mesh below a horizontal cut at each draught, with
                // the normal pointing down, and records its volume as the reduced volume.
                var optimizedGeom = MeshHelper.GetSubMeshNoAABB(geosimple, new Point3D(0, 0, compareVolume.Draught), new MgLoadCore.Geometry.Vector3D(0, 0, -1), MgLoadCore.TriangulationPlane.XY);
                compareVolume.ReducedVolume = optimizedGeom.Volume.GetValueOrDefault();
            }

            // Only the simplified mesh is added to the document, mapped back to a Rhino mesh.
            rhinoService.AddObject(Map(geosimple), false);
        }

        /// <summary>
        /// Meshes the brep with settings that are fixed here, joins all pieces into one mesh, and
        /// reduces the result only when it exceeds 75,000 faces.
        /// </summary>
        public Mesh CreateOptimalMesh(Brep brep)
        {
            MeshingParameters parameters = MeshingParameters.Default;


            // Adjust the settings to control mesh density
            parameters.MaximumEdgeLength = 1.0; // The maximum length of any edge in the mesh
            parameters.MinimumEdgeLength = 0.1; // The minimum length of any edge in the mesh
            parameters.GridAspectRatio = 1.0; // The aspect ratio of the mesh grid
            parameters.Tolerance = 0.01; // The maximum distance between the mesh and the input geometry
            parameters.JaggedSeams = false; // Whether to allow jagged seams in the mesh
            parameters.RefineGrid = true; // Whether to refine the mesh
            parameters.SimplePlanes = true; // Whether to use a simplified mesh algorithm for planar surfaces


            Mesh[] meshes = Mesh.CreateFromBrep(brep, parameters);
            Mesh cp = new Mesh();

            foreach (var mesh in meshes)
            {
                cp.Append(mesh);
            }

            // Example: 120,000 faces are reduced toward 75,000, while 60,000 faces are left as
            // they are.
            if (cp.Faces.Count > 75000)
            {
                int faceCount = 75000;
                bool allowDistortion = false;
                int accuracy = 10;
                bool normalizeSize = true;

                cp.Reduce(faceCount, allowDistortion, accuracy, normalizeSize);
            }

            return cp;
        }

        /// <summary>
        /// Measures the volume below draught 3.25 on a finely meshed envelope, then reduces the
        /// mesh and measures again at the same draught. Only draughts with a positive volume are
        /// kept, so a split that returns -1 drops out.
        /// </summary>
        public void TestMeshExtraction()
        {
            var envelopeBrep = rhinoService.GetObject(project.Envelope.RhinoIds.FirstOrDefault()).AsBrep(false);
            Mesh[] respMesh = Mesh.CreateFromBrep(envelopeBrep, new MeshingParameters(0) { JaggedSeams = false, MinimumEdgeLength = 0.00001 });
            var optimal = new Mesh();
            foreach (var mesh in respMesh)
            {
                optimal.Append(mesh);
            }

            optimal.Faces.ConvertQuadsToTriangles();

            List<VolumeComparison> comparison = new List<VolumeComparison>();
            List<double> draftsForFullRes = new List<double>();

            draftsForFullRes.Add(3.25);

            foreach (var draft in draftsForFullRes)
            {
                var volume = SplitAndCalculateVolume(optimal, draft);
                if (volume > 0)
                {
                    VolumeComparison volumeComparison = new VolumeComparison(draft, volume, 0);
                    comparison.Add(volumeComparison);

                }
            }

            // Reduce changes optimal in place, so the second loop measures the reduced mesh
            // against the original volumes recorded above.
            optimal.Reduce(100000, false, 10, false, true);

            foreach (var compareVolume in comparison)
            {
                var volume = SplitAndCalculateVolume(optimal, compareVolume.Draught);
                compareVolume.ReducedVolume = volume;

            }

        }


        /// <summary>
        /// One row of a volume comparison: a draught with the volume before and after mesh
        /// reduction.
        /// </summary>
        public class VolumeComparison
        {

            public VolumeComparison(double draught, double originalVolume, double reducedVolume)
            {
                Draught = draught;
                OriginalVolume = originalVolume;
                ReducedVolume = reducedVolume;
            }

            public double Draught { get; set; }
            public double OriginalVolume { get; set; }
            public double ReducedVolume { get; set; }



            /// <summary>
            /// Uses three decimals and tabs. Example: a draught of 3.25 prints as "Draught: 3.250"
            /// followed by both volumes labelled m3.
            /// </summary>
            public override string ToString()
            {
                return $"Draught: {Draught:N3}\tOrgVol: {OriginalVolume:N3} m3\tReducedVol: {ReducedVolume:N3} m3";
            }


        }

        /// <summary>
        /// Returns -1 when the split gives no pieces or any cap outline cannot be meshed. Otherwise
        /// it caps every piece lying below the draught, sums their volumes, and adds each capped
        /// piece to the Rhino document.
        /// </summary>
        private double SplitAndCalculateVolume(Mesh brep_mesh, double draught)
        {
            // The plane sits at the draught with its normal pointing down, so the split separates the
            // hull below the draught from the part above it.
            var plane = new Plane(new Point3d(0, 0, draught), new Vector3d(0, 0, -1));

            Mesh[] split = brep_mesh.Split(plane);

            if (split.Length == 0)
            {
                return -1;
            }
            // The outlines where the mesh crosses the plane become flat cap meshes; the flip makes
            // the first normal point up, which is outward for a piece below the cut.
            var capOutlines = Intersection.MeshPlane(brep_mesh, plane);
            var capMeshes = capOutlines.Select(p =>
            {
                var newMesh = Mesh.CreateFromClosedPolyline(p);
                if (newMesh != null && newMesh.Normals.FirstOrDefault().Z < 0)
                {
                    newMesh.Flip(true, true, false);
                }
                return newMesh;
            }).ToList();

            // A null cap means an outline could not be turned into a mesh; -1 lets the callers
            // skip this draught through their volume > 0 check.
            if (capMeshes.Any(h => h == null))
                return -1;

            double volume = 0;
            foreach (var s in split)
            {
                // Pieces are sorted by bounding-box centre. Example: at draught 3.25, a piece from
                // 0 to 3.25 has centre 1.625 and is kept, while one from 3.25 to 9 has centre
                // 6.125 and is skipped. All caps are appended to each kept piece, and this changes
                // the piece in place.
                if (s.GetBoundingBox(true).Center.Z < draught)
                {
                    foreach (var capp in capMeshes)
                    {
                        s.Append(capp);
                    }
                    volume += s.Volume();
                    rhinoService.AddObject(s, false);
                }
            }

            return volume;
        }

        private double SplitAndCalculateVolume(Brep brep_mesh, double draught)
        {
            var plane = new Plane(new Point3d(0, 0, draught), new Vector3d(0, 0, -1));
            // The cutting surface spans only −1000 to 1000 around the plane origin in each
            // direction, so geometry beyond that range is not cut.
            PlaneSurface surface = new PlaneSurface(plane, new Interval(-1000, 1000), new Interval(-1000, 1000));
            // The split uses the model's absolute tolerance; no pieces gives -1, as in the mesh
            // overload.
            var split = brep_mesh.Split(surface.ToBrep(), rhinoService.ModelAbsoluteTolerance);

            if (split.Length == 0)
            {
                return -1;
            }

            double volume = 0;
            foreach (var s in split)
            {
                if (s.GetBoundingBox(true).Center.Z < draught)
                {
                    // Capping closes the cut face so GetVolume can work on a closed solid; capping
                    // returns a new brep, or null when it fails.
                    volume += (s.CapPlanarHoles(0.00001) ?? s).GetVolume();
                }
            }

            return volume;
        }

        /// <summary>
        /// Vertices are copied in order so face indices stay valid. Only corners A, B and C of each
        /// face are read, so a quad would lose its fourth corner; the callers convert quads to
        /// triangles first.
        /// </summary>
        private MgLoadCore.Geometry.Geometry3D Map(Mesh mesh)
        {
            var res = new MgLoadCore.Geometry.Geometry3D();
            foreach (var vert in mesh.Vertices)
            {
                res.Positions.Add(new Point3D(vert.X, vert.Y, vert.Z));
            }

            foreach (var tri in mesh.Faces)
            {
                var p1 = res.Positions[tri.A];
                var p2 = res.Positions[tri.B];
                var p3 = res.Positions[tri.C];
                res.TriangleIndices.Add(tri.A);
                res.TriangleIndices.Add(tri.B);
                res.TriangleIndices.Add(tri.C);

                res.Triangles.Add(new MgLoadCore.MeshOp.TriangleClass(p1, p2, p3));
            }

            return res;
        }

        /// <summary>
        /// TriangleIndices is read in groups of three, so its count must be a multiple of three.
        /// The Triangles list is not used, and normals are rebuilt from the new faces.
        /// </summary>
        private Mesh Map(MgLoadCore.Geometry.Geometry3D mesh)
        {
            var res = new Mesh();
            foreach (var vert in mesh.Positions)
            {
                res.Vertices.Add(vert.X, vert.Y, vert.Z);
            }

            for (int i = 0; i < mesh.TriangleIndices.Count; i += 3)
            {
                res.Faces.AddFace(new MeshFace(mesh.TriangleIndices[i], mesh.TriangleIndices[i + 1], mesh.TriangleIndices[i + 2]));
            }

            res.RebuildNormals();
            return res;
        }

        /// <summary>
        /// Read from the current project at each call, like the envelope and ship getters below.
        /// </summary>
        internal List<Category> GetCategories()
        {
            return project.Ship.Categories;
        }

        internal Envelope GetEnvelope()
        {
            return project.Envelope;
        }

        internal Ship GetShip()
        {
            return project.Ship;
        }
    }
}
