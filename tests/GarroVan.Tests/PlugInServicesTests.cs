using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml.Linq;
using GarroVan.Core.Data;
using GarroVan.Core.Data.Base;
using GarroVan.Core.Data.Surfaces;
using GarroVan.PlugIn;
using GarroVan.PlugIn.Export;
using GarroVan.PlugIn.RhinoHelpers;
using GarroVan.PlugIn.Views;
using GarroVan.PlugIn.Views.CompartmentInfo;
using GarroVan.PlugIn.Views.EnvelopeInfo;
using GarroVan.PlugIn.Views.SectionCreationView;
using CxmlSerializer = GarroVan.PlugIn.Export.Cxml.CxmlSerializer;
using Rhino;
using Rhino.Geometry;
using Xunit;

namespace GarroVan.Tests
{
    /// <summary>
    /// Holds no instance state: each test builds its own document, project and services through the
    /// static helpers below.
    /// </summary>
    public class PlugInServicesTests
    {
        /// <summary>
        /// The project as LoadStationRhinoPlugIn.InitProject makes it and the services as its
        /// InitServices creates them. The plug-in object needs WPF and is passed as null: none of the
        /// paths tested here reads it.
        /// </summary>
        static (RhinoDoc Doc, LoadStationProject Project, RhinoService RhinoService, ProjectManager ProjectManager) Services(UnitSystem unit)
        {
            var doc = RhinoDoc.Create(null);
            // This goes through AdjustModelUnitSystem without scaling; the new document is already
            // in millimetres, so for Millimeters nothing changes and no event is raised.
            doc.ModelUnitSystem = unit;
            // ActiveDoc is static, so this replaces the document an earlier test left there.
            RhinoDoc.ActiveDoc = doc;
            var project = new LoadStationProject(unit);
            project.Ship.InitDefaultCategoryList();
            var rhinoService = new RhinoService(doc, null, project);
            return (doc, project, rhinoService, new ProjectManager(rhinoService, project));
        }

        /// <summary>
        /// The plug-in as Rhino loads it, made without its constructor (which needs WPF) and set as
        /// Instance, with its services created as its first Idle creates them.
        /// </summary>
        static LoadStationRhinoPlugIn PlugIn(UnitSystem unit)
        {
            var doc = RhinoDoc.Create(null);
            doc.ModelUnitSystem = unit;
            RhinoDoc.ActiveDoc = doc;
            // GetUninitializedObject runs neither the constructor nor the field initializers, so
            // every field starts at its default until InitServices fills the services.
            var plugIn = (LoadStationRhinoPlugIn)FormatterServices.GetUninitializedObject(typeof(LoadStationRhinoPlugIn));
            // Instance is static, so the target object passed to SetValue is null.
            typeof(LoadStationRhinoPlugIn).GetProperty(nameof(LoadStationRhinoPlugIn.Instance)).SetValue(null, plugIn);
            // Instance is set before this call, so the services start with the plug-in already
            // registered as loaded.
            plugIn.InitServices();
            return plugIn;
        }

        /// <summary>The hull drawn, selected and picked as the envelope.</summary>
        static Envelope SelectEnvelope(LoadStationRhinoPlugIn plugIn, Brep hull)
        {
            // The hull is added, looked up by the id Add returns and selected, because
            // SelectEnvelope takes the current selection.
            RhinoDoc.ActiveDoc.Objects.FindId(RhinoDoc.ActiveDoc.Objects.Add(hull)).Select(true);
            // Failing here means the selection was not taken (see the "No object selected" case in
            // the selection test).
            Assert.True(plugIn.ProjectManager.SelectEnvelope().Status);
            return plugIn.Project.Envelope;
        }

        /// <summary>
        /// The first corner is repeated at the end, so four corners give five points and a closed
        /// rectangle.
        /// </summary>
        static Curve Loop(params Point3d[] corners) => new PolylineCurve(corners.Concat(new[] { corners[0] }));

        /// <summary>A closed box joined from its six planar faces.</summary>
        static Brep Box(double x0, double y0, double z0, double x1, double y1, double z1)
        {
            Point3d P(double x, double y, double z) => new Point3d(x, y, z);
            // The faces are, in order, bottom (z0), top (z1), the y0 and y1 sides, and the x0 and
            // x1 ends.
            var faces = new[]
            {
                Loop(P(x0, y0, z0), P(x1, y0, z0), P(x1, y1, z0), P(x0, y1, z0)),
                Loop(P(x0, y0, z1), P(x1, y0, z1), P(x1, y1, z1), P(x0, y1, z1)),
                Loop(P(x0, y0, z0), P(x1, y0, z0), P(x1, y0, z1), P(x0, y0, z1)),
                Loop(P(x0, y1, z0), P(x1, y1, z0), P(x1, y1, z1), P(x0, y1, z1)),
                Loop(P(x0, y0, z0), P(x0, y1, z0), P(x0, y1, z1), P(x0, y0, z1)),
                Loop(P(x1, y0, z0), P(x1, y1, z0), P(x1, y1, z1), P(x1, y0, z1)),
            };
            // Each loop becomes one planar Brep, and the six are joined at 0.001; Single throws
            // unless the join leaves exactly one piece.
            return Brep.JoinBreps(Brep.CreatePlanarBreps(faces, 0.001), 0.001).Single();
        }

        /// <summary>The brep's faces as one mesh, as a hull drawn as a mesh.</summary>
        static Mesh MeshOf(Brep brep)
        {
            var mesh = new Mesh();
            // Every face's mesh is appended into one Mesh object, so the document gets a mesh and
            // not a Brep.
            foreach (var face in Mesh.CreateFromBrep(brep, MeshingParameters.Default))
                mesh.Append(face);
            return mesh;
        }

        /// <summary>A transverse plate at x, as a drawn section surface.</summary>
        static Guid DrawPlate(RhinoDoc doc, double x) =>
            doc.Objects.Add(Brep.CreatePlanarBreps(Loop(new Point3d(x, -5, 0), new Point3d(x, 5, 0), new Point3d(x, 5, 8), new Point3d(x, -5, 8)), 0.001).Single());

        /// <summary>
        /// ProjectManager.SetVisibility is internal. It is called by reflection: an InternalsVisibleTo
        /// would make Mono read every assembly attribute of GarroVan, and its WPF ThemeInfo does not
        /// load here.
        /// </summary>
        static void SetVisibility(ProjectManager projectManager, RhinoMappedObject data, bool isVisible) =>
            typeof(ProjectManager).GetMethod("SetVisibility", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(projectManager, new object[] { data, isVisible, false });

        /// <summary>
        /// Runs a view's Calculate command as its button does and waits until the progress is
        /// hidden; gives the error shown, or null.
        /// </summary>
        static async Task<string> RunCalculate(LoadStationWindowBaseViewModel viewModel, System.Windows.Input.ICommand calculate)
        {
            string error = null;
            // Both handlers are attached before Execute, so events raised during the command
            // itself are not missed.
            viewModel.ShowErrorMessage += (sender, message) => error = message;
            var hidden = new TaskCompletionSource<bool>();
            // The bool carried by HideProgress is not checked; only its arrival ends the wait.
            viewModel.HideProgress += (sender, andClose) => hidden.TrySetResult(andClose);
            calculate.Execute(null);
            // WhenAny returns whichever task ends first; if the 10 s delay wins, the progress was
            // never hidden and the test fails.
            Assert.Same(hidden.Task, await Task.WhenAny(hidden.Task, Task.Delay(10000)));
            // This is null when no ShowErrorMessage came before HideProgress.
            return error;
        }

        /// <summary>
        /// The value is parsed with the invariant culture, so "20.0" reads as twenty whatever the
        /// thread culture is; a missing attribute throws.
        /// </summary>
        static double Number(XElement element, string attribute) => double.Parse(element.Attribute(attribute).Value, CultureInfo.InvariantCulture);

        [Fact]
        public void ExportWritesCompartmentVolumesAndCentresAndParticularsInMetres()
        {
            // The millimetre document holds a 20000 x 10000 x 8000 mm hull, which is 20 x 10 x 8 m
            // = 1600 m3.
            var s = Services(UnitSystem.Millimeters);
            s.Project.Envelope = new Envelope(s.Doc.Objects.Add(Box(0, -5000, 0, 20000, 5000, 8000)));
            // The tank is 4000 x 3000 x 3000 mm = 36 m3 with its centre at (4000, 2500, 2000) mm,
            // which is where the expected lcb 4, tcb -2.5 and vcb 2 come from.
            var tank = new Compartment("Tank 1", new List<Guid> { s.Doc.Objects.Add(Box(2000, 1000, 500, 6000, 4000, 3500)) }, null, null, null, null, null, null) { CompartmentId = "T1" };
            s.Project.Add(tank);
            // The dimensions are given in millimetres and are expected back as 20 and 10 m.
            s.Project.Ship.Dimensions.LengthOverAll = 20000;
            s.Project.Ship.Dimensions.Beam = 10000;

            // The envelope's mesh is stored, as after its selection; the tank's is not.
            var meshExporter = new MeshExporter(s.ProjectManager, s.RhinoService);
            // Only the envelope gets a stored mesh here; the assertion below shows the tank has
            // none, so Export has to produce the tank's mesh itself.
            s.Project.Envelope.SetGeometry(meshExporter.ExtractMesh(s.Project.Envelope).Mesh);
            Assert.Null(tank.Geometry);

            // As ExportViewModel.Export does.
            var meshes = meshExporter.Export(new Progress<string>(), CancellationToken.None);
            // A unique temporary name keeps parallel or repeated runs from sharing a file.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cxml");
            // On a machine whose culture writes decimal commas.
            var culture = CultureInfo.CurrentCulture;
            // de-DE writes decimal commas, so the invariant parse in Number only passes when the
            // serializer formats numbers independently of the culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                new CxmlSerializer().Serialize(s.ProjectManager, meshes, path, UnitSystem.Millimeters);
            }
            finally
            {
                // CurrentCulture belongs to the thread, so it is restored even when Serialize
                // throws; otherwise it would leak into later tests on the same thread.
                CultureInfo.CurrentCulture = culture;
            }
            // XDocument.Load reads the whole file into memory, so it can be deleted right after.
            var file = XDocument.Load(path);
            File.Delete(path);

            var dimensions = file.Descendants("main_dimensions").Single();
            Assert.Equal(20.0, Number(dimensions, "loa"), 6);
            Assert.Equal(10.0, Number(dimensions, "beam"), 6);
            // The compartments are keyed by name, and ToDictionary throws if two share one; each
            // entry maps to the mp element under total_volume.
            var volumes = file.Descendants("compartment").ToDictionary(c => c.Attribute("name").Value, c => c.Element("total_volume").Element("mp"));
            // Exactly two compartments are written, with the tank before the envelope.
            Assert.Equal(new[] { "Tank 1", "Envelope" }, volumes.Keys);
            Assert.Equal(36.0, Number(volumes["Tank 1"], "volume"), 3);
            Assert.Equal(4.0, Number(volumes["Tank 1"], "lcb"), 3);
            Assert.Equal(-2.5, Number(volumes["Tank 1"], "tcb"), 3);
            Assert.Equal(2.0, Number(volumes["Tank 1"], "vcb"), 3);
            // 20 x 10 x 8 = 1600 m3; lcb 10 and vcb 4 are half the length and half the height. tcb
            // is not checked.
            Assert.Equal(1600.0, Number(volumes["Envelope"], "volume"), 3);
            Assert.Equal(10.0, Number(volumes["Envelope"], "lcb"), 3);
            Assert.Equal(4.0, Number(volumes["Envelope"], "vcb"), 3);

            // Y is negated, so the tank's 1 to 4 m span is written from -4 to -1 m.
            var compartments = file.Descendants("compartment").ToDictionary(c => c.Attribute("name").Value);
            // The tank spans y 1 to 4 m; negated, this becomes -4 to -1, so min_extent is -4 and
            // max_extent is -1.
            Assert.Equal(-4.0, Number(compartments["Tank 1"].Element("min_extent").Element("vertex"), "y"), 3);
            Assert.Equal(-1.0, Number(compartments["Tank 1"].Element("max_extent").Element("vertex"), "y"), 3);
            Assert.Equal("false", compartments["Tank 1"].Attribute("buoyant").Value);
            Assert.Equal("true", compartments["Envelope"].Attribute("buoyant").Value);

            // A hull drawn as a mesh gives no brep: the envelope is left out, the tank still comes.
            s.Project.Envelope = new Envelope(s.Doc.Objects.Add(MeshOf(Box(0, -5000, 0, 20000, 5000, 8000))));
            // Only the tank's id comes back, so the mesh-drawn envelope is skipped and produces no
            // error.
            Assert.Equal(new[] { tank.Id }, meshExporter.Export(new Progress<string>(), CancellationToken.None).Select(m => m.CompartmentObjectId));
        }

        [Fact]
        public void SelectEnvelopeTakesTheHullSelectedBeforehandLocksItAndBuildsItsMesh()
        {
            var plugIn = PlugIn(UnitSystem.Millimeters);
            var hullId = RhinoDoc.ActiveDoc.Objects.Add(Box(0, -5000, 0, 20000, 5000, 8000));
            var selected = 0;
            // This counts EnvelopeSelected raises, so the test can check there is one per
            // successful selection.
            plugIn.EnvelopeSelected += (sender, e) => selected++;

            // The hull was only added, not selected, so the selection is empty.
            var nothingSelected = plugIn.ProjectManager.SelectEnvelope();
            Assert.False(nothingSelected.Status);
            Assert.Contains("No object selected", nothingSelected.ErrorText);
            // The null-conditional keeps this valid whether Project itself or just its Envelope is
            // null.
            Assert.Null(plugIn.Project?.Envelope);

            RhinoDoc.ActiveDoc.Objects.FindId(hullId).Select(true);
            Assert.True(plugIn.ProjectManager.SelectEnvelope().Status);

            Assert.Equal(new[] { hullId }, plugIn.Project.Envelope.RhinoIds);
            Assert.True(RhinoDoc.ActiveDoc.Objects.FindId(hullId).IsLocked);
            // The volume is in metres although the document is in millimetres: 20 x 10 x 8 = 1600.
            Assert.Equal(1600.0, plugIn.Project.Envelope.Geometry.Volume.Value, 3);
            Assert.Equal(1, selected);

            // A hull drawn as a mesh is taken too; it gives no brep, so no mesh is stored for it.
            RhinoDoc.ActiveDoc.Objects.FindId(hullId).Select(false);
            // The Brep hull was deselected just before, so the selection holds only this mesh.
            var meshHullId = RhinoDoc.ActiveDoc.Objects.Add(MeshOf(Box(0, -5000, 0, 20000, 5000, 8000)));
            RhinoDoc.ActiveDoc.Objects.FindId(meshHullId).Select(true);
            Assert.True(plugIn.ProjectManager.SelectEnvelope().Status);
            Assert.Equal(new[] { meshHullId }, plugIn.Project.Envelope.RhinoIds);
            Assert.Null(plugIn.Project.Envelope.Geometry);
            // Even without a stored mesh, a successful selection raises the event again.
            Assert.Equal(2, selected);
        }

        [Fact]
        public async Task HullHydrostaticsWithTrimAreComputedInMetresInAMillimetreDocument()
        {
            var plugIn = PlugIn(UnitSystem.Millimeters);
            var envelope = SelectEnvelope(plugIn, Box(0, -5000, 0, 20000, 5000, 8000));
            // The 20000 mm (20 m) length between perpendiculars is the length the 1000 mm trim is
            // spread over.
            plugIn.Project.Ship.Dimensions.LengthBetweenPerpendiculars = 20000;
            var viewModel = new EnvelopeInfoViewViewModel(envelope, plugIn.ProjectManager, plugIn.RhinoService)
            {
                DraughtFrom = 3000, DraughtTo = 3000, DraughtStep = 1000, Trim = 1000
            };

            // This is called directly, without going through the Calculate command.
            viewModel.CalculateCalibration();

            // 3.5 m aft and 2.5 m fore on the 20 x 10 m box.
            var row = Assert.Single(viewModel.Rows);
            // Draught is reported as the mean, 3 m. The level runs linearly from 3.5 m at x = 0 to
            // 2.5 m at x = 20 m.
            Assert.Equal(3.0, row.Draught, 9);
            // Volume: mean draught 3 x 20 x 10 = 600 m3. Displacement: 600 x 1.025 = 615.
            Assert.Equal(600.0, row.Volume, 3);
            Assert.Equal(615.0, row.Displacement, 3);
            // LCB is the integral of x(3.5 - x/20) over 0 to 20, which is 566.67, divided by 60 (=
            // 600 / 10), giving 9.4444 from x = 0.
            Assert.Equal(9.4444, row.LCB, 4);
            // VCB is half the integral of (3.5 - x/20)^2, which is 90.83, divided by 60, giving
            // 1.5139.
            Assert.Equal(1.5139, row.VCB, 4);

            var stored = envelope.HydrostaticTable;
            string error = null;
            viewModel.ShowErrorMessage += (sender, message) => error = message;
            viewModel.DraughtStep = 0;
            viewModel.CalculateCalibration();

            Assert.Equal("Draught step must be greater than zero.", error);
            // A rejected step replaces nothing: the stored table and the shown row are the same
            // objects as before.
            Assert.Same(stored, envelope.HydrostaticTable);
            Assert.Same(row, Assert.Single(viewModel.Rows));

            // A hull drawn as a mesh has no mesh built and none can be extracted: the view opens,
            // and calculating shows the failure and hides the progress.
            var meshHull = new Envelope(RhinoDoc.ActiveDoc.Objects.Add(MeshOf(Box(0, -5000, 0, 20000, 5000, 8000))));
            var failing = new EnvelopeInfoViewViewModel(meshHull, plugIn.ProjectManager, plugIn.RhinoService);
            // Opening the view for a hull without a mesh succeeds, with DraughtTo left at 0.
            Assert.Equal(0, failing.DraughtTo);
            Assert.NotNull(await RunCalculate(failing, failing.Calculate));
        }

        [Fact]
        public async Task TankCalibrationGivesTheVolumeBelowEachSoundingAndReopensInModelUnits()
        {
            var plugIn = PlugIn(UnitSystem.Millimeters);
            SelectEnvelope(plugIn, Box(0, -5000, 0, 20000, 5000, 8000));
            plugIn.Project.Ship.Dimensions.LengthBetweenPerpendiculars = 20000;
            // The tank spans x 2 to 6 m and z 0.5 to 3.5 m, 4 x 3 x 3 m = 36 m3 drawn in
            // millimetres.
            var tank = new Compartment("Tank 1", new List<Guid> { RhinoDoc.ActiveDoc.Objects.Add(Box(2000, 1000, 500, 6000, 4000, 3500)) }, null, null, null, null, null, null);
            plugIn.Project.Add(tank);
            // The tank's mesh is extracted and stored before the view model is created.
            tank.SetGeometry(new MeshExporter(plugIn.ProjectManager, plugIn.RhinoService).ExtractMesh(tank).Mesh);
            var viewModel = new CompartmentInfoViewViewModel(tank, plugIn.ProjectManager, plugIn.RhinoService)
            {
                SoundingFrom = 0, SoundingTo = 3000, SoundingStep = 1000, Trim = 1000
            };

            viewModel.CalculateCalibration();

            // The 4 x 3 x 3 m tank with 1 m trim over the 20 m ship: the level falls 0.2 m along
            // the tank, so a wedge of 0.3 m3 lies below sounding 0 and above sounding 3.
            Assert.Equal(new[] { 0.0, 1.0, 2.0, 3.0 }, viewModel.Rows.Select(r => Math.Round(r.Sounding, 9)));
            // The values fit a level taken at the tank's mid-length: 0.1 m above and below at the
            // ends, giving a wedge of 0.5 x 2 x 0.1 x 3 = 0.3 m3. Full soundings add 4 x 3 = 12 m3
            // per metre, and 36 - 0.3 = 35.7.
            Assert.Equal(new[] { 0.3, 12.0, 24.0, 35.7 }, viewModel.Rows.Select(r => Math.Round(r.Volume, 3)));

            var reopened = new CompartmentInfoViewViewModel(tank, plugIn.ProjectManager, plugIn.RhinoService);
            // The settings are kept with the tank and shown again in model units: 3 m is read back
            // as 3000 mm, and 1 m as 1000 mm.
            Assert.Equal(new[] { 0.0, 3000.0, 1000.0, 1000.0 }, new[] { reopened.SoundingFrom, reopened.SoundingTo, reopened.SoundingStep, reopened.Trim }.Select(v => Math.Round(v, 6)));

            // A new tank whose mesh is not extracted yet opens; a zero step is shown as an error
            // and the progress is hidden.
            var newTank = new Compartment("Tank 2", new List<Guid> { RhinoDoc.ActiveDoc.Objects.Add(Box(8000, 1000, 500, 12000, 4000, 3500)) }, null, null, null, null, null, null);
            plugIn.Project.Add(newTank);
            var failing = new CompartmentInfoViewViewModel(newTank, plugIn.ProjectManager, plugIn.RhinoService) { SoundingStep = 0 };
            // The zero-step message, and not a missing-mesh failure, is the error shown for this
            // tank.
            Assert.Equal("Sounding step must be greater than zero.", await RunCalculate(failing, failing.Calculate));
        }

        [Fact]
        public void DeleteSectionRemovesItsDrawingAndTheSectionAndRaisesObjectDeleted()
        {
            var s = Services(UnitSystem.Meters);
            // The plate lies in the plane x = 5 m, spanning y -5 to 5 and z 0 to 8.
            var rhinoId = DrawPlate(s.Doc, 5);
            var section = new Section("FR10", 5, new List<Guid> { rhinoId });
            s.Project.Add(section);
            RhinoMappedObject deleted = null;
            s.ProjectManager.ObjectDeleted += (sender, obj) => deleted = obj;

            Assert.True(s.ProjectManager.DeleteSection(section).Status);

            Assert.Null(s.Doc.Objects.FindId(rhinoId));
            Assert.Empty(s.Project.Sections);
            // The event carries the deleted Section object itself.
            Assert.Same(section, deleted);
        }

        [Fact]
        public void RegenerateRefusesNamingTheInvalidDependencyAndReportsAFailedRebuild()
        {
            var plugIn = PlugIn(UnitSystem.Meters);
            SelectEnvelope(plugIn, Box(0, -5, 0, 20, 5, 8));
            var doc = RhinoDoc.ActiveDoc;
            var section = new Section("FR10", 5, new List<Guid> { DrawPlate(doc, 5) });
            // The deck plate lies at z = 3, spanning x 0 to 5 m.
            var deckId = doc.Objects.Add(Brep.CreatePlanarBreps(Loop(new Point3d(0, -5, 3), new Point3d(5, -5, 3), new Point3d(5, 5, 3), new Point3d(0, 5, 3)), 0.001).Single());
            // Fore makes the deck depend on the section, which is why regenerating the deck is
            // refused below.
            var deck = new Deck("Deck 3", 3, new List<Guid> { deckId }) { Fore = section.Id };
            plugIn.Project.Add(section);
            plugIn.Project.Add(deck);
            // The section is marked invalid without its drawing being touched.
            section.Invalidate();

            var result = plugIn.ProjectManager.Regenerate(deck);

            Assert.False(result.Status);
            // The refusal names the dependency that has to be regenerated first.
            Assert.Contains("FR10 is invalid. Please regenerate FR10 first.", result.ErrorText);
            // The deck's drawing is still in the document after the refusal.
            Assert.NotNull(doc.Objects.FindId(deckId));

            // The stand-in cannot trim the plate to the hull, so the section's rebuild fails.
            Assert.False(plugIn.ProjectManager.Regenerate(section).Status);
            // A failed rebuild leaves the section marked invalid.
            Assert.True(section.Invalid);
        }

        [Fact]
        public void SetVisibilityHidesAndShowsTheDrawings()
        {
            var s = Services(UnitSystem.Meters);
            var rhinoId = DrawPlate(s.Doc, 5);
            var section = new Section("FR10", 5, new List<Guid> { rhinoId });
            s.Project.Add(section);

            SetVisibility(s.ProjectManager, section, false);
            // The Rhino object's hidden state and the section's IsVisible are both flipped
            // together.
            Assert.True(s.Doc.Objects.FindId(rhinoId).IsHidden);
            Assert.False(section.IsVisible);

            SetVisibility(s.ProjectManager, section, true);
            Assert.False(s.Doc.Objects.FindId(rhinoId).IsHidden);
            Assert.True(section.IsVisible);
        }

        [Fact]
        public void CalculateVolumeSumsTheVolumesOfTheSolids()
        {
            var s = Services(UnitSystem.Meters);
            // Two solids of 1 x 1 x 1 = 1 m3 and 2 x 1 x 1 = 2 m3.
            var ids = new List<Guid> { s.Doc.Objects.Add(Box(0, 0, 0, 1, 1, 1)), s.Doc.Objects.Add(Box(2, 0, 0, 4, 1, 1)) };

            // CalculateVolume is internal; called by reflection as SetVisibility is.
            var volume = (double)typeof(RhinoService).GetMethod("CalculateVolume", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(s.RhinoService, new object[] { ids });

            // 1 + 2 = 3 m3.
            Assert.Equal(3.0, volume, 9);
        }

        [Fact]
        public void AContourIsInterpolatedOnTheSegmentThatCrossesTheHeight()
        {
            var section = new Section("FR10", 5, new List<Guid> { Guid.NewGuid() });
            var contour = new Contour
            {
                Position = 1,
                Details = new List<OffsetPoint> { new OffsetPoint { Position = 0, Offset = 0 }, new OffsetPoint { Position = 6, Offset = 1 }, new OffsetPoint { Position = 9, Offset = 2 } }
            };
            // The offset points sit at positions 0, 6 and 9, so height 7.5 falls on the segment
            // from 6 to 9.
            var marks = contour.GetPoint3dList(section).ToList();

            var point = PolylinePlaneIntersector.GetPointAtZ(marks, 7.5);

            // 7.5 lies halfway between 6 and 9, so the result is the midpoint of that segment.
            Assert.Equal(6.5, point.Value.X, 9);
            Assert.Equal(1.0, point.Value.Y, 9);
            // 10 is above the highest point (9), so no segment crosses it and the result is null.
            Assert.Null(PolylinePlaneIntersector.GetPointAtZ(marks, 10));

            // Picking the contour in the section editor, before any offset points were listed.
            var plugIn = PlugIn(UnitSystem.Meters);
            SelectEnvelope(plugIn, Box(0, -5, 0, 20, 5, 8));
            section.Contours.Add(contour);
            var editor = new SectionCreationViewModel(section, plugIn.ProjectManager);
            editor.SelectedContour = editor.ContourViewModel.Contours.Single();
            editor.ContourViewModel.SelectedContour = editor.ContourViewModel.Contours.Single();
            // Picking the contour lists its three offset points.
            Assert.Equal(3, editor.ContourViewModel.ContourDetails.Count);
        }

        [Fact]
        public void AnEnvelopeTrimPieceCountsAsInsideOnlyWhenTheRequiredShareOfItLiesInTheGivenOuterBrep()
        {
            // The return value is ignored; the call only sets the static document and Instance.
            PlugIn(UnitSystem.Meters);
            var geometryUtilities = new GeometryUtilities();
            var small = Box(1, 1, 1, 2, 2, 2);

            // The 1 m box lies entirely inside the 10 m box, which is above the 0.9 share
            // required.
            Assert.True(geometryUtilities.IsBrepInsideAnother_MeshBased(small, Box(0, 0, 0, 10, 10, 10), 0.9));
            Assert.False(geometryUtilities.IsBrepInsideAnother_MeshBased(small, Box(20, 0, 0, 30, 10, 10), 0.9));
            // Half of this box lies inside.
            Assert.False(geometryUtilities.IsBrepInsideAnother_MeshBased(Box(5, 1, 1, 15, 9, 9), Box(0, 0, 0, 10, 10, 10), 0.9));
        }

        [Fact]
        public void ACompartmentMadeOnlyOfSubtractionsIsNotCreatedAndSaysSo()
        {
            var s = Services(UnitSystem.Meters);
            var tank = new Compartment("Tank 1", new List<Guid> { s.Doc.Objects.Add(Box(2, 1, 1, 6, 4, 3)) }, null, null, null, null, null, null);
            s.Project.Add(tank);
            // The compartment has no drawing of its own and only subtracts the tank, so there is
            // nothing left to subtract from.
            var rest = new Compartment("Rest", new List<Guid>(), null, null, null, null, null, null)
            {
                SubCompartments = { new SubCompartment { CompartmentId = tank.Id, BooleanOperation = BooleanOperations.Substract } }
            };

            var result = s.ProjectManager.CreateCompartment(rest);

            // The failure is reported through Status and ErrorText, not by throwing.
            Assert.False(result.Status);
            Assert.Contains("Compartment creation failed", result.ErrorText);
        }

        [Fact]
        public void InvalidateObjectRaisesObjectInvalidatedWithTheObjectAndItsDependents()
        {
            var s = Services(UnitSystem.Meters);
            // The Rhino ids are new Guids that were never drawn, so invalidation needs no drawings
            // in the document.
            var section = new Section("FR10", 5, new List<Guid> { Guid.NewGuid() });
            var deck = new Deck("Deck 3", 3, new List<Guid> { Guid.NewGuid() }) { Fore = section.Id };
            // deck.Id is passed as the sixth argument, which makes the tank depend on the deck, as
            // the assertion below shows.
            var tank = new Compartment("Tank 1", new List<Guid> { Guid.NewGuid() }, null, null, null, deck.Id, null, null);
            var unrelated = new Deck("Deck 6", 6, new List<Guid> { Guid.NewGuid() });
            s.Project.Add(section);
            s.Project.Add(deck);
            s.Project.Add(tank);
            s.Project.Add(unrelated);
            List<Guid> invalidated = null;
            s.ProjectManager.ObjectInvalidated += (sender, ids) => invalidated = ids.ToList();

            s.ProjectManager.InvalidateObject(section.Id);

            // The ids come in chain order: the section first, then the deck that points to it,
            // then the tank on the deck.
            Assert.Equal(new[] { section.Id, deck.Id, tank.Id }, invalidated);
            // The deck that no other object depends on is not invalidated.
            Assert.False(unrelated.Invalid);
        }
    }
}
