/*
 * Edits the parameters of an envelope's hydrostatic table and computes the table. The constructor
 * copies a stored or default table into editable properties, scaling lengths into model units. The
 * Calculate command runs CalculateCalibration on a background task, which makes sure the envelope
 * has a mesh and builds a temporary project holding the ship length and the envelope as a
 * compartment. It then converts the inputs back to metres, validates them and calculates. A
 * successful result replaces the table on both this view model and the envelope and refreshes
 * Rows; validation errors and exceptions are shown as error messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Eto.Forms;
using LoadStation.Core.NetStandard.ProjectModels;
using GarroVan.Core.Data;
using GarroVan.Core.Data.Surfaces;
using GarroVan.PlugIn.Export;
using MgLoadCore;
using MgLoadCore.DataModels;
using MgLoadCore.ProjectModels;
using Rhino.Geometry;
using HydrostaticTable = LoadStation.Core.NetStandard.ProjectModels.HydrostaticTable;
using Compartment = MgLoadCore.DataModels.Compartment;

namespace GarroVan.PlugIn.Views.EnvelopeInfo
{
    public class EnvelopeInfoViewViewModel : LoadStationWindowBaseViewModel
    {
        public EnvelopeInfoViewViewModel(Envelope envelope, ProjectManager projectManager, RhinoService rhinoService)
        {
            this.envelope = envelope;
            this.projectManager = projectManager;
            this.rhinoService = rhinoService;
            // A table stored on the envelope is reused; otherwise defaults span from zero to the
            // top of the hull bounds (zero while the hull has no mesh yet), stepping 0.1 m.
            // Tables are kept in metres.
            var hydrostaticTable = envelope.HydrostaticTable;
            if (hydrostaticTable != null)
                HydrostaticTable = hydrostaticTable;
            else
                HydrostaticTable = new HydrostaticTable
                {
                    DraughtFrom = 0,
                    DraughtTo = envelope.Geometry?.Bounds.MaxZ ?? 0,
                    WaterDensity = 1.025,
                    DraughtStep = 0.1
                };

            // The editable fields are copied once here, in model units, so edits in the view do
            // not touch the stored table until a calculation succeeds.
            var oneMeter = 1 / LoadStationRhinoPlugIn.ConvertToMeters(1);
            // For example, if ConvertToMeters(1) is 0.001, oneMeter is 1000 and a stored 2 m
            // draught shows as 2000; heel and water density are not lengths and are copied
            // unscaled.
            _trim = HydrostaticTable.Trim * oneMeter;
            _heel = HydrostaticTable.Heel;
            _waterDensity = HydrostaticTable.WaterDensity;
            _draughtFrom = HydrostaticTable.DraughtFrom * oneMeter;
            _draughtTo = HydrostaticTable.DraughtTo * oneMeter;
            _draughtStep = HydrostaticTable.DraughtStep * oneMeter;
            _draughtsAreExtreme = HydrostaticTable.DraughtsAreExtreme;
        }

        private readonly Envelope envelope;
        private readonly ProjectManager projectManager;
        private readonly RhinoService rhinoService;

        private double _trim;
        public double Trim { get => _trim; set { _trim = value; RaisePropertyChanged(nameof(Trim)); } }
        private double _heel;

        public double Heel { get => _heel; set { _heel = value; RaisePropertyChanged(nameof(Heel)); } }

        private double _waterDensity;

        public double WaterDensity
        { get => _waterDensity; set { _waterDensity = value; RaisePropertyChanged(nameof(WaterDensity)); } }

        private double _draughtFrom;

        public double DraughtFrom
        { get => _draughtFrom; set { _draughtFrom = value; RaisePropertyChanged(nameof(DraughtFrom)); } }

        private double _draughtTo;

        public double DraughtTo
        { get => _draughtTo; set { _draughtTo = value; RaisePropertyChanged(nameof(DraughtTo)); } }

        private double _draughtStep;

        public double DraughtStep
        { get => _draughtStep; set { _draughtStep = value; RaisePropertyChanged(nameof(DraughtStep)); } }

        private bool _draughtsAreExtreme;

        public bool DraughtsAreExtreme
        { get => _draughtsAreExtreme; set { _draughtsAreExtreme = value; RaisePropertyChanged(nameof(DraughtsAreExtreme)); } }

        /// <summary>
        /// Replaced by each successful calculation without its own change notification; views see
        /// the new values through Rows.
        /// </summary>
        public HydrostaticTable HydrostaticTable { get; set; }
        public TankCalibration TankCalibration { get; set; }
        /// <summary>
        /// Null whenever HydrostaticTable is null.
        /// </summary>
        public List<Hydrostatic> Rows => HydrostaticTable?.Rows;

        /// <summary>
        /// Runs on a worker thread via Calculate. It reads the editable properties at that moment
        /// and leaves the stored table untouched unless validation passes.
        /// </summary>
        public void CalculateCalibration()
        {
            if (envelope.Geometry == null)
            {
                if (envelope is not null)
                {
                    // When the envelope has no mesh, one is extracted and attached; if extraction
                    // fails, Geometry stays null.
                    var meshExporter = new MeshExporter(projectManager, rhinoService);
                    var meshResult = meshExporter.ExtractMesh(envelope);
                    if (meshResult.Success)
                        envelope.SetGeometry(meshResult.Mesh);
                }
                else
                    return;
            }

            var project = new MgProject();
            // A zero or negative length between perpendiculars falls back to the envelope's X
            // extent, so the calculation always has a positive ship length, in metres.
            var lbp = projectManager.GetShip().Dimensions.LengthBetweenPerpendiculars;
            project.SetShip(new Ship
            {
                LBP = lbp > 0 ? LoadStationRhinoPlugIn.ConvertToMeters(lbp) : envelope.Geometry.Bounds.SizeX,
                Envelop = new Compartment
                {
                    ID = "tempComp",
                    Indices = envelope.Indices,
                    Positions = envelope.Positions,
                    Perm = 100
                }
            });

            // A fresh table is filled from the inputs converted back to metres, with heel and
            // density as entered.
            var hydrostatic = new HydrostaticTable();
            hydrostatic.DraughtFrom = LoadStationRhinoPlugIn.ConvertToMeters(DraughtFrom);
            hydrostatic.DraughtTo = LoadStationRhinoPlugIn.ConvertToMeters(DraughtTo);
            hydrostatic.DraughtStep = LoadStationRhinoPlugIn.ConvertToMeters(DraughtStep);
            hydrostatic.Trim = LoadStationRhinoPlugIn.ConvertToMeters(Trim);
            hydrostatic.Heel = Heel;
            hydrostatic.WaterDensity = WaterDensity;
            hydrostatic.DraughtsAreExtreme = DraughtsAreExtreme;

            // All validation messages are shown together, one per line, and nothing is calculated
            // or stored.
            var validationErrors = hydrostatic.Validate();
            if (validationErrors.Any())
            {
                RaiseShowErrorMessage(string.Join(Environment.NewLine, validationErrors));
                return;
            }

            // The same table instance is stored on the view model and on the envelope, so the next
            // constructor for this envelope reuses it.
            hydrostatic.Calculate(project);
            HydrostaticTable = hydrostatic;
            envelope.HydrostaticTable = hydrostatic;
            RaisePropertyChanged(nameof(Rows));
        }

        private RelayCommand calculate;
        public RelayCommand Calculate
        {
            get
            {
                calculate ??= new RelayCommand(async () =>
                {
                    RaiseShowProgress("Calculating...");
                    // The calculation runs off the UI thread; the property change it raises there
                    // relies on the binding layer to marshal it. A failure is shown as an error and
                    // the progress is still hidden.
                    try
                    {
                        await Task.Run(() => { CalculateCalibration(); });
                    }
                    catch (Exception ex)
                    {
                        RaiseShowErrorMessage(ex.Message);
                    }

                    // The one-second wait runs after success or failure alike, keeping the
                    // progress indicator up at least that long after the work ends.
                    await Task.Delay(1000);
                    RaiseHideProgress();
                });

                return calculate;
            }
        }

        /// <summary>
        /// Unit name and number format for labelling the length fields, which are shown in model
        /// units.
        /// </summary>
        public string UnitText => LoadStationRhinoPlugIn.GetUnitName();
        public string UnitStringFormat => LoadStationRhinoPlugIn.GetFormatStringForUnit();
    }
}
