/*
 * Bridges the plug-in's project model and the active Rhino document. It lets the user pick the
 * envelope, boundaries and custom objects, adds generated geometry with colours and display-mode
 * overrides, and hides, selects, highlights and deletes mapped objects. It also sums solid volumes
 * and re-raises Rhino's static delete and selection events as its own events. The document, the
 * object repository and the plug-in are shared by every method. The constructor subscribes the
 * event handlers, and methods that change selection or delete objects detach those handlers first
 * and reattach them in a finally block, so their own changes are not reported back as user
 * actions. The creation path runs from a creator that builds Breps from the repository, through
 * AddObjects, to colouring, a display-mode override and one redraw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Render.ChangeQueue;
using Rhino.UI;
using Rhino.UI.Gumball;
using GarroVan.Core.Data;
using GarroVan.Core.Data.Base;
using GarroVan.Core.Data.Surfaces;
using GarroVan.PlugIn.DisplayConduits;
using GarroVan.PlugIn.RhinoHelpers;

namespace GarroVan.PlugIn
{
    /// <summary>
    /// Implements the envelope bounding-box provider through GetEnvelopeBoundingBox. The document
    /// it works on can be swapped with SetActiveDoc, and the repository the creators read can be
    /// replaced with SetProject.
    /// </summary>
    public class RhinoService : IEnvelopBoundingBoxProvider
    {

        /// <summary>
        /// Every document call goes through this reference; SetActiveDoc replaces it without
        /// touching the static event subscriptions.
        /// </summary>
        RhinoDoc doc;
        /// <summary>
        /// Handed to BoundryCreator and CompartmentCreator; SetProject replaces it with the loaded
        /// project.
        /// </summary>
        IObjectRepo objectRepo;
        LoadStationRhinoPlugIn plugIn;
        /// <summary>
        /// Created on first use by TestConduit and then reused.
        /// </summary>
        SectionNamesConduit sectionNamesConduit;

        /// <summary>
        /// Answers null when the document holds no object with that id, which callers such as
        /// Envelope pass straight on.
        /// </summary>
        public RhinoObject GetObject(Guid guid)
        {
            return doc.Objects.FindId(guid);
        }
        /// <summary>
        /// Accurate mode gives the tight box rather than a quick estimate; it relies on Envelope
        /// resolving to an object.
        /// </summary>
        public BoundingBox GetEnvelopeBoundingBox()
        {
            return Envelope.Geometry.GetBoundingBox(accurate: true);
        }

        /// <summary>
        /// Comes from the plug-in's unit helper rather than from the document's own absolute
        /// tolerance.
        /// </summary>
        public double ModelAbsoluteTolerance => GarroVan.LoadStationRhinoPlugIn.GetToleranceForUnit();
        public double ModelAngleToleranceRadians => doc.ModelAngleToleranceRadians;

        /// <summary>
        /// Subscribes to RhinoDoc's static events once per instance, so events from any open
        /// document reach this service.
        /// </summary>
        public RhinoService(RhinoDoc doc, LoadStationRhinoPlugIn plugIn, IObjectRepo objectRepo)
        {
            this.doc = doc;
            this.objectRepo = objectRepo;
            this.plugIn = plugIn;
            RegisterDeleteHandler();
            RegisterSelectHandlers();
        }


        /// <summary>
        /// Uses only the first id mapped to the project envelope; with no ids FirstOrDefault yields
        /// a default Guid, the lookup finds nothing and this returns null.
        /// </summary>
        public RhinoObject Envelope => GetObject(plugIn.Project.Envelope.RhinoIds.FirstOrDefault());

        /// <summary>
        /// Prompts for a surface, mesh or polysurface, locks the chosen object, gives it the
        /// envelope display mode and returns its id. Cancelling yields an error result.
        /// </summary>
        public OperationResult<Guid> SelectEnvelope()
        {
            var defaultWidth = 300;
            var defaultLength = 300;
            var optWidth = new OptionInteger(defaultWidth, 200, 900);
            var optLength = new OptionInteger(defaultLength, 200, 900);
            var go = new GetObject();
            // Objects already selected before the command can be used; preselected objects that
            // fail the filter are ignored rather than ending the pick.
            go.EnablePreSelect(true, true);
            go.SetCommandPrompt("Select envelop");
            go.GeometryFilter = ObjectType.Surface | ObjectType.Mesh | ObjectType.PolysrfFilter;
            go.GroupSelect = false;
            go.SubObjectSelect = false;
            // These three settings keep the existing selection intact on entry, on exit and before
            // post-picking.
            go.EnableClearObjectsOnEntry(false);
            go.EnableUnselectObjectsOnExit(false);
            go.DeselectAllBeforePostSelect = false;
            bool bHavePreselectedObjects = false;

            GetResult res;
            while (true)
            {
                // At least one object and no upper limit, since a maximum of 0 means unlimited.
                // Choosing an option repeats the pick with preselection turned off, so the next
                // round waits for a fresh pick.
                res = go.GetMultiple(1, 0);
                if (res != GetResult.Option) { break; }
                go.EnablePreSelect(false, true);
                continue;
            }

            // Any result other than a picked object, such as a cancel, ends here.
            if (res != GetResult.Object)
            {
                return OperationResult<Guid>.Error("No object selected");
            }

            if (bHavePreselectedObjects)
            {
                for (int i = 0; i < go.ObjectCount; i++)
                {
                    var rhObject = go.Object(i).Object();
                    rhObject?.Select(false);
                }

                doc.Views.Redraw();
            }

            // Only the first picked object becomes the envelope; any further picks are ignored.
            if (go.ObjectCount > 0)
            {
                RhinoApp.WriteLine(string.Format("Envelop selected."));
                var selectedRhObjectId = go.Object(0).ObjectId;
                // Locking keeps the envelope from being picked or moved by later commands;
                // UnlockEnvelop releases it.
                doc.Objects.Lock(selectedRhObjectId, true);
                SetEnvelopDisplayMode(selectedRhObjectId);
                return OperationResult<Guid>.Success(selectedRhObjectId);
            }
            else
            {
                return OperationResult<Guid>.Error("No object selected");
            }
        }



        #region Visibility

        /// <summary>
        /// Shows or hides every Rhino object mapped to the data and then redraws. With unlockFirst
        /// the objects are unlocked before the change and locked again after it, so they end up
        /// locked whatever their lock state was before.
        /// </summary>
        internal void SetVisibility(RhinoMappedObject data, bool isVisible, bool unlockFirst)
        {
            if (unlockFirst)
            {
                data.RhinoIds.ForEach(id => doc.Objects.Unlock(id, true));
            }
            if (isVisible)
            {
                data.RhinoIds.ForEach(id => doc.Objects.Show(id, true));
            }
            else
            {
                data.RhinoIds.ForEach(id => doc.Objects.Hide(id, true));
            }
            if (unlockFirst)
            {
                data.RhinoIds.ForEach(id => doc.Objects.Lock(id, true));
            }
            Redraw();
        }

        public void Redraw()
        {
            doc.Views.Redraw();
        }
        /// <summary>
        /// Selects or deselects the given ids with the select handlers detached, so these changes
        /// raise none of the service's selection events; the finally block reattaches them even
        /// when an exception occurs. Selecting with a tag adds a text dot at the object's
        /// bounding-box centre, and deselecting removes the dot that matches the id.
        /// </summary>
        public void SetSelection(List<Guid> rhinoIds, bool select, string tag = null)
        {
            try
            {
                UnRegisterSelectHandlers();
                foreach (var id in rhinoIds)
                {
                    var r = doc.Objects.FindId(id);
                    if (r != null)
                    {
                        r.Select(select);

                        if (select && !string.IsNullOrEmpty(tag))
                        {
                            var selectedRObject = doc.Objects.Find(id);
                            var bbox = selectedRObject.Geometry.GetBoundingBox(true);
                            var tDot = new TextDot(tag, bbox.Center);
                            // The id stored under the "tag" user string is what the deselect
                            // branch and its lookup match on to find this dot again.
                            tDot.SetUserString("tag", id.ToString());
                            doc.Objects.Add(tDot);
                            // Ids with no document object are skipped silently. Exceptions are
                            // swallowed, so a failure part way leaves the earlier ids changed.
                            continue;
                        }
                        else
                        {
                            //Remove associated Text Dot if any
                            var tDot = doc.Objects.FirstOrDefault(o => o.Geometry.ObjectType == ObjectType.TextDot && o.Geometry.GetUserString("tag") == id.ToString());
                            if (tDot != null)
                            {
                                doc.Objects.Delete(tDot);
                            }
                        }
                    }
                }
                doc.Views.Redraw();
            }
            catch (Exception e)
            {

            }
            finally
            {
                RegisterSelectHandlers();
            }

        }

        /// <summary>
        /// Recolours one object and commits the change quietly; an unknown id does nothing.
        /// </summary>
        public void HighlightObject(Guid rhinoId, bool highlight)
        {
            var rhObject = doc.Objects.FindId(rhinoId);

            if (rhObject != null)
            {
                var objAttributes = rhObject.Attributes;
                // A highlighted object is yellow and any other blue, whatever colour it had.
                if (!highlight)
                { objAttributes.ObjectColor = Color.Blue; }
                else
                { objAttributes.ObjectColor = Color.Yellow; }

                // With a layer or parent colour source the new object colour would not show, so
                // the source is forced to the object.
                if (objAttributes.ColorSource != ObjectColorSource.ColorFromObject)
                { objAttributes.ColorSource = ObjectColorSource.ColorFromObject; }

                // Commits the edited attribute copy to the document; the final true keeps the
                // change quiet.
                doc.Objects.ModifyAttributes(rhObject, rhObject.Attributes, true);
                doc.Views.Redraw();
            }
        }

        #endregion

        #region private

        /// <summary>
        /// Applies the envelope display-mode override to one object and commits it. The id must
        /// resolve to an object.
        /// </summary>
        private void SetEnvelopDisplayMode(Guid envelopGuid)
        {
            var rObject = doc.Objects.FindId(envelopGuid);
            // If the named display mode is not registered, it is imported from the ini file under
            // Resources, in the folder the plug-in's assemblies are loaded from.
            var displayMode = DisplayModeDescription.FindByName("LS_Envelope");
            if (displayMode == null)
            {
                displayMode = DisplayModeDescription.GetDisplayMode(DisplayModeDescription.ImportFromFile(Path.Combine(Path.GetDirectoryName(typeof(RhinoService).Assembly.Location), "Resources", "LS_DisplayMode.ini")));
            }
            // Setting the override only changes the attribute copy; ModifyAttributes writes it
            // back to the document.
            rObject.Attributes.SetDisplayModeOverride(displayMode);
            doc.Objects.ModifyAttributes(rObject, rObject.Attributes, true);
        }

        /// <summary>
        /// Same lookup-or-import steps as the envelope mode, with the object mode name and its own
        /// ini file; boundaries, compartments and decks all get this mode.
        /// </summary>
        private void SetObjectDisplayMode(Guid objectGuid)
        {
            var rObject = doc.Objects.FindId(objectGuid);
            var displayMode = DisplayModeDescription.FindByName("LS_Object");
            if (displayMode == null)
            {
                displayMode = DisplayModeDescription.GetDisplayMode(DisplayModeDescription.ImportFromFile(Path.Combine(Path.GetDirectoryName(typeof(RhinoService).Assembly.Location), "Resources", "LS_Compartment_DisplayMode.ini")));
            }
            rObject.Attributes.SetDisplayModeOverride(displayMode);
            doc.Objects.ModifyAttributes(rObject, rObject.Attributes, true);
        }
        #endregion

        #region AddObjects
        /// <summary>
        /// Adds each Brep in the result payload and returns the ids the document accepted. An Add
        /// that throws or answers an empty id is skipped. A group is made only when more than one
        /// object was added: three Breps with one rejected give two ids in one group, while a
        /// single accepted Brep gives one id and no group.
        /// </summary>
        private List<Guid> AddObjects(OperationResult<List<Brep>> result, string groupName = null)
        {
            var objectRGuids = new List<Guid>();
            foreach (var item in result.Payload)
            {
                try
                {
                    Guid objectRGuid = doc.Objects.Add(item);
                    // The document answers an empty id for an object it rejects.
                    if (objectRGuid != Guid.Empty)
                        objectRGuids.Add(objectRGuid);
                }
                catch (Exception)
                { }
            }
            if ((objectRGuids.Count) > 1)
            {
                doc.Groups.Add(groupName, objectRGuids);
            }
            return objectRGuids;

        }

        /// <summary>
        /// The GeometryBase, Brep and Mesh overloads all return the document id from Add. The
        /// redraw flag is off by default so batch callers can redraw once at the end.
        /// </summary>
        public Guid AddObject(GeometryBase item, bool redraw = false)
        {
            var rid = doc.Objects.Add(item);
            if (redraw)
            {
                Redraw();
            }
            return rid;
        }

        public Guid AddObject(Brep item, bool redraw = false)
        {
            var rid = doc.Objects.Add(item);
            if (redraw)
            {
                Redraw();
            }
            return rid;

        }
        public Guid AddObject(Mesh item, bool redraw = false)
        {
            var rid = doc.Objects.Add(item);
            if (redraw)
            {
                Redraw();
            }
            return rid;
        }

        /// <summary>
        /// The polyline is built from the points in order; the returned id is that of the single
        /// curve object.
        /// </summary>
        public Guid AddPolyline(IEnumerable<Point3d> points, bool redraw = false)
        {
            var rid = doc.Objects.AddPolyline(points);
            if (redraw)
            {
                Redraw();
            }
            return rid;
        }

        /// <summary>
        /// Same pattern for a single point object.
        /// </summary>
        public Guid AddPoint(Point3d point, bool redraw = false)
        {
            var rid = doc.Objects.AddPoint(point);
            if (redraw)
            {
                Redraw();
            }
            return rid;
        }
        #endregion

        /// <summary>
        /// Deletes every Rhino object mapped to the entity and its group, then clears the id list
        /// so the entity no longer points at deleted objects. The delete handler is detached first
        /// so these deletions raise no ObjectDeleted event, and it is reattached in finally. Each
        /// id is deleted without a redraw and one redraw follows. A false result for one id does
        /// not stop the loop or change the returned result; only an exception gives the error.
        /// </summary>
        public OperationResult<object> DeleteObject(RhinoMappedObject rhinoMappedObject)
        {
            try
            {
                UnRegisterDeleteHandler();
                foreach(var id in rhinoMappedObject.RhinoIds)
                {
                    DeleteObject(id, false);
                }
                if (rhinoMappedObject.GroupIndex != null)
                {
                    doc.Groups.Delete(rhinoMappedObject.GroupIndex.Value);
                }
                doc.Views.Redraw();
                rhinoMappedObject.RhinoIds.Clear();
                return OperationResult<object>.Success(null);
            }
            catch (Exception)
            {
                return OperationResult<object>.Error("Couldn't delete object(s)");
            }
            finally
            {
                RegisterDeleteHandler();
            }
        }

        /// <summary>
        /// Quiet delete of one id; the result reports whether the document removed it.
        /// </summary>
        private OperationResult<object> DeleteObject(Guid rhinoId, bool redraw = true)
        {
            var result = doc.Objects.Delete(rhinoId, true);
            if (result)
            {
                if (redraw)
                {
                    doc.Views.Redraw();
                }
                return OperationResult<object>.Success(null);
            }
            else
            {
                return OperationResult<object>.Error("Couldn't delete object");
            }
        }

        /// <summary>
        /// Forces the colour source to the object so the given colour is shown instead of the layer
        /// colour. An unknown id is ignored.
        /// </summary>
        private void SetObjectColor(Guid rhinoId, System.Drawing.Color color)
        {
            var rObject = doc.Objects.FindId(rhinoId);
            if (rObject != null)
            {
                rObject.Attributes.ColorSource = ObjectColorSource.ColorFromObject;
                rObject.Attributes.ObjectColor = color;
                doc.Objects.ModifyAttributes(rObject, rObject.Attributes, true);
            }

        }

        /// <summary>
        /// Creators made after this call read the project; the document reference is not changed.
        /// </summary>
        public void SetProject(LoadStationProject project)
        {
            objectRepo = project;
        }
        #region Handlers

        /// <summary>
        /// Forwards any deletion in any document, including objects the project does not track.
        /// </summary>
        private void RhinoDoc_DeleteRhinoObject(object sender, RhinoObjectEventArgs e)
        {
            OnObjectDeleted(e.ObjectId);
        }
        private void RhinoDoc_SelectObjects(object sender, RhinoObjectSelectionEventArgs e)
        {
            OnObjectsSelected(e.RhinoObjects.Select(r => r.Id));
        }
        /// <summary>
        /// Clears every text dot in the document, not only those added by SetSelection, before
        /// reporting the deselect-all.
        /// </summary>
        private void RhinoDoc_DeselectAllObjects(object sender, RhinoDeselectAllObjectsEventArgs e)
        {
            ClearTextDots();
            OnAllObjectsDeselected();
        }

        /// <summary>
        /// Collects the dots into a list before deleting them, so the object table is not changed
        /// while it is being enumerated. All dots go in one quiet call.
        /// </summary>
        private void ClearTextDots()
        {
            var tDots = doc.Objects
                .Where(obj => obj.Geometry.ObjectType == ObjectType.TextDot)
                .ToList();
            if (tDots.Any())
            {
                doc.Objects.Delete(tDots.Select(obj => obj.Id), true);
            }
        }

        /// <summary>
        /// Also removes every text dot before passing on the deselected ids.
        /// </summary>
        private void RhinoDoc_DeselectObjects(object sender, RhinoObjectSelectionEventArgs e)
        {
            ClearTextDots();
            OnObjectsDeselected(e.RhinoObjects.Select(r => r.Id));
        }
        /// <summary>
        /// The handler is a method group on a static event, so removing it in
        /// UnRegisterDeleteHandler detaches this exact subscription.
        /// </summary>
        private void RegisterDeleteHandler()
        {
            RhinoDoc.DeleteRhinoObject += RhinoDoc_DeleteRhinoObject;
        }
        private void UnRegisterDeleteHandler()
        {
            RhinoDoc.DeleteRhinoObject -= RhinoDoc_DeleteRhinoObject;
        }

        /// <summary>
        /// Paired with UnRegisterSelectHandlers, which SetSelection calls around its own selection
        /// changes.
        /// </summary>
        private void RegisterSelectHandlers()
        {
            RhinoDoc.SelectObjects += RhinoDoc_SelectObjects;
            RhinoDoc.DeselectObjects += RhinoDoc_DeselectObjects;
            RhinoDoc.DeselectAllObjects += RhinoDoc_DeselectAllObjects;
        }

        /// <summary>
        /// Sums the volumes of the given objects. Extrusions are turned into Breps through their
        /// surface and the rest through AsBrep, then each volume is computed with moments turned
        /// off and added to the first object's properties. For example, two boxes of 8 and 27 cubic
        /// units give 35. An empty list leaves the aggregate null, so reading Volume throws and 0
        /// is returned. A missing object or a failed sum also ends in the catch and returns 0.
        /// </summary>
        internal double CalculateVolume(List<Guid> rhinoIds)
        {
            try
            {
                VolumeMassProperties aggregateVmp = null;
                foreach (var guid in rhinoIds)
                {
                    var rObject = GetObject(guid);
                    Brep brep = rObject.Geometry.ObjectType == ObjectType.Extrusion ? (rObject.Geometry as Surface).ToBrep() : rObject.AsBrep();
                    // Only the volume flag is set; first, second and product moments are skipped
                    // because just Volume is read.
                    VolumeMassProperties vmp = VolumeMassProperties.Compute(brep, true, false, false, false);

                    if (aggregateVmp == null)
                    {
                        aggregateVmp = vmp;
                    }
                    else
                    {
                        // Sum returns false on failure, which is turned into an exception so the
                        // whole calculation falls through to the catch.
                        var isError = !aggregateVmp.Sum(vmp);
                        if (isError)
                        {
                            throw new Exception("Failed to calculate aggregated VolumeMassProperties");
                        }
                    }
                }
                return aggregateVmp.Volume;
            }
            catch (Exception)
            {
                return 0;
            }
        }
        private void UnRegisterSelectHandlers()
        {
            RhinoDoc.SelectObjects -= RhinoDoc_SelectObjects;
            RhinoDoc.DeselectObjects -= RhinoDoc_DeselectObjects;
            RhinoDoc.DeselectAllObjects -= RhinoDoc_DeselectAllObjects;
        }

        #endregion

        #region Events
        /// <summary>
        /// Raised for every document deletion except those made through DeleteObject.
        /// </summary>
        public event EventHandler<Guid> ObjectDeleted;
        private void OnObjectDeleted(Guid rhinoId)
        {
            ObjectDeleted?.Invoke(this, rhinoId);
        }

        /// <summary>
        /// Carries the ids Rhino reports as newly selected; SetSelection's own changes are not
        /// reported.
        /// </summary>
        public event EventHandler<IEnumerable<Guid>> ObjectsSelected;
        private void OnObjectsSelected(IEnumerable<Guid> selectedRhinoIds)
        {
            ObjectsSelected?.Invoke(this, selectedRhinoIds);
        }

        /// <summary>
        /// Carries the ids Rhino reports as deselected, sent after all text dots are cleared.
        /// </summary>
        public event EventHandler<IEnumerable<Guid>> ObjectsDeselected;
        private void OnObjectsDeselected(IEnumerable<Guid> deselectedRhinoIds)
        {
            ObjectsDeselected?.Invoke(this, deselectedRhinoIds);
        }

        /// <summary>
        /// Raised after all text dots are cleared when Rhino deselects everything.
        /// </summary>
        public event EventHandler AllObjectsDeselected;
        private void OnAllObjectsDeselected()
        {
            AllObjectsDeselected?.Invoke(this, EventArgs.Empty);
        }

        #endregion
        #region Boundries
        /// <summary>
        /// Builds the section's boundary Breps from the repository, adds them, and colours them red
        /// with the object display mode. A failed build returns the creator's error text. If the
        /// document rejects every Brep, an error is returned instead of an empty success.
        /// </summary>
        public ObjectCreationResult CreateSection(Section section)
        {
            BoundryCreator boundryCreator = new BoundryCreator(this, objectRepo);
            var result = boundryCreator.Create(section);
            if (result.Status)
            {
                var rids = AddObjects(result);
                if (!rids.Any())
                {
                    return ObjectCreationResult.Error("The document rejected the boundry geometry.");
                }
                rids.ForEach(g =>
                {
                    SetObjectColor(g, ColorPallette.Red);
                    SetObjectDisplayMode(g);
                });
                Redraw();
                return ObjectCreationResult.Success(rids);
            }
            else
            {
                return ObjectCreationResult.Error(result.ErrorText);
            }
        }

        /// <summary>
        /// Same flow as CreateSection for a deck, coloured blue.
        /// </summary>
        public ObjectCreationResult CreateDeck(Deck deck)
        {
            BoundryCreator boundryCreator = new BoundryCreator(this, objectRepo);
            var result = boundryCreator.Create(deck);
            if (result.Status)
            {
                var rids = AddObjects(result);
                if (!rids.Any())
                {
                    return ObjectCreationResult.Error("The document rejected the boundry geometry.");
                }
                rids.ForEach(g =>
                {
                    SetObjectColor(g, ColorPallette.Blue);
                    SetObjectDisplayMode(g);
                });
                Redraw();
                return ObjectCreationResult.Success(rids);
            }
            else
            {
                return ObjectCreationResult.Error(result.ErrorText);
            }
        }

        /// <summary>
        /// Same flow as CreateSection for a longitudinal, coloured green.
        /// </summary>
        public ObjectCreationResult CreateLongitudinal(Longitudinal longitudinal)
        {
            BoundryCreator boundryCreator = new BoundryCreator(this, objectRepo);
            var result = boundryCreator.Create(longitudinal);
            if (result.Status)
            {
                var rids = AddObjects(result);
                if (!rids.Any())
                {
                    return ObjectCreationResult.Error("The document rejected the boundry geometry.");
                }
                rids.ForEach(g =>
                {
                    SetObjectColor(g, ColorPallette.Green);
                    SetObjectDisplayMode(g);
                });
                Redraw();
                return ObjectCreationResult.Success(rids);
            }
            else
            {
                return ObjectCreationResult.Error(result.ErrorText);
            }
        }
        #endregion

        #region Compartment

        /// <summary>
        /// Builds one compartment Brep, adds it, and colours it from the category whose id matches,
        /// at full alpha, or dark gray when none matches. A null Brep gives an error result, and an
        /// exception is turned into an error carrying its message.
        /// </summary>
        public ObjectCreationResult CreateCompartment(Compartment compartment, List<Category> categories)
        {
            try
            {
                CompartmentCreator compartmentCreator = new CompartmentCreator(objectRepo, this);
                Brep compartmentBrep = compartmentCreator.Create(compartment);
                if (compartmentBrep != null)
                {
                    var gId = doc.Objects.Add(compartmentBrep);
                    var compartmentCategory = categories.FirstOrDefault(c => c.Id == compartment.CategoryId);
                    if (compartmentCategory != null)
                    {
                        SetObjectColor(gId, System.Drawing.Color.FromArgb(255, compartmentCategory.R, compartmentCategory.G, compartmentCategory.B));
                        SetObjectDisplayMode(gId);
                    }
                    else
                    {
                        SetObjectColor(gId, Color.DarkGray);
                        SetObjectDisplayMode(gId);
                    }
                    doc.Views.Redraw();
                    return ObjectCreationResult.Success(new List<Guid> { gId });
                }
                return ObjectCreationResult.Error("Compartment creation failed...  :(");


            }
            catch (Exception e)
            {
                return ObjectCreationResult.Error(e.Message);
            }

        }

        /// <summary>
        /// Makes a Load Station entity from a user-picked custom object. The object is trimmed by
        /// the envelope and the first joined piece inside is added, or an untrimmed copy of its
        /// geometry is added when no piece comes back. The new object is coloured by entity type;
        /// the picked object itself is left in the document. The item must be a
        /// RhinoBoundedGeometry, or the cast leaves null and the resulting exception becomes an
        /// error result.
        /// </summary>
        internal ObjectCreationResult MapCustomObjectToLoadStationEntity<T>(T item, List<Category> categories = null)
            where T : RhinoMappedObject
        {
            try
            {
                var gId = (item as RhinoBoundedGeometry).CustomObjectId ?? Guid.Empty;
                var rObj = doc.Objects.Find(gId);

                // If the custom object is not found, an error result is returned.
                Guid rhinoId = new Guid();
                if (rObj != null)
                {
                    var gCopy = rObj.DuplicateGeometry();

                    var envelopBrep = Envelope.AsBrep();
                    // TrimWithEnvelope answers an empty array when the object does not cross the
                    // envelope, which selects the copy branch below.
                    var subBreps = TrimWithEnvelope(rObj.AsBrep());
                    if (subBreps.Any())
                    {
                        rhinoId = AddObject(subBreps.FirstOrDefault(), false);
                    }
                    else
                    {
                        rhinoId = doc.Objects.Add(gCopy);
                    }

                    if (item is Section)
                    { SetObjectColor(rhinoId, ColorPallette.Red); }
                    else if (item is Deck)
                    { SetObjectColor(rhinoId, ColorPallette.Blue); }
                    else if (item is Longitudinal)
                    { SetObjectColor(rhinoId, ColorPallette.Green); }
                    else if (item is Compartment comp)
                    {
                        var compartmentCategory = categories.FirstOrDefault(c => c.Id == comp.CategoryId);
                        if (compartmentCategory != null)
                        {
                            SetObjectColor(rhinoId, System.Drawing.Color.FromArgb(255, compartmentCategory.R, compartmentCategory.G, compartmentCategory.B));
                        }
                    }

                }
                else
                {
                    return ObjectCreationResult.Error("Custom object not found");
                }
                // Reached only when the custom object was found and added; one redraw covers the
                // add and the recolouring.
                doc.Views.Redraw();
                return ObjectCreationResult.Success(new List<Guid> { rhinoId });
            }
            catch (Exception e)
            {
                return ObjectCreationResult.Error(e.Message);
            }
        }

        #endregion

        /// <summary>
        /// The filters below follow Rhino's custom-geometry-filter signature and answer whether an
        /// object may be picked. This one accepts only solid Breps.
        /// </summary>
        private bool GetClosedSurface(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
        {
            if (geometry is Brep brep && brep.IsSolid)
            { return true; }
            return false;
        }
        /// <summary>
        /// Accepts objects whose id belongs to a project compartment. Like the other list filters,
        /// it reads the plug-in singleton's project rather than objectRepo.
        /// </summary>
        private bool GetCompartment(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
        {
            return LoadStationRhinoPlugIn.Instance.Project.Compartments.Any(c => c.RhinoIds.Contains(rhObject.Id));
        }

        /// <summary>
        /// Used for the starboard and port sides, so only longitudinals can be picked there.
        /// </summary>
        private bool GetBoundryStarboardPort(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
        {
            return LoadStationRhinoPlugIn.Instance.Project.Longitudinals.Any(c => c.RhinoIds.Contains(rhObject.Id));
        }

        /// <summary>
        /// Used for the aft and fore sides, so only sections can be picked there.
        /// </summary>
        private bool GetBoundryAftFore(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
        {
            return LoadStationRhinoPlugIn.Instance.Project.Sections.Any(c => c.RhinoIds.Contains(rhObject.Id));
        }

        /// <summary>
        /// Accepts geometry that is not a solid Brep and is not already tracked by the project.
        /// Geometry with no Brep form also passes the first check. An untracked open surface is
        /// accepted, while a closed box is rejected.
        /// </summary>
        private bool GetCustomObjectForBoundry(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
        {
            var brep = geometry.AsBrep();
            if (brep != null && brep.IsSolid) return false;
            if (LoadStationRhinoPlugIn.Instance.Project.GetObject(rhObject.Id) != null) return false;
            return true;
        }

        /// <summary>
        /// The inverse of the solid test above: only untracked solid Breps are accepted.
        /// </summary>
        private bool GetCustomObjectForCompartment(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
        {
            var brep = geometry.AsBrep();
            if (!(brep != null && brep.IsSolid)) return false;
            if (LoadStationRhinoPlugIn.Instance.Project.GetObject(rhObject.Id) != null) return false;
            return true;
        }
        /// <summary>
        /// Used for the top and bottom sides, so only decks can be picked there.
        /// </summary>
        private bool GetBoundryTopBottom(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
        {
            return LoadStationRhinoPlugIn.Instance.Project.Decks.Any(c => c.RhinoIds.Contains(rhObject.Id));
        }
        /// <summary>
        /// Up to six objects with no custom filter.
        /// </summary>
        public OperationResult<List<Guid>> SelectCompartmentBoundries()
        {
            return SelectOpenSurface("Select compartment boundries", 6);
        }

        public OperationResult<List<Guid>> SelectCompartment()
        {
            return SelectOpenSurface("Select compartment", 1, GetCompartment);
        }
        /// <summary>
        /// The count is the maximum passed to GetMultiple, and a count of 0 would lift the limit.
        /// Despite the name, only customFilter narrows what can be picked. Any command result other
        /// than success returns an error with empty text.
        /// </summary>
        public OperationResult<List<Guid>> SelectOpenSurface(string message, int count, GetObjectGeometryFilter customFilter = null)
        {
            GetObject getResult = new GetObject();
            getResult.SetCommandPrompt(message);
            if (customFilter != null)
            {
                getResult.SetCustomGeometryFilter(customFilter);
            }
            getResult.GetMultiple(0, count);
            if (getResult.CommandResult() != Result.Success)
                return OperationResult<List<Guid>>.Error("");

            var ids = new List<Guid>();
            for (int i = 0; i < getResult.ObjectCount; i++)
            {
                ids.Add(getResult.Object(i).ObjectId);
            }
            if (ids.Count >= 0)
                return OperationResult<List<Guid>>.Success(ids);

            return OperationResult<List<Guid>>.Error("");
        }

        /// <summary>
        /// Picks one boundary object whose kind matches the side. Opposite sides share a filter
        /// because both draw from the same project list.
        /// </summary>
        public OperationResult<List<Guid>> SelectSingleBoundry(GeometryBoundrySide side)
        {
            GetObject getResult = new GetObject();
            getResult.SetCommandPrompt("Select compartment boundry");
            switch (side)
            {
                case GeometryBoundrySide.Aft:
                    getResult.SetCustomGeometryFilter(GetBoundryAftFore);
                    break;
                case GeometryBoundrySide.Fore:
                    getResult.SetCustomGeometryFilter(GetBoundryAftFore);
                    break;
                case GeometryBoundrySide.Starboard:
                    getResult.SetCustomGeometryFilter(GetBoundryStarboardPort);
                    break;
                case GeometryBoundrySide.Port:
                    getResult.SetCustomGeometryFilter(GetBoundryStarboardPort);
                    break;
                case GeometryBoundrySide.Bottom:
                    getResult.SetCustomGeometryFilter(GetBoundryTopBottom);
                    break;
                case GeometryBoundrySide.Top:
                    getResult.SetCustomGeometryFilter(GetBoundryTopBottom);
                    break;
                default:
                    // A side value outside the six handled here throws before any prompt is shown.
                    throw new NotSupportedException("");
            }
            // Get asks for a single object, so the returned list holds at most one id.
            getResult.Get();
            if (getResult.CommandResult() != Result.Success)
                return OperationResult<List<Guid>>.Error("");

            var ids = new List<Guid>();
            for (int i = 0; i < getResult.ObjectCount; i++)
            {
                ids.Add(getResult.Object(i).ObjectId);
            }
            if (ids.Count >= 0)
                return OperationResult<List<Guid>>.Success(ids);

            return OperationResult<List<Guid>>.Error("");
        }



        /// <summary>
        /// isClosed chooses between the untracked-solid filter, for compartments, and the
        /// untracked-non-solid filter, for boundaries; a single object is picked.
        /// </summary>
        public OperationResult<List<Guid>> SelectCustomObjectForBoundry(bool isClosed)
        {
            GetObject getResult = new GetObject();
            getResult.SetCommandPrompt("Select custom object as boundry (Note: Should be an object which is not tracked by Load Station)");
            if (isClosed)
            {
                getResult.SetCustomGeometryFilter(GetCustomObjectForCompartment);
            }
            else
            {
                getResult.SetCustomGeometryFilter(GetCustomObjectForBoundry);
            }
            getResult.Get();
            if (getResult.CommandResult() != Result.Success)
                return OperationResult<List<Guid>>.Error("");

            var ids = new List<Guid>();
            for (int i = 0; i < getResult.ObjectCount; i++)
            {
                ids.Add(getResult.Object(i).ObjectId);
            }
            if (ids.Count >= 0)
                return OperationResult<List<Guid>>.Success(ids);

            return OperationResult<List<Guid>>.Error("");
        }

        /// <summary>
        /// Splits the target with the envelope Brep and keeps the pieces that the mesh-based test
        /// places inside the envelope, then joins them. No split pieces means the target did not
        /// cross the envelope, and an empty array is returned. The join can return several Breps.
        /// </summary>
        public Brep[] TrimWithEnvelope(Brep target)
        {
            Brep envelopeBrep = Envelope.AsBrep();
            var splitBreps = target.Split(envelopeBrep, ModelAbsoluteTolerance);
            if (splitBreps == null || splitBreps.Length == 0)
            {
                return Array.Empty<Brep>();
            }
            var geoUtils = new GeometryUtilities();
            var insideBreps = splitBreps
                .Where(b => geoUtils.IsBrepInsideAnother_MeshBased(b, envelopeBrep, 0.9))
                .ToArray();
            return Brep.JoinBreps(insideBreps, ModelAbsoluteTolerance);

        }

        /// <summary>
        /// Only the document reference changes; the static event subscriptions stay as they were.
        /// </summary>
        public void SetActiveDoc(RhinoDoc document)
        {
            doc = document;
        }

        /// <summary>
        /// Any exception, such as no envelope being mapped, is swallowed and the envelope stays as
        /// it was.
        /// </summary>
        public void UnlockEnvelop()
        {
            try
            {
                doc.Objects.Unlock(Envelope.Id, true);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Enables the section-names conduit and redraws so the names appear at once.
        /// </summary>
        public void TestConduit()
        {
            var sections = LoadStationRhinoPlugIn.Instance.Project.Sections;
            foreach (var item in sections)
            {
                var obj = GetObject(item.RhinoIds.FirstOrDefault());

            }
            // One conduit is kept, so repeated calls enable the same one.
            var conduit = sectionNamesConduit ??= new SectionNamesConduit();
            conduit.Enabled = true;
            Redraw();
        }

        public void TestUnits()
        {
        }
    }
}
