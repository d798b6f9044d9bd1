/*
 * Edits the contours of an open surface and the offset points of the selected contour for the
 * surface-creation views. Contours and ContourDetails are observable lists built lazily from the
 * surface and the selected contour. Changes to the details list are written back to the contour's
 * Details. Changes to either list raise ContoursChanged. Column headers come from the parent
 * creation view model, so each surface type labels its own axes.
 */
using Eto.Forms;
using GarroVan.Core.Data;
using GarroVan.Core.Data.Surfaces;
using GarroVan.PlugIn.Views.BoundryCreationView.Base;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

namespace GarroVan.PlugIn.Views.ContourView
{
    public class ContourViewModel: ViewModel
    {

        private OpenSurface surface;

        private readonly CreationBaseViewModel parentViewModel;

        ProjectManager projectManager;
        IObjectRepo objectRepo;

        private ObservableCollection<Contour>? contours;
        private ObservableCollection<OffsetPoint>? contourDetails;

        private Contour? selectedContour;
        private OxyPlot.PlotModel? selectedContourPlotModel;
        private OxyPlot.PlotModel? selectedDetailPlotModel;

        private RelayCommand? addContour;
        private RelayCommand<Contour>? deleteContour;
        private RelayCommand? addContourDetail;
        private RelayCommand<OffsetPoint>? deleteContourDetail;
        private RelayCommand? generate;

        public event EventHandler ContoursChanged;

        public void OnContoursChanged() => ContoursChanged?.Invoke(this, EventArgs.Empty);
        public ObservableCollection<Contour> Contours
        {
            get
            {
                if(contours == null)
                {
                    // The observable collection copies the surface's list. Adding or removing here
                    // changes only this copy, and ContoursChanged is raised for listeners.
                    contours = new ObservableCollection<Contour>(surface.Contours ?? new List<Contour>());
                    contours.CollectionChanged += Contours_CollectionChanged;
                }

                return contours;
            }

        }

        private void Contours_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            OnContoursChanged();
        }

        public ObservableCollection<OffsetPoint> ContourDetails
        {
            
            get
            {
                if (contourDetails == null)
                {
                    // Built from the selected contour's Details on the first read after each
                    // selection change. Without a selection it is an empty list.
                    contourDetails = new ObservableCollection<OffsetPoint>(SelectedContour?.Details ?? new List<OffsetPoint>());
                    // The write-back handler is attached only when there is a contour to write
                    // into.
                    if (SelectedContour != null)
                    {
                        contourDetails.CollectionChanged += ContourDetails_CollectionChanged;
                    }
                }

                return contourDetails;
            }
        }

     

        public Contour? SelectedContour
        {
            get => selectedContour;
            set
            {
              
                selectedContour = value;
                // Dropping the old list makes the next read of ContourDetails rebuild it from the
                // new contour.
                RefreshDetailsObservableCollection();
                RaisePropertyChanged(nameof(SelectedContour));
                RaisePropertyChanged(nameof(AddContourDetailButtonVisibility));
            }
        }

        public Visibility AddContourDetailButtonVisibility
        {
            get
            {
                if (SelectedContour != null)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

       private void RefreshDetailsObservableCollection()
        {
            // Unhooks the old list before dropping it so its handler no longer writes into the
            // previous contour. On the very first selection contourDetails is still null unless
            // ContourDetails was already read, and then there is nothing to unhook.
            if (contourDetails != null)
            {
                contourDetails.CollectionChanged -= ContourDetails_CollectionChanged;
            }
            contourDetails = null;
            RaisePropertyChanged(nameof(ContourDetails));

        }

        private void ContourDetails_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if(e.Action == NotifyCollectionChangedAction.Add)
            {
                // ObservableCollection raises Add and Remove one item at a time, so only the first
                // item is mirrored. Other actions, such as Replace or Move, are not copied to the
                // contour.
                SelectedContour.Details.Add((OffsetPoint)e.NewItems[0]);
            }
            else if(e.Action == NotifyCollectionChangedAction.Remove)
            {
                try
                {
                    SelectedContour.Details.Remove((OffsetPoint)e.OldItems[0]);
                }
                catch (Exception)
                {
                    throw;
                }
            }


            // Any detail change, mirrored or not, is reported as a contour change.
            OnContoursChanged();
        }



        public ContourViewModel(CreationBaseViewModel parentViewModel,ProjectManager projectManager, OpenSurface surface)
        {
            this.parentViewModel = parentViewModel;
        
            this.projectManager = projectManager;
            this.surface = surface;

            this.objectRepo = projectManager.GetObjectRepo();
        }

        public string DistanceUnitName => LoadStationRhinoPlugIn.GetUnitName();

        public OxyPlot.PlotModel? SelectedContourPlotModel
        {
            get => selectedContourPlotModel;
            set
            {
                selectedContourPlotModel = value;
                RaisePropertyChanged(nameof(SelectedContourPlotModel));
            }
        }



        public OxyPlot.PlotModel? SelectedDetailPlotModel
        {
            get => selectedDetailPlotModel;
            set
            {
                selectedDetailPlotModel = value;
                RaisePropertyChanged(nameof(SelectedDetailPlotModel));
            }
        }

        public RelayCommand AddContour => addContour ??= new RelayCommand(() =>
        {
            // Raises ContoursChanged through the collection handler.
            Contours.Add(new Contour());
        });

        public RelayCommand<Contour> DeleteContour => deleteContour ??= new RelayCommand<Contour>((Contour c) =>
        {
            try
            {
                // Removing a contour that is not in the list returns false and changes nothing.
                Contours.Remove(c);
            }
            catch (Exception)
            {
                throw;
            }
        });
        public RelayCommand AddContourDetail => addContourDetail ??= new RelayCommand(() =>
        {
            
            if(SelectedContour != null)
            {
                // The added point passes through ContourDetails_CollectionChanged, so it is also
                // appended to SelectedContour.Details.
                ContourDetails.Add(new OffsetPoint());
            }
            
        });



        public RelayCommand<OffsetPoint> DeleteContourDetail => deleteContourDetail ??= new RelayCommand<OffsetPoint>((OffsetPoint c) =>
        {
            try
            {
                ContourDetails.Remove(c);
            }
            catch (Exception)
            {
                throw;
            }
        });

        public RelayCommand Generate => generate ??= new RelayCommand(() =>
        {
        });

        public OpenSurface Surface
        {
            get
            {
                return surface;
            }
        }


        /// <summary>
        /// These headers are forwarded from the parent. For a deck they read "X", "dZ", "Y" and
        /// "dZ" with the distance unit.
        /// </summary>
        public string ContourPositionColumHeader => parentViewModel.ContourPositionColumHeader;

        public string ContourOffsetColumnHeader => parentViewModel.ContourOffsetColumnHeader;

        public string OffsetPointPositionColumnHeader => parentViewModel.OffsetPointPositionColumnHeader;

        public string OffsetPointOffsetColumnHeader => parentViewModel.OffsetPointOffsetColumnHeader;

       

    }
}
