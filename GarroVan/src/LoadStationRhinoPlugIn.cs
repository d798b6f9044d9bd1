/*
 * Rhino plug-in entry point that owns the single loaded project and the services built around it.
 * Its constructor hooks document events, and the first idle tick registers and opens the docking
 * panel, builds RhinoService, ProjectManager and the two display conduits through InitServices,
 * and raises PluginInitialized for the panel. The project is saved in the Rhino document as one
 * JSON string: WriteDocument stores it together with the panel's dock bar, and ReadDocument
 * restores it and gives it to both services through SetProject. Static helpers read units and
 * tolerance from the active document, and login and license data are kept in the plug-in settings.
 */
using GarroVan.Commands;
using GarroVan.Core.Data;
using GarroVan.PlugIn;
using GarroVan.PlugIn.DisplayConduits;
using Newtonsoft.Json;
using Rhino;
using Rhino.FileIO;
using Rhino.PlugIns;
using Rhino.UI;
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace GarroVan
{
    public class LoadStationRhinoPlugIn : Rhino.PlugIns.PlugIn
    {
        /// <summary>
        /// Raised by both unit handlers, and only when Project.ChangeUnitSystem reports that the
        /// project actually changed.
        /// </summary>
        public event EventHandler DocumentUnitsChanged;
        /// <summary>
        /// Set at the end of the first idle tick; MainPanel reads it to decide whether to show its
        /// content at once or to go through the splash screen first.
        /// </summary>
        public bool IsLoaded { get; set; } = false;

        /// <summary>
        /// Null until a file with stored project data is read or InitProject builds a new one;
        /// DeleteProject replaces it.
        /// </summary>
        public LoadStationProject Project { get; private set; }
        public RhinoService RhinoService { get; set; }
        public ProjectManager ProjectManager { get; private set; }

        /// <summary>
        /// Taken once in the constructor from the current WPF application and kept for the whole
        /// session.
        /// </summary>
        public static Dispatcher AppDispatcher { get; private set; }

        public FrameScaleConduit FrameScaleConduit { get; set; }
        public BoundingBoxGridDisplayConduit BoundingBoxGridDisplay { get; set; }

        public LoadStationRhinoPlugIn()
        {
            // RhinoApp_Idle, InitServices and the views all reach the plug-in through Instance.
            Instance = this;
            RhinoApp.Idle += RhinoApp_Idle;
            RhinoDoc.DocumentPropertiesChanged += RhinoDoc_DocumentPropertiesChanged;
            // The scaling unit event is subscribed only under major version 8; the
            // DocumentPropertiesChanged handler also checks units in every version.
            if (RhinoApp.Version.Major == 8)
                RhinoDoc.UnitsChangedWithScaling += RhinoDoc_UnitsChangedWithScaling;
            RhinoDoc.EndOpenDocument += RhinoDoc_EndOpenDocument;
            AppDispatcher = Application.Current.Dispatcher;
        }


        private void RhinoDoc_UnitsChangedWithScaling(object sender, UnitsChangedWithScalingEventArgs e)
        {
            // Passes the scale factor along with the new unit system; the event fires only when
            // ChangeUnitSystem returns true.
            if (Project != null && Project.ChangeUnitSystem(e.Document.ModelUnitSystem, e.Scale))
                DocumentUnitsChanged?.Invoke(this, EventArgs.Empty);
        }

        private void RhinoDoc_EndOpenDocument(object sender, DocumentEventArgs e)
        {
            // The services may not exist yet when a file opens before the first idle tick; they
            // are then created on the active document.
            RhinoService?.SetActiveDoc(e.Document);
        }

        private void RhinoApp_Idle(object sender, EventArgs e)
        {
            // Unsubscribing first makes this setup run on the first idle tick only.
            RhinoApp.Idle -= RhinoApp_Idle;
            Icon icon;
            try
            {
                // The icon is looked for in a Resources folder next to the plug-in assembly; if it
                // is missing or unreadable, the Windows logo icon is used.
                icon = new Icon(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Resources", "favicon.ico"));
            }
            catch (Exception)
            {
                icon = SystemIcons.WinLogo;
            }
            try
            {
                // A registration failure is only shown in a message box; setup goes on, so the
                // services are still created.
                Panels.RegisterPanel(Instance, typeof(LoadStationPanelHost),
                    "ValroTec Rhino", icon);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error initializing panel: " + ex.ToString());
            }
            var guid = typeof(LoadStationPanelHost).GUID;

            // A panel that is already visible is left where it is and is not opened again.
            bool panelIsVisible = Panels.IsPanelVisible(guid);

            InitServices();

            if (!panelIsVisible)
            {
                // A dock bar id that WriteDocument saved with the project reopens the panel in
                // that dock bar; without one, OpenPanel uses Rhino's own placement.
                if (Project?.RhinoSettings.DockingPanelId is not null)
                    Panels.OpenPanel(Project.RhinoSettings.DockingPanelId.GetValueOrDefault(), guid);
                else
                    Panels.OpenPanel(guid);
            }

            // IsLoaded is set before the event is raised, so a MainPanel created afterwards takes
            // the already-loaded path.
            IsLoaded = true;
            RaisePluginInitialized();
        }

        private void InitTestData()
        {
            // Builds a small linked sample: the deck and longitudinal refer to the section's Id,
            // and the compartment refers to all three, so each object is created after the ones it
            // points to.
            var plugin = LoadStationRhinoPlugIn.Instance;
            var section = new Core.Data.Surfaces.Section()
            {
                Position = 5,
                PositionType = GetUnitName(),
            };
            plugin.ProjectManager.CreateSection(section);

            var deck = new Core.Data.Surfaces.Deck()
            {
                Position = 5,
                Fore = section.Id
            };
            plugin.ProjectManager.CreateDeck(deck);

            var longitudinal = new Core.Data.Surfaces.Longitudinal()
            {
                Position = 2,
                Bottom = deck.Id,
                Fore = section.Id
            };
            plugin.ProjectManager.CreateLongitudinal(longitudinal);

            var compartment = new Core.Data.Compartment()
            {
                Fore = section.Id,
                Bottom = deck.Id,
                Starboard = longitudinal.Id
            };
            plugin.ProjectManager.CreateCompartment(compartment);
        }

        /// <summary>
        /// Creates each service and conduit only while it is still null, so it can run both from
        /// the idle tick and from ReadDocument. Services are built with the Project value of that
        /// moment, and ReadDocument follows this call with SetProject to hand them the loaded
        /// project.
        /// </summary>
        public void InitServices()
        {
            if (RhinoService == null)
                RhinoService = new RhinoService(RhinoDoc.ActiveDoc, this, Project);
            if (ProjectManager == null)
                ProjectManager = new ProjectManager(RhinoService, Project);

            // Removing each handler before adding it keeps exactly one subscription however often
            // InitServices runs.
            RhinoService.ObjectDeleted -= RhinoService_ObjectDeleted;
            RhinoService.ObjectDeleted += RhinoService_ObjectDeleted;
            ProjectManager.EnvelopeSelected -= ProjectManager_envelopeSelected;
            ProjectManager.EnvelopeSelected += ProjectManager_envelopeSelected;

            if (FrameScaleConduit == null)
                FrameScaleConduit = new FrameScaleConduit(ProjectManager);

            if (BoundingBoxGridDisplay == null)
                BoundingBoxGridDisplay = new BoundingBoxGridDisplayConduit();

            // Conduits are only switched on here, when the project has an envelope; turning them
            // off is left to DisableConduits.
            if (Instance.Project?.HasEnvelope ?? false)
            {
                FrameScaleConduit.Enabled = true;
                BoundingBoxGridDisplay.Enabled = true;
            }
        }

        /// <summary>
        /// Called by DeleteProject; the null checks cover a call made before InitServices has built
        /// the conduits.
        /// </summary>
        private void DisableConduits()
        {
            if (FrameScaleConduit != null) FrameScaleConduit.Enabled = false;
            if (BoundingBoxGridDisplay != null) BoundingBoxGridDisplay.Enabled = false;
        }

        /// <summary>
        /// Called when the document properties, such as the model units, are changed.
        /// </summary>
        private void RhinoDoc_DocumentPropertiesChanged(object sender, DocumentEventArgs e)
        {
            // Same rule as the scaling handler, without a scale factor: the event fires only when
            // the project reports a change.
            if (Project != null)
                if (Project.ChangeUnitSystem(e.Document.ModelUnitSystem))            
                    DocumentUnitsChanged?.Invoke(this, EventArgs.Empty);                        
        }

        /// <summary>
        /// Raised by ProjectManager when an envelope is chosen; the plug-in event goes out first,
        /// and MainPanel rebuilds its outline on it, then both conduits are turned on.
        /// </summary>
        private void ProjectManager_envelopeSelected(object sender, EventArgs e)
        {
            RaiseEnvelopeSelected();

            BoundingBoxGridDisplay.Enabled = true;
            FrameScaleConduit.Enabled = true;
        }

        public static LoadStationRhinoPlugIn Instance { get; private set; }

        protected override bool ShouldCallWriteDocument(FileWriteOptions options)
        {
            // Rhino always calls WriteDocument, even when there is no project, in which case
            // nothing is written.
            return true;
        }

        protected override void WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options)
        {
            if (Project != null)
            {
                // The dock bar that holds the panel right now is stored in the project settings
                // just before serialising, so the idle setup can reopen the panel there after the
                // file is read.
                var id = Panels.PanelDockBar(typeof(LoadStationPanelHost).GUID);
                Project.RhinoSettings.DockingPanelId = id;
                // The whole project is a single JSON string, which is exactly what ReadDocument
                // reads back.
                archive.WriteString(JsonConvert.SerializeObject(Project));
            }
        }

        internal OperationResult Regenerate(Core.Data.Base.RhinoMappedObject data) => ProjectManager.Regenerate(data);

        protected override void ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options)
        {
            string json = null;
            try
            {
                // If this read throws, json is still null, so the catch below shows no message.
                json = archive.ReadString();
                if (!string.IsNullOrEmpty(json))
                {
                    // ObjectCreationHandling.Replace makes Json.NET replace collections and
                    // objects that the constructors already created instead of adding to them, so
                    // default entries are not doubled on load.
                    Project = JsonConvert.DeserializeObject<LoadStationProject>(json,
                        new JsonSerializerSettings
                        {
                            ObjectCreationHandling = ObjectCreationHandling.Replace
                        });
                    // After loading, the default category list is set up, the services are created
                    // if needed, and both are pointed at the loaded project, since any services
                    // built earlier received an older Project value.
                    Project.Ship.InitDefaultCategoryList();
                    InitServices();
                    RhinoService.SetProject(Project);
                    ProjectManager.SetProject(Project);
                }
                else
                    InitProject();
            }
            catch (Exception ex)
            {
                // Stored project data that cannot be loaded is reported; a file without any is not.
                if (!string.IsNullOrEmpty(json))
                    MessageBox.Show("Error reading the Load Station project: " + ex.Message);
            }
        }

        /// <summary>
        /// Builds a project in the active document's units only when none exists, and returns the
        /// current project either way. RhinoService and ProjectManager must already exist, because
        /// both receive SetProject.
        /// </summary>
        public LoadStationProject InitProject()
        {
            if (Project == null)
            {
                Project = new LoadStationProject(RhinoDoc.ActiveDoc.ModelUnitSystem);
                Project.Ship.InitDefaultCategoryList();
                RhinoService.SetProject(Project);
                ProjectManager.SetProject(Project);
            }
            return Project;
        }

        /// <summary>
        /// AtStartup makes Rhino load the plug-in when it starts, so the constructor hooks its
        /// events then and not on first use.
        /// </summary>
        public override PlugInLoadTime LoadTime => PlugInLoadTime.AtStartup;

        /// <summary>
        /// Loading always succeeds here; the real setup waits for the first idle tick.
        /// </summary>
        protected override LoadReturnCode OnLoad(ref string errorMessage)
        {
            return LoadReturnCode.Success;
        }

        public event EventHandler EnvelopeSelected;

        public void RaiseEnvelopeSelected() => EnvelopeSelected?.Invoke(this, EventArgs.Empty);

        public event EventHandler PluginInitialized;

        public void RaisePluginInitialized() => PluginInitialized?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Raised by Logout and by DeleteProject; MainPanel answers it by going back to the splash
        /// screen.
        /// </summary>
        public event EventHandler UserLoggedOut;

        public void RaiseUserLoggedOut() => UserLoggedOut?.Invoke(this, EventArgs.Empty);

        private void RhinoService_ObjectDeleted(object sender, System.Guid e)
        {
            InvalidateObject(e);
        }

        /// <summary>
        /// Maps the deleted Rhino object's id to a project id. Objects the project does not know,
        /// where ConvertToId gives null, are ignored, and nothing happens without a project.
        /// </summary>
        private void InvalidateObject(System.Guid rhinoId)
        {
            if (Project == null)
                return;
            var id = Project.ConvertToId(rhinoId);
            if (id != null)
                ProjectManager.InvalidateObject(id.GetValueOrDefault());
        }

        #region Static Methods

        /// <summary>
        /// Gets the Display Name for Rhinos Model Unit System
        /// </summary>
        public static string GetUnitName() => RhinoDoc.ActiveDoc.GetUnitSystemName(true, false, false, true);

        /// <summary>
        /// UnitScale gives the factor from model units to meters, for example 2500 in millimeters ×
        /// 0.001 = 2.5 m.
        /// </summary>
        public static double ConvertToMeters(double value) => value * RhinoMath.UnitScale(RhinoDoc.ActiveDoc.ModelUnitSystem, UnitSystem.Meters);

        /// <summary>
        /// For the metric units from nanometers to gigameters, returns how many model units make
        /// one meter, for example 100 for centimeters and 0.001 for kilometers; every other case
        /// returns 1.0.
        /// </summary>
        public static double GetOneMeterInUnit()
        {
            switch (RhinoDoc.ActiveDoc.ModelUnitSystem)
            {
                case UnitSystem.None:
                    return 1.0;
                case UnitSystem.Millimeters:
                    return 1000.0;
                case UnitSystem.Centimeters:
                    return 100.0;
                case UnitSystem.Decimeters:
                    return 10.0;
                case UnitSystem.Meters:
                    return 1.0;
                case UnitSystem.Dekameters:
                    return 0.1;
                case UnitSystem.Hectometers:
                    return 0.01;
                case UnitSystem.Kilometers:
                    return 0.001;
                case UnitSystem.Megameters:
                    return 0.000001;
                case UnitSystem.Gigameters:
                    return 0.000000001;
                case UnitSystem.Microinches:
                    return 1.0;
                case UnitSystem.Mils:
                    return 1.0;
                case UnitSystem.Inches:
                    return 1.0;
                case UnitSystem.Feet:
                    return 1.0;
                case UnitSystem.Yards:
                    return 1.0;
                case UnitSystem.Miles:
                    return 1.0;
                case UnitSystem.PrinterPoints:
                    return 1.0;
                case UnitSystem.PrinterPicas:
                    return 1.0;
                case UnitSystem.NauticalMiles:
                    return 1.0;
                case UnitSystem.AstronomicalUnits:
                    return 1.0;
                case UnitSystem.LightYears:
                    return 1.0;
                case UnitSystem.Parsecs:
                    return 1.0;
                case UnitSystem.CustomUnits:
                    return 1.0;
                case UnitSystem.Unset:
                    return 1.0;
                case UnitSystem.Microns:
                    return 1000000.0;
                case UnitSystem.Angstroms:
                    return 10000000000.0;
                case UnitSystem.Nanometers:
                    return 1000000000.0;
            }
            return 1.0;
        }

        /// <summary>
        /// Meters and millimeters get fixed tolerances of 0.001 m and 0.1 mm; every other unit
        /// falls back to the document's absolute tolerance.
        /// </summary>
        public static double GetToleranceForUnit()
        {
            if (RhinoDoc.ActiveDoc.ModelUnitSystem == UnitSystem.Meters)
                return 0.001;
            else if (RhinoDoc.ActiveDoc.ModelUnitSystem == UnitSystem.Millimeters)
                return 0.1;
            else
                return RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
        }

        /// <summary>
        /// Millimeters are shown without decimals (F0), and every other unit uses meterFormat, so
        /// 2.5 with the default F3 prints 2.500. The test depends on GetUnitName's lower-cased
        /// abbreviation being exactly "mm".
        /// </summary>
        public static string GetFormatStringForUnit(string meterFormat = "F3") =>
            GetUnitName().ToLowerInvariant() == "mm" ?
            "F0" :
            meterFormat;

        internal string GetDocumentFileName() => RhinoDoc.ActiveDoc.Path;
        #endregion

        /// <summary>
        /// Login data lives in the plug-in's persistent settings under the keys "email" and "jwt";
        /// SplashScreen writes both after a login and reads the token when it loads.
        /// </summary>
        public void SetEmail(string value) => Settings.SetString("email", value);
        public void SetJwt(string value) => Settings.SetString("jwt", value);
        public string GetJwt() { Settings.TryGetString("jwt", out string v); return v; }
        public string GetEmail() { Settings.TryGetString("email", out string v); return v; }
        /// <summary>
        /// Each delete removes the key both as a child node and as a plain item of the settings.
        /// </summary>
        public void DeleteEmail()
        {
            Settings.DeleteChild("email");
            Settings.DeleteItem("email");
        }
        public void DeleteJwt()
        {
            Settings.DeleteChild("jwt");
            Settings.DeleteItem("jwt");
        }

        /// <summary>
        /// License data is stored as a JSON string; GetLicenseInfo turns it back into a
        /// LicenseResponse and returns null when no string comes back.
        /// </summary>
        public void SetLicenseInfo(Views.LicenseResponse licenseResponse) => Settings.SetString("license-info", JsonConvert.SerializeObject(licenseResponse));
        public Views.LicenseResponse GetLicenseInfo()
        {
            Settings.TryGetString("license-info", out string v);
            if (v is not null)
                return JsonConvert.DeserializeObject<Views.LicenseResponse>(v);
            return null;
        }
        public void DeleteLicenseInfo()
        {
            Settings.DeleteChild("license-info");
            Settings.DeleteItem("license-info");
        }

        /// <summary>
        /// Token, email and license data are all cleared before UserLoggedOut is raised, so the
        /// splash screen that MainPanel then shows finds no token and asks for a login.
        /// </summary>
        internal void Logout()
        {
            DeleteJwt();
            DeleteEmail();
            DeleteLicenseInfo();
            RaiseUserLoggedOut();
        }

        /// <summary>
        /// Unlocks the envelope and drops the project, so that InitProject, which builds only when
        /// Project is null, makes a fresh one in the current units. The conduits that InitServices
        /// turned on for the old envelope are then switched off.
        /// </summary>
        internal void DeleteProject()
        {
            RhinoService.UnlockEnvelop();
            Project = null;
            this.InitProject();
            this.DisableConduits();
            RaiseUserLoggedOut(); //for reloading the page
        }
    }
}
