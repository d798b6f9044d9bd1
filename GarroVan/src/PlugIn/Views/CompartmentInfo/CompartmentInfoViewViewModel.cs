/*
 * Calculate shows progress, then runs CalculateCalibration on a worker thread. That method first
 * gives the compartment a mesh if it has none. It builds a one-compartment ship project and runs a
 * new table over the entered sounding range. The result is stored on both the compartment and this
 * view model, and Rows is re-read by the view. Changing an input does not recompute anything until
 * Calculate runs again.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GarroVan.Core.Data;
using System.Runtime.CompilerServices;
using Eto.Forms;
using MgLoadCore.ProjectModels;
using MgLoadCore;
using System.Windows.Controls;

namespace GarroVan.PlugIn.Views.CompartmentInfo
{
    /// <summary>
    /// Edits and computes the sounding calibration table of one compartment. Trim and sounding
    /// values are held in display units and the table in metres.
    /// </summary>
    public class CompartmentInfoViewViewModel : LoadStationWindowBaseViewModel
    {
        private readonly Compartment compartment;
        private readonly ProjectManager projectManager;
        private readonly RhinoService rhinoService;


        private double _trim;
        private double _heel;
        private double _waterDensity;
        private double _soundingFrom;
        private double _soundingTo;
        private double _soundingStep;

        private RelayCommand? calculate;

        public CompartmentInfoViewViewModel(Compartment compartment, ProjectManager projectManager, RhinoService rhinoService)
        {
            this.compartment = compartment;
            this.projectManager = projectManager;
            this.rhinoService = rhinoService;

            var table = compartment.TankCalibration;

            if (table != null)
            {
                TankCalibration = table;
            }
            else
            {
                // Default table covers the full height of the compartment in steps of one tenth of
                // a metre; for example, a 12 m tall tank in millimetres shows an end of 12000 and a
                // step of 100. The end is zero while the compartment has no mesh yet.
                TankCalibration = new TankCalibration
                {
                    CompartmentId = compartment.CompartmentId,
                    Heel = 0.0,
                    Trim = 0.0,
                    SoundingStart = 0.0,
                    SoundingEnd = compartment.Geometry?.Bounds.SizeZ ?? 0,
                    SoundingStep = 0.1
                };
            }

            // oneMeter is the number of model units per metre. For example, millimetres give
            // ConvertToMeters(1) = 0.001 and oneMeter = 1000.
            var oneMeter = 1 / LoadStationRhinoPlugIn.ConvertToMeters(1);
            _trim = TankCalibration.Trim * oneMeter;
            // Heel is copied without unit scaling, and it is passed back the same way in
            // CalculateCalibration.
            _heel = TankCalibration.Heel;
            _soundingFrom = TankCalibration.SoundingStart * oneMeter;
            _soundingTo = TankCalibration.SoundingEnd * oneMeter;
            _soundingStep = TankCalibration.SoundingStep * oneMeter;
        }


      
        public double Trim
        {
            get => _trim;
            set
            {
                _trim = value;
                RaisePropertyChanged(nameof(Trim));
            }
        }

        public double Heel
        {
            get => _heel;
            set
            {
                _heel = value;
                RaisePropertyChanged(nameof(Heel));
            }
        }

        public double WaterDensity
        {
            get => _waterDensity;
            set
            {
                _waterDensity = value;
                RaisePropertyChanged(nameof(WaterDensity));
            }
        }

        public double SoundingFrom
        {
            get => _soundingFrom;
            set
            {
                _soundingFrom = value;
                RaisePropertyChanged(nameof(SoundingFrom));
            }
        }

        public double SoundingTo
        {
            get => _soundingTo;
            set
            {
                _soundingTo = value;
                RaisePropertyChanged(nameof(SoundingTo));
            }
        }

        public double SoundingStep
        {
            get => _soundingStep;
            set
            {
                _soundingStep = value;
                RaisePropertyChanged(nameof(SoundingStep));
            }
        }

        public TankCalibration TankCalibration { get; set; }






        /// <summary>
        /// With no table, a fresh empty list is returned on each read.
        /// </summary>
        public List<TankCalibrationRow> Rows => TankCalibration?.Rows ?? new();



        public void CalculateCalibration()
        {
            // A compartment without geometry gets a mesh extracted from the document first. If
            // extraction fails, the calculation continues with the compartment as it is.
            if (compartment.Geometry == null)
            {
                Export.MeshExporter meshExporter = new(projectManager, rhinoService);
                var result = meshExporter.ExtractMesh(compartment);

                if (result.Success)
                {
                    compartment.SetGeometry(result.Mesh);
                }
            }


            // Make a project
            MgProject p = new MgProject();

            // Make a ship
            double lbp = projectManager.GetShip().Dimensions.LengthBetweenPerpendiculars;
            double gmbboxLength = projectManager.GetEnvelopeBoundingBox().Max.X - projectManager.GetEnvelopeBoundingBox().Min.X;


            // Falls back to the envelope bounding box length along X when no positive LBP is set;
            // both are in model units and the ship takes metres.
            p.SetShip(new()
            {
                LBP = LoadStationRhinoPlugIn.ConvertToMeters(lbp > 0 ? lbp : gmbboxLength),
                CompartmentList = new List<MgLoadCore.DataModels.Compartment>
                {
                    new()
                    {
                        // The id only links this temporary compartment to the table below, which
                        // uses the same id.
                        ID = "tempComp",
                        Indices = compartment.Indices,
                        Positions = compartment.Positions,
                        Perm = 100.0
                    }
                }
            });


            TankCalibration tankCalibration = new();
            tankCalibration.CompartmentId = "tempComp";
            // Converts the inputs back from display units to metres. In millimetres, a step of 100
            // becomes 0.1 and an end of 12000 becomes 12.
            tankCalibration.SoundingStep = LoadStationRhinoPlugIn.ConvertToMeters(SoundingStep);
            tankCalibration.SoundingStart = LoadStationRhinoPlugIn.ConvertToMeters(SoundingFrom);
            tankCalibration.SoundingEnd = LoadStationRhinoPlugIn.ConvertToMeters(SoundingTo);
            tankCalibration.Trim = LoadStationRhinoPlugIn.ConvertToMeters(Trim);
            tankCalibration.Heel = Heel;

            // The table is computed against the project p, which holds only the temporary
            // compartment.
            tankCalibration.Calculate(p);

            compartment.TankCalibration = tankCalibration;
            TankCalibration = tankCalibration;

            // TankCalibration raises no change of its own, so Rows is announced explicitly to
            // refresh the table in the view.
            RaisePropertyChanged(nameof(Rows));


        }


        public RelayCommand Calculate => calculate ??= new RelayCommand(async () =>
        {

            RaiseShowProgress("Calculating...");
            // A failure is shown as an error and the progress is still hidden.
            try
            {
                // Task.Run keeps the mesh extraction and the calculation off the UI thread. An
                // exception is rethrown at the await.
                await Task.Run(() =>
                {
                    CalculateCalibration();
                });
            }
            catch (Exception ex)
            {
                RaiseShowErrorMessage(ex.Message);
            }

           
            // The delay gives the progress dialog time to open, so the view's IsOpen check finds
            // it and closes it. False keeps the window open.
            await Task.Delay(1000);
            RaiseHideProgress(false);

        });

        public string UnitText => LoadStationRhinoPlugIn.GetUnitName();

        public string UnitStringFormat => LoadStationRhinoPlugIn.GetFormatStringForUnit("F3");
    }
}
