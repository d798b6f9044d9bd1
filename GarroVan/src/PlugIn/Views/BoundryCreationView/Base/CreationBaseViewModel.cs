/*
 * Backs the editor windows for open surfaces. Each property reads and writes the cloned surface
 * held in boundrySurface, and position changes raise Refresh3dView so the viewport can redraw. The
 * boundary selection, corrugation and contour child view models are built on first read around
 * that same clone, and their events are passed on to the window. CreateOrUpdate runs Validate,
 * copies the contour list and custom object id into the clone, shows progress, awaits the
 * subclass's CreateOrUpdateCallback and shows an error message if it reports failure. Subclasses
 * supply the labels, position limits and the callback; FrameViewModel is the display item for one
 * frame.
 */
using GarroVan.Core;
using GarroVan.Core.Data;
using GarroVan.PlugIn.CustomControls;
using GarroVan.PlugIn.Views.ContourView;
using GarroVan.PlugIn.Views.CorrugationView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using GarroVan.Core.Data.Surfaces;

namespace GarroVan.PlugIn.Views.BoundryCreationView.Base
{
    /// <summary>
    /// Shared state and commands for the section, longitudinal and deck editors. All edits go to a deep
    /// clone of the surface, so the caller's object stays unchanged until the create or update
    /// callback runs.
    /// </summary>
    public abstract class CreationBaseViewModel : LoadStationWindowBaseViewModel
    {
        /// <summary>
        /// The cloned surface; every property here and every child view model works on this one
        /// instance, and subclasses cast it to their own surface type in their callback.
        /// </summary>
        protected OpenSurface boundrySurface;
        protected ProjectManager projectManager;
        private BoundrySelectionViewModel boundrySelectionViewModel;
        private CorrugationViewModel corrugationViewModel;
        private ContourViewModel contourViewModel;
        /// <summary>
        /// Built on first read of Contours; the ObservableCollection copies the items, so adding or
        /// removing here does not change the surface's own list.
        /// </summary>
        private ObservableCollection<Contour> contours;
        /// <summary>
        /// Rebuilt for each selected contour; because it is a copy of that contour's Details,
        /// ContourDetails_CollectionChanged mirrors adds and removes back into the contour.
        /// </summary>
        private ObservableCollection<OffsetPoint> contourDetails;
        private Eto.Forms.RelayCommand create;
        private Contour selectedContour;
        private Eto.Forms.RelayCommand addContour;
        private Eto.Forms.RelayCommand<Contour> deleteContour;
        private Eto.Forms.RelayCommand addContourDetail;
        private Eto.Forms.RelayCommand<OffsetPoint> deleteContourDetail;
        private Eto.Forms.RelayCommand cancel;
        private FrameViewModel selectedFrame;
        /// <summary>
        /// Radio button state for the two creation methods, first set from whether the surface
        /// already has a custom object id.
        /// </summary>
        private bool fromPlaneCreationMethodSelected;
        private bool customSurfaceCreationMethodSelected;
        private Eto.Forms.RelayCommand<string> pickCustomObjectAsBoundry;

        public CreationBaseViewModel(ProjectManager projectManager, OpenSurface boundrySurface)
        {
            this.boundrySurface = boundrySurface.DeepClone();
            this.projectManager = projectManager;
            // Each frame pair becomes a FrameViewModel, with the key as frame number and the value
            // as its x position.
            this.Frames = projectManager.GetFrames().Select((kvp) => new FrameViewModel(kvp.Key, kvp.Value, LoadStationRhinoPlugIn.GetUnitName())).ToList();
            // Exactly one flag starts true. The FromPlane setter clears CustomObjectId when true,
            // but that only happens here when the id is already null, so nothing is lost.
            this.FromPlaneCreationMethodSelected = !boundrySurface.CustomObjectId.HasValue;
            this.CustomSurfaceCreationMethodSelected = boundrySurface.CustomObjectId.HasValue;
        }

        public abstract string SurfaceType { get; }
        public abstract string TitleLabelText { get; }
        public abstract string PositionAxisText { get; }
        public abstract string ContourPositionColumHeader { get; }
        public abstract string ContourOffsetColumnHeader { get; }
        public abstract string OffsetPointPositionColumnHeader { get; }
        public abstract string OffsetPointOffsetColumnHeader { get; }

        /// <summary>
        /// Called by CreateOrUpdate once the clone holds the final contours and custom object id; a
        /// false Status in the result leads to the "Couldn't create" message.
        /// </summary>
        public abstract Task<OperationResult<List<Guid>>> CreateOrUpdateCallback();

        /// <summary>
        /// The bool argument asks the view to zoom to extents as well as redraw.
        /// </summary>
        public event EventHandler<bool> Refresh3dView;

        private void OnRefresh3dView(bool zoomExtends = false)
        {
            Refresh3dView?.Invoke(this, zoomExtends);
        }

        public event EventHandler<bool> Set3dViewVisibility;

        private void OnSet3dViewVisibility(bool visible)
        {
            Set3dViewVisibility?.Invoke(this, visible);
        }

        public OpenSurface BoundrySurface { get => boundrySurface; }

        /// <summary>
        /// A surface that already has a Rhino object mapped is being edited, so the button reads
        /// "Update"; otherwise it reads "Create".
        /// </summary>
        public string ActionButtonText => this.boundrySurface.HasRhinoObjectMapped ? "Update" : "Create";

        public string WindowTitle => this.SurfaceType + " " + (this.boundrySurface.HasRhinoObjectMapped ? "Editing" : "Creation");


        public string DistanceUnitName => LoadStationRhinoPlugIn.GetUnitName();

        public List<string> PositionTypes { get; set; }

        public string Title
        {
            get => boundrySurface.Title;
            set => boundrySurface.Title = value;
        }

        /// <summary>
        /// The getter shows 0 in place of null, but the setter stores whatever it gets, null
        /// included, then redraws with zoom to extents.
        /// </summary>
        public double? Position
        {
            get => this.boundrySurface.Position ?? 0;
            set
            {
                this.boundrySurface.Position = value;
                OnRefresh3dView(zoomExtends: true);
            }
        }


        /// <summary>
        /// Same null-to-0 display and zooming redraw as Position.
        /// </summary>
        public double? MarginPlateWidth
        {
            get => this.boundrySurface.MarginPlateWidth ?? 0;
            set
            {
                this.boundrySurface.MarginPlateWidth = value;
                OnRefresh3dView(zoomExtends: true);
            }
        }

        public List<FrameViewModel> Frames { get; set; }

        /// <summary>
        /// A null selection leaves Frame unchanged; a non-null one goes through the Frame setter,
        /// which also moves Position.
        /// </summary>
        public FrameViewModel SelectedFrame
        {
            get { return selectedFrame; }
            set
            {
                this.selectedFrame = value;
                if (this.selectedFrame != null)
                {
                    this.Frame = value.FrameNo;
                }
            }
        }

        /// <summary>
        /// The getter shows 0 for no frame. The setter stores the frame, asks the project for that
        /// frame's position, and renames the title only if it was empty or still the default for
        /// the old frame.
        /// </summary>
        public int? Frame
        {
            get => this.boundrySurface.Frame ?? 0;
            set
            {
                // Read before overwriting so the title check compares against the previous frame.
                // Example: old frame 12 with title "FR12", new frame 15 gives title "FR15", while
                // a title such as "Bulkhead" is kept. With no old frame, "FR" + null is "FR", so a
                // title of exactly "FR" is replaced.
                var oldFrame = this.boundrySurface.Frame;
                this.boundrySurface.Frame = value;
                // Set through the property, not the field, so the 3D view redraws and zooms to the
                // new position.
                this.Position = this.projectManager.GetFramePosition(value);

                if (String.IsNullOrEmpty(this.Title) || this.Title == ("FR" + oldFrame))
                {
                    this.Title = "FR" + value;
                    this.RaisePropertyChanged(nameof(Title));
                }

                this.RaisePropertyChanged(nameof(Frame));
                this.RaisePropertyChanged(nameof(ShowFrameInput));
                this.RaisePropertyChanged(nameof(ShowPositionInput));
                this.RaisePropertyChanged(nameof(ShowDirectionInfo));
            }
        }

        /// <summary>
        /// The frame picker and the numeric position input are shown alternately, based on whether
        /// PositionType is "Frame".
        /// </summary>
        public Visibility ShowPositionInput => this.PositionType == "Frame" ? Visibility.Collapsed : Visibility.Visible;

        public Visibility ShowFrameInput => this.PositionType == "Frame" ? Visibility.Visible : Visibility.Collapsed;

        public Visibility ShowDirectionInfo => this.PositionType == "Frame" ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Decks have no corrugation settings, so they are hidden for the deck editor.
        /// </summary>
        public Visibility ShowCorrugation => this.SurfaceType != "Deck" ? Visibility.Visible : Visibility.Collapsed;

        public string UnitString => LoadStationRhinoPlugIn.GetUnitName();

        public string UnitFormatString => LoadStationRhinoPlugIn.GetFormatStringForUnit("F4");

        /// <summary>
        /// Text that explains which sign of the position means which direction on each surface
        /// type.
        /// </summary>
        public string DirectionInfoText
        {
            get
            {
                return this.SurfaceType switch
                {
                    "Longitudinal" => "Port (+) / Starboard (-)",
                    "Section" => "Stem (+) / Stern (-)",
                    "Deck" => "Up (+) / Down (-)",
                    _ => string.Empty,
                };
            }
        }

        /// <summary>
        /// Changing the position type flips which inputs are visible, so all three visibility
        /// properties are raised.
        /// </summary>
        public string PositionType
        {
            get => this.boundrySurface.PositionType;
            set
            {
                this.boundrySurface.PositionType = value;
                this.RaisePropertyChanged(nameof(this.ShowFrameInput));
                this.RaisePropertyChanged(nameof(this.ShowPositionInput));
                this.RaisePropertyChanged(nameof(this.ShowDirectionInfo));
            }
        }

        /// <summary>
        /// Filled by subclasses from the envelope extents; nothing in this class clamps Position to
        /// them.
        /// </summary>
        public double? MaxPosition { get; set; }

        public double? MinPosition { get; set; }

        /// <summary>
        /// Created on first read and shares the clone; its redraw requests are passed on without
        /// zoom to extents.
        /// </summary>
        public BoundrySelectionViewModel BoundrySelectionViewModel
        {
            get
            {
                if (boundrySelectionViewModel == null)
                {
                    boundrySelectionViewModel = new BoundrySelectionViewModel(boundrySurface, projectManager);
                    boundrySelectionViewModel.Refresh3dView += this.BoundrySelectionViewModel_Refresh3dView;
                }

                return boundrySelectionViewModel;
            }
        }

        private void BoundrySelectionViewModel_Refresh3dView(object sender, EventArgs e)
        {
            OnRefresh3dView();
        }

        /// <summary>
        /// Created on first read on the same clone; a finished generation triggers a redraw, and
        /// visibility requests go to the window unchanged.
        /// </summary>
        public CorrugationViewModel CorrugationViewModel
        {
            get
            {
                if (corrugationViewModel == null)
                {
                    corrugationViewModel = new CorrugationViewModel(projectManager, boundrySurface);
                    corrugationViewModel.Generated += this.CorrugationViewModel_Generated;
                    corrugationViewModel.Set3dViewVisibility += this.CorrugationViewModel_Set3dViewVisibility;
                }

                return corrugationViewModel;
            }
        }

        private void CorrugationViewModel_Set3dViewVisibility(object sender, bool e)
        {
            this.OnSet3dViewVisibility(e);
        }

        private void CorrugationViewModel_Generated(object sender, EventArgs e)
        {
            OnRefresh3dView();
        }

        /// <summary>
        /// Receives this view model as well as the clone; its Contours list is the one
        /// CreateOrUpdate saves into the surface.
        /// </summary>
        public ContourViewModel ContourViewModel
        {
            get
            {
                if (contourViewModel == null)
                {
                    contourViewModel = new ContourViewModel(this, projectManager, boundrySurface);
                    contourViewModel.ContoursChanged += this.ContourViewModel_ContoursChanged;
                }

                return contourViewModel;
            }
        }

        private void ContourViewModel_ContoursChanged(object sender, EventArgs e)
        {
            this.OnRefresh3dView();
        }

        /// <summary>
        /// Starts empty when the surface has no contours.
        /// </summary>
        public ObservableCollection<Contour> Contours
        {
            get
            {
                if (contours == null)
                {
                    contours = new ObservableCollection<Contour>(boundrySurface.Contours ?? new List<Contour>());
                }

                return contours;
            }
        }


        /// <summary>
        /// The change handler is attached only when a contour is selected, so with no selection the
        /// empty list is not tied to anything.
        /// </summary>
        public ObservableCollection<OffsetPoint> ContourDetails
        {
            get
            {
                if (contourDetails == null)
                {
                    contourDetails = new ObservableCollection<OffsetPoint>(SelectedContour?.Details ?? new List<OffsetPoint>());
                    if (SelectedContour != null)
                    {
                        contourDetails.CollectionChanged += ContourDetails_CollectionChanged;
                    }
                }

                return contourDetails;
            }
        }

        /// <summary>
        /// Only the first item of an Add or Remove is mirrored into the selected contour; Replace,
        /// Move and Reset are not handled.
        /// </summary>
        private void ContourDetails_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                this.SelectedContour.Details.Add((OffsetPoint)e.NewItems[0]);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                try
                {
                    this.SelectedContour.Details.Remove((OffsetPoint)e.OldItems[0]);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Built once and reused. Only a valid title lets the save go ahead; otherwise Validate
        /// shows its own message and nothing is written.
        /// </summary>
        public Eto.Forms.RelayCommand CreateOrUpdate
        {
            get
            {
                if (create == null)
                {
                    create = new Eto.Forms.RelayCommand(async () =>
                    {
                        if (Validate())
                        {
                            // Reading ContourViewModel creates it if the window never showed it,
                            // so the saved list is then just the surface's current contours.
                            this.boundrySurface.Contours = this.ContourViewModel.Contours.ToList();
                            this.boundrySurface.CustomObjectId = this.CustomObjectId;

                            RaiseShowProgress("Creating " + this.SurfaceType + "...", null);
                            // As we are staying in the command we have to wait for the document to 
                            // be properly drawn otherwise the progress bar is just in one window, we cannot guarantee that it working every time however.
                            await Task.Delay(1500);
                            // The subclass now writes the clone to the project; the progress hide
                            // receives the status before any error message is shown.
                            var result = await this.CreateOrUpdateCallback();
                            RaiseHideProgress(result.Status);
                            // Wait until the progress has been hidden, otherwise the error message may appear behind the progress bar
                            await Task.Delay(500);
                            if (!result.Status)
                            {
                                RaiseShowErrorMessage("Couldn't create " + this.SurfaceType + ".");
                            }
                        }
                    });
                }

                return create;
            }
        }

        /// <summary>
        /// The details cache is dropped before notifying, so a view reading ContourDetails after
        /// the notification gets the new contour's points.
        /// </summary>
        public Contour SelectedContour
        {
            get => this.selectedContour;
            set
            {
                this.selectedContour = value;
                this.RefreshDetailsObservableCollection();
                RaisePropertyChanged(nameof(this.SelectedContour));
                RaisePropertyChanged(nameof(this.AddContourDetailButtonVisibility));
            }
        }

        /// <summary>
        /// Adding offset points needs a contour to attach them to, so the button is shown only when
        /// one is selected.
        /// </summary>
        public System.Windows.Visibility AddContourDetailButtonVisibility => this.SelectedContour != null ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

        /// <summary>
        /// Unhooking before dropping the cache keeps the old collection from writing into the newly
        /// selected contour.
        /// </summary>
        private void RefreshDetailsObservableCollection()
        {
            // contourDetails is still null when ContourDetails was not read since the last
            // selection, and then there is no handler to unhook.
            if (this.contourDetails != null)
            {
                this.contourDetails.CollectionChanged -= this.ContourDetails_CollectionChanged;
            }
            this.contourDetails = null;
            RaisePropertyChanged(nameof(this.ContourDetails));
        }

        /// <summary>
        /// Adds to the local Contours copy only.
        /// </summary>
        public Eto.Forms.RelayCommand AddContour
        {
            get
            {
                if (addContour == null)
                {
                    addContour = new Eto.Forms.RelayCommand(() =>
                    {
                        this.Contours.Add(new Contour());
                    });
                }

                return addContour;
            }
        }

        public Eto.Forms.RelayCommand<Contour> DeleteContour
        {
            get
            {
                if (deleteContour == null)
                {
                    deleteContour = new Eto.Forms.RelayCommand<Contour>((c) =>
                    {
                        try
                        {
                            this.Contours.Remove(c);
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    });
                }

                return deleteContour;
            }
        }

        /// <summary>
        /// The null check matches the handler's need for a selected contour; the add raises
        /// CollectionChanged, which appends the point to SelectedContour.Details.
        /// </summary>
        public Eto.Forms.RelayCommand AddContourDetail
        {
            get
            {
                if (addContourDetail == null)
                {
                    addContourDetail = new Eto.Forms.RelayCommand(() =>
                    {
                        if (this.SelectedContour != null)
                        {
                            this.ContourDetails.Add(new OffsetPoint());
                        }
                    });
                }

                return addContourDetail;
            }
        }

        /// <summary>
        /// ObservableCollection.Remove returns false and raises no event for an item not in the
        /// list, so the contour stays unchanged in that case.
        /// </summary>
        public Eto.Forms.RelayCommand<OffsetPoint> DeleteContourDetail
        {
            get
            {
                if (deleteContourDetail == null)
                {
                    deleteContourDetail = new Eto.Forms.RelayCommand<OffsetPoint>((c) =>
                    {
                        try
                        {
                            this.ContourDetails.Remove(c);
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    });
                }

                return deleteContourDetail;
            }
        }

        /// <summary>
        /// Closes without writing anything back, so the surface handed to the constructor keeps its
        /// state.
        /// </summary>
        public Eto.Forms.RelayCommand Cancel
        {
            get
            {
                if (cancel == null)
                {
                    cancel = new Eto.Forms.RelayCommand(() =>
                    {
                        this.RaiseOnClose();
                    });
                }

                return cancel;
            }
        }

        /// <summary>
        /// The only check is a non-blank title, and the message names the surface type, for example
        /// "Please enter a title for the Section".
        /// </summary>
        protected override bool Validate()
        {
            bool validInput = true;
            if (string.IsNullOrWhiteSpace(this.Title))
            {
                validInput = false;
                this.RaiseShowErrorMessage("Please enter a title for the " + SurfaceType);
            }

            return validInput;
        }

        /// <summary>
        /// Choosing the plane method clears any picked object. This setter does not update
        /// CustomSurfaceCreationMethodSelected.
        /// </summary>
        public bool FromPlaneCreationMethodSelected
        {
            get => this.fromPlaneCreationMethodSelected;
            set
            {
                this.fromPlaneCreationMethodSelected = value;
                if (this.fromPlaneCreationMethodSelected)
                {
                    this.CustomObjectId = null;
                }
                RaisePropertyChanged(nameof(this.FromPlaneCreationMethodSelected));
            }
        }

        public bool CustomSurfaceCreationMethodSelected
        {
            get => this.customSurfaceCreationMethodSelected;
            set
            {
                this.customSurfaceCreationMethodSelected = value;
                RaisePropertyChanged(nameof(this.CustomSurfaceCreationMethodSelected));
            }
        }


        /// <summary>
        /// Writes straight to the clone, so the picked object is on the surface even before
        /// CreateOrUpdate runs.
        /// </summary>
        public Guid? CustomObjectId
        {
            get => this.boundrySurface.CustomObjectId; 
            set
            {
                this.boundrySurface.CustomObjectId = value;
                RaisePropertyChanged(nameof(this.CustomObjectId));
            }
        }

        /// <summary>
        /// A null selection from the project manager leaves the current custom object id as it was.
        /// </summary>
        public Eto.Forms.RelayCommand<string> PickCustomObjectAsBoundry
        {
            get
            {
                if (this.pickCustomObjectAsBoundry == null)
                {
                    this.pickCustomObjectAsBoundry = new Eto.Forms.RelayCommand<string>((tag) =>
                    {
                        var selection = projectManager.GetCustomBoundrySelection(false);
                        if (selection != null)
                        {
                            this.CustomObjectId = selection;
                            RaisePropertyChanged(nameof(CustomObjectId));
                        }
                    });
                }

                return pickCustomObjectAsBoundry;
            }
        }
    }

    /// <summary>
    /// One entry in the frame picker; ToString gives the frame number followed by its position and
    /// unit in parentheses, formatted from the unit's "F3" format string.
    /// </summary>
    public class FrameViewModel
    {
        public FrameViewModel(int frameNo, double xPosition, string unit)
        {
            this.FrameNo = frameNo;
            this.XPosition = xPosition;
            this.Unit = unit;
        }

        public int FrameNo { get; set; }
        public double XPosition { get; set; }
        public string Unit { get; set; }
        public override string ToString()
        {
            var formatString = LoadStationRhinoPlugIn.GetFormatStringForUnit("F3");
            return $"{this.FrameNo} ({this.XPosition.ToString(formatString)} {this.Unit})";
        }
    }
}
