/*
 * Lets the user edit an open surface's corrugation and preview the corrugated outline in a 2D
 * OxyPlot chart. The dimension, offset, angle and direction properties read and write the
 * surface's CorrugationDefinition directly, so edits take effect on the surface at once with no
 * separate save step. Toggling IsCorrugated or running Generate raises Generated for subscribers.
 * Generate, and switching Show3dPreview off, rebuild the plot: the corrugator runs on the surface,
 * its corrugated polyline is traced, and the envelope extents and the surface's own and
 * neighbouring positions are overlaid. Show3dPreview raises Set3dViewVisibility so the view can
 * swap between the 3D and 2D previews.
 */
using GarroVan.Core.Data;
using GarroVan.Core.Data.Surfaces;
using GarroVan.PlugIn.RhinoHelpers;
using Eto.Forms;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using Rhino.UI;
using System.Collections.Generic;
using System.Linq;
using GarroVan.PlugIn.XamlConverters;
using VerticalAlignment = OxyPlot.VerticalAlignment;

namespace GarroVan.PlugIn.Views.CorrugationView
{
    public class CorrugationViewModel : ViewModel
    {
        /// <summary>
        /// Raised after IsCorrugated changes and at the start of each Generate run, before the 2D
        /// plot is rebuilt.
        /// </summary>
        public event System.EventHandler Generated;
        public void OnGenerated()
        {
            Generated?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Carries the new Show3dPreview value; it fires before the plot is rebuilt and before that
        /// property's change is raised.
        /// </summary>
        public event System.EventHandler<bool> Set3dViewVisibility;

        private void OnSet3dViewVisibility(bool visible)
        {
            Set3dViewVisibility?.Invoke(this, visible);
        }

        /// <summary>
        /// The surface being edited. Every dimension property below passes through to its
        /// CorrugationDefinition and raises no property change of its own, so bound fields show new
        /// values only when the view reads them again.
        /// </summary>
        private OpenSurface surface;
        private ProjectManager projectManager;
        private IObjectRepo objectRepo;

        /// <summary>
        /// Width is read from the cross-axis dimension and Length from the main-axis one. For any
        /// surface other than a Section, the preview's vertical axis spans plus and minus 0.6 times
        /// Width, so a Width of 2 gives -1.2 to 1.2.
        /// </summary>
        public double Width
        {
            get => surface.CorrugationDefinition.CrossAxisDimension; // we switch the direction......
            set => surface.CorrugationDefinition.CrossAxisDimension = value;
        }

        public double Length
        {
            get => surface.CorrugationDefinition.MainAxisDimension;
            set => surface.CorrugationDefinition.MainAxisDimension = value;
        }

        public double Angle
        {
            get => surface.CorrugationDefinition.Angle;
            set => surface.CorrugationDefinition.Angle = value;
        }

        public double MainAxisOffset
        {
            get => surface.CorrugationDefinition.MainAxisOffset;
            set => surface.CorrugationDefinition.MainAxisOffset = value;
        }

        public double CrossAxisOffset
        {
            get => surface.CorrugationDefinition.CrossAxisOffset;
            set => surface.CorrugationDefinition.CrossAxisOffset = value;
        }

        public double CornerRadius
        {
            get => surface.CorrugationDefinition.CornerRadius;
            set => surface.CorrugationDefinition.CornerRadius = value;
        }

        /// <summary>
        /// An uncorrugated surface gets a fresh definition sized from one metre in model units,
        /// replacing any definition it held. Show3dPreview starts true, and the plot is rebuilt
        /// only when that flag turns false, so no plot model exists until Generate runs or the
        /// preview is switched to 2D.
        /// </summary>
        public CorrugationViewModel(ProjectManager projectManager, OpenSurface surface)
        {
            this.projectManager = projectManager;
            this.surface = surface;
            objectRepo = projectManager.GetObjectRepo();
            if (!IsCorrugated) this.surface.CorrugationDefinition =
                new CorrugationDefinition(LoadStationRhinoPlugIn.GetOneMeterInUnit());

            Show3dPreview = true;
        }

        public string DistanceUnitName => LoadStationRhinoPlugIn.GetUnitName();

        /// <summary>
        /// The setter also notifies ShowOverlay, since that value is derived from this flag, then
        /// raises Generated so subscribers react to the switch.
        /// </summary>
        public bool IsCorrugated
        {
            get => surface.IsCorrugated;
            set
            {
                surface.IsCorrugated = value;
                RaisePropertyChanged(nameof(IsCorrugated));
                RaisePropertyChanged(nameof(ShowOverlay));
                OnGenerated();
            }
        }

        private bool show3dPreview;

        /// <summary>
        /// Setting false rebuilds the 2D plot before notifying; setting true leaves the last plot
        /// model in place.
        /// </summary>
        public bool Show3dPreview
        {
            get => show3dPreview;
            set
            {
                show3dPreview = value;
                OnSet3dViewVisibility(value);
                if (!show3dPreview)
                {
                    RefreshCorrugatePreviewPlotModel();
                }

                RaisePropertyChanged(nameof(Show3dPreview));
            }
        }

        public bool ShowOverlay => !IsCorrugated;

        private PlotModel corrugatePreviewPlotModel;

        public PlotModel CorrugatePreviewPlotModel
        {
            get => corrugatePreviewPlotModel;
            set
            {
                corrugatePreviewPlotModel = value;
                RaisePropertyChanged(nameof(CorrugatePreviewPlotModel));
            }
        }

        private List<EnumWrapper<CorrugateDirection>> corrugateDirections;

        /// <summary>
        /// Built once on first read and cached; Normal and Reversed are always present.
        /// </summary>
        public List<EnumWrapper<CorrugateDirection>> CorrugateDirections
        {
            get
            {
                if (corrugateDirections is null)
                {
                    corrugateDirections = new List<EnumWrapper<CorrugateDirection>>
                    {
                        EnumWrapper<CorrugateDirection>.Create(GarroVan.Core.Data.CorrugateDirection.Normal),
                        EnumWrapper<CorrugateDirection>.Create(GarroVan.Core.Data.CorrugateDirection.Reversed),
                    };
                    // Only sections offer the CenterLine direction.
                    if (surface is Section)
                        corrugateDirections.Add(EnumWrapper<CorrugateDirection>.Create(GarroVan.Core.Data.CorrugateDirection.CenterLine));
                }

                return corrugateDirections;
            }
        }

        /// <summary>
        /// Each read wraps the current enum value in a new EnumWrapper; the setter stores only the
        /// wrapped Value and raises no property change.
        /// </summary>
        public EnumWrapper<CorrugateDirection> CorrugateDirection
        {
            get => EnumWrapper<CorrugateDirection>.Create(surface.CorrugationDefinition.CorrugateDirection);
            set => surface.CorrugationDefinition.CorrugateDirection = value.Value;
        }

        private RelayCommand generate;
        /// <summary>
        /// Created on first access and reused. It raises Generated before rebuilding the plot, so
        /// subscribers see the event before this model's corrugator runs.
        /// </summary>
        public RelayCommand Generate
        {
            get
            {
                generate ??= new RelayCommand(() =>
                {
                    OnGenerated();
                    RefreshCorrugatePreviewPlotModel();
                });

                return generate;
            }
        }

        /// <summary>
        /// Builds a complete new PlotModel and assigns it only at the end, so the bound view never
        /// sees a half-filled model; each call also regenerates the surface's corrugation.
        /// </summary>
        public void RefreshCorrugatePreviewPlotModel()
        {
            var plotModel = new PlotModel();
            plotModel.PlotType = PlotType.Cartesian;
            plotModel.PlotAreaBorderColor = OxyColors.Transparent;

            // The corrugator's StartPoint, read after generation, is drawn below as the reference
            // point.
            var corrugator = new Corrugator(projectManager, objectRepo);
            corrugator.GenerateCorrugationV2(surface);

            BoundryCreator boundryCreator = new BoundryCreator(LoadStationRhinoPlugIn.Instance.RhinoService, objectRepo);
            // The corrugated outline as a polyline whose points supply both the line series and
            // the horizontal axis range.
            var items = boundryCreator.GetCorrugatedPolyline(surface, LoadStationRhinoPlugIn.GetOneMeterInUnit()).ToPolyline();

            plotModel.Annotations.Add(new PointAnnotation {
                X = corrugator.StartPoint.X, Y = corrugator.StartPoint.Y, Fill = OxyColors.DarkGreen, Size = 4, Text = "Ref Point." });

            plotModel.Series.Add(new LineSeries
            {
                ItemsSource = items, Color = OxyColors.Black, DataFieldX = "X", DataFieldY = "Y", StrokeThickness = 2
            });

            var extentsX = projectManager.GetEnvelopExtentsX();
            var extentsY = projectManager.GetEnvelopExtentsY();

            // Sections take their vertical range from the envelope's Y extents scaled by 1.1, with
            // Item1 as the top and Item2 as the bottom; for example, extents of 5 and -5 give an
            // axis from -5.5 to 5.5.
            var max = surface is Section ? extentsY.Item1 * 1.1 : Width * 0.6;
            var min = surface is Section ? extentsY.Item2 * 1.1 : -Width * 0.6;
            plotModel.Axes.Add(new LinearAxis
            {
                Position = AxisPosition.Left, Maximum = max, Minimum = min,
                IsAxisVisible = true, AxislineStyle = LineStyle.Solid, AxislineThickness = 1,
                IsZoomEnabled = true, IsPanEnabled = true,FontSize = 10, PositionAtZeroCrossing =  true
            });

            // Max and Min throw InvalidOperationException if the polyline has no points.
            var xMax = items.Max(c => c.X);
            var xMin = items.Min(c => c.X);

            // Both margins are ten percent of xMax: with xMin 0 and xMax 10, the axis runs from -1
            // to 11.
            plotModel.Axes.Add(new LinearAxis
            {
                Position = AxisPosition.Bottom, IsZoomEnabled = true, IsPanEnabled = true,
                IsAxisVisible = true, Maximum = xMax + xMax * 0.1, Minimum = xMin - xMax * 0.1, FontSize = 10,
                AxislineStyle = LineStyle.Solid, AxislineThickness = 1,  PositionAtZeroCrossing = true
            });

            // Add the lines to the plot model
            plotModel.Annotations.Add(new LineAnnotation
            {
                Type = LineAnnotationType.Vertical, TextVerticalAlignment = VerticalAlignment.Top, X = extentsX.Item1,
                LineStyle = LineStyle.Dash, Text = "Envelope", Color = OxyColors.Gray, StrokeThickness = 2
            });

            plotModel.Annotations.Add(new LineAnnotation
            {
                Type = LineAnnotationType.Vertical, TextVerticalAlignment = VerticalAlignment.Top, X = extentsX.Item2,
                LineStyle = LineStyle.Dash, Text = "Envelope", Color = OxyColors.Gray, StrokeThickness = 2
            });

            // The two horizontal lines mark the Y extents, as the two vertical ones mark the X
            // extents, so the outline can be judged against the envelope.
            plotModel.Annotations.Add(new LineAnnotation
            {
                Type = LineAnnotationType.Horizontal, TextVerticalAlignment = VerticalAlignment.Top, Y = extentsY.Item2,
                LineStyle = LineStyle.Dash, Text = "Envelope", Color = OxyColors.Gray, StrokeThickness = 2
            });

            plotModel.Annotations.Add(new LineAnnotation
            {
                Type = LineAnnotationType.Horizontal, TextVerticalAlignment = VerticalAlignment.Top, Y = extentsY.Item1,
                LineStyle = LineStyle.Dash, Text = "Envelope", Color = OxyColors.Gray, StrokeThickness = 2
            });
            
            
            // A Section is drawn as a red vertical line at its X position and a Longitudinal as a
            // horizontal one at its Y position; a missing position is drawn at 0.
            if (surface is Section)
                plotModel.Annotations.Add(new LineAnnotation
                {
                    Type = LineAnnotationType.Vertical, TextVerticalAlignment = VerticalAlignment.Top,
                    X = surface.Position.GetValueOrDefault(), FontSize = 12,
                    LineStyle = LineStyle.Dash, Text = surface.Title, Color = OxyColors.Red, StrokeThickness = 2
                });
            else if (surface is Longitudinal)
                plotModel.Annotations.Add(new LineAnnotation
                {
                    Type = LineAnnotationType.Horizontal, TextVerticalAlignment = VerticalAlignment.Top,
                    Y = surface.Position.GetValueOrDefault(), FontSize = 12,
                    LineStyle = LineStyle.Dash, Text = surface.Title, Color = OxyColors.Red, StrokeThickness = 2
                });

            // The neighbouring Aft and Fore sections are looked up in the repository and shown as
            // red vertical lines at their positions.
            if (surface.Aft.HasValue)
            {
                var obj = objectRepo.GetObject<Section>(surface.Aft);
                plotModel.Annotations.Add(new LineAnnotation
                {
                    Type = LineAnnotationType.Vertical, TextVerticalAlignment = VerticalAlignment.Top,
                    X = obj.Position.GetValueOrDefault(), FontSize = 12,
                    LineStyle = LineStyle.Dash, Text = obj.Title, Color = OxyColors.Red, StrokeThickness = 2
                });
            }
            
            if (surface.Fore.HasValue)
            {
                var obj = objectRepo.GetObject<Section>(surface.Fore);
                plotModel.Annotations.Add(new LineAnnotation
                {
                    Type = LineAnnotationType.Vertical, TextVerticalAlignment = VerticalAlignment.Top,
                    X = obj.Position.GetValueOrDefault(), FontSize = 12,
                    LineStyle = LineStyle.Dash, Text = obj.Title, Color = OxyColors.Red, StrokeThickness = 2
                });
            }
            
            // Port and Starboard neighbours are Longitudinals, shown as green horizontal lines so
            // they stand apart from the red sections.
            if(surface.Port.HasValue)
            {
                var obj = objectRepo.GetObject<Longitudinal>(surface.Port);
                plotModel.Annotations.Add(new LineAnnotation
                {
                    Type = LineAnnotationType.Horizontal, TextVerticalAlignment = VerticalAlignment.Top,
                    Y = obj.Position.GetValueOrDefault(), FontSize = 12,
                    LineStyle = LineStyle.Dash, Text = obj.Title, Color = OxyColors.Green, StrokeThickness = 2
                });
            }
            
            if(surface.Starboard.HasValue)
            {
                var obj = objectRepo.GetObject<Longitudinal>(surface.Starboard);
                plotModel.Annotations.Add(new LineAnnotation
                {
                    Type = LineAnnotationType.Horizontal, TextVerticalAlignment = VerticalAlignment.Top,
                    Y = obj.Position.GetValueOrDefault(), FontSize = 12,
                    LineStyle = LineStyle.Dash, Text = obj.Title, Color = OxyColors.Green, StrokeThickness = 2
                });
            }


            // Set the PlotModel in the ViewModel
            CorrugatePreviewPlotModel = plotModel;
        }

        /// <summary>
        /// Gives the same unit name as DistanceUnitName; UnitStringFormat gives the matching number
        /// format.
        /// </summary>
        public string UnitText => LoadStationRhinoPlugIn.GetUnitName();
        public string UnitStringFormat => LoadStationRhinoPlugIn.GetFormatStringForUnit();
    }
}
