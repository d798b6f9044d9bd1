/*
 * Edits a compartment before it is created or updated through the project manager. The constructor
 * clones the compartment, and every bound property reads and writes that working object. It also
 * picks the starting creation method from the data already on the compartment. CreationMethod
 * drives the three radio flags and the Show*Selection panels. The boundary and sub-compartment
 * child view models receive the same working compartment. CreateCompartment validates the
 * compartment, raises ShowProgress, submits it, and then raises HideProgress(true) on success, or
 * HideProgress(false) followed by an error message on failure.
 */
using Eto.Forms;
using GarroVan.Core;
using GarroVan.Core.Data;
using GarroVan.PlugIn.CustomControls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;



namespace GarroVan.PlugIn.Views.CompartmentCreation
{
    public class CompartmentCreationViewModel : LoadStationWindowBaseViewModel
    {
        Compartment compartment;
        ProjectManager projectManager;

        List<Category> categories;

        CreationMethod creationMethod;

        RelayCommand<string>? selectCreationMethod;
        BoundrySelectionViewModel? boundrySelectionViewModel;
        SubCompartmentSelectionViewModel? subCompartmentSelectionViewModel;




        RelayCommand? createCompartment;
        RelayCommand? cancel;

        RelayCommand<string>? pickCustomObjectAsBoundry;

        public CompartmentCreationViewModel(Compartment compartment, ProjectManager projectManager)
        {
            // Edits go to the result of DeepClone, not to the passed-in compartment, so leaving
            // with Cancel submits nothing.
            this.compartment = compartment.DeepClone();
            this.projectManager = projectManager;
            categories = projectManager.GetCategories();

            // A custom object id takes precedence over sub-compartments. A compartment with both
            // starts on Custom. One with neither starts on Boundry.
            if(this.compartment.CustomObjectId != null)
            {
                CreationMethod = CreationMethod.Custom;
            }
            else if (this.compartment.SubCompartments != null && this.compartment.SubCompartments.Any())
            {
                CreationMethod = CreationMethod.Union;
            }
            else
            {
                CreationMethod = CreationMethod.Boundry;
            }
        }

        public string ActionButtonText
        {
            get
            {
                // A compartment that is already mapped to a Rhino object is being edited, so the
                // button reads "Update" and the title reads "Editing".
                if(compartment.HasRhinoObjectMapped)
                {
                    return "Update";
                }
                else
                {
                    return "Create";
                }
            }
        }

        public string WindowTitle
        {
            get => $"Compartment {(compartment.HasRhinoObjectMapped ? "Editing" : "Creation")}";
        }
        public string CompartmentId { get => compartment.CompartmentId; set => compartment.CompartmentId = value; }

        public string Title
        {
            get => compartment.Title;
            set => compartment.Title = value;
        }

        public Category Category
        {
            // Returns null when the CategoryId matches none of the categories the project manager
            // returned.
            get => Categories.FirstOrDefault(c => c.Id == compartment.CategoryId);
            set => compartment.CategoryId = value.Id;
        }

        public Visibility ShowCompartmentFields
        {
            get
            {
                // Sub-compartments hide the id fields, and Validate skips the id check for them.
                if (!compartment.IsSub)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public List<Category> Categories => categories;




        public bool FromBoundriesChecked { get; set; }
        public bool UnionChecked { get; set; }

        public bool CustomSurfaceChecked { get; set; }

        public CreationMethod CreationMethod
        {
            get => creationMethod;
            set
            {
                creationMethod = value;

                // Exactly one flag ends up true. The view is notified of each derived property
                // because none of them raise a change of their own.
                FromBoundriesChecked = value == CreationMethod.Boundry;
                UnionChecked = value == CreationMethod.Union;
                CustomSurfaceChecked = value == CreationMethod.Custom;

                RaisePropertyChanged(nameof(FromBoundriesChecked));
                RaisePropertyChanged(nameof(UnionChecked));
                RaisePropertyChanged(nameof(CustomSurfaceChecked));
                RaisePropertyChanged(nameof(CreationMethod));
                RaisePropertyChanged(nameof(ShowBoundrySelection));
                RaisePropertyChanged(nameof(ShowUnionSelection));
                RaisePropertyChanged(nameof(ShowCustomSelection));

            }
        }



        public RelayCommand<string>? SelectCreationMethod => selectCreationMethod ??= new RelayCommand<string>((string methodName) =>
        {
            // The command parameter must be an exact member name such as "Union", which gives
            // CreationMethod.Union. Enum.Parse throws for any other string.
            CreationMethod = (CreationMethod)Enum.Parse(typeof(CreationMethod), methodName);

            // Leaving Custom clears the picked object, so the constructor will not choose Custom
            // again the next time this compartment is opened.
            if(CreationMethod != CreationMethod.Custom)
            {
                CustomObjectId = null;
            }

        });

        public bool ShowBoundrySelection => CreationMethod == CreationMethod.Boundry;
        public bool ShowUnionSelection => CreationMethod == CreationMethod.Union;

        public bool ShowCustomSelection => CreationMethod == CreationMethod.Custom;

        /// <summary>
        /// Both child view models are created on first read and share the working compartment that
        /// CreateCompartment later submits.
        /// </summary>
        public BoundrySelectionViewModel BoundrySelectionViewModel => boundrySelectionViewModel ??= new BoundrySelectionViewModel(compartment, projectManager);
        public SubCompartmentSelectionViewModel SubCompartmentSelectionViewModel => subCompartmentSelectionViewModel ??= new SubCompartmentSelectionViewModel(compartment, projectManager);



        public RelayCommand<string> PickCustomObjectAsBoundry => pickCustomObjectAsBoundry ??= new RelayCommand<string>((string tag) =>
        {
            var picked =  projectManager.GetCustomBoundrySelection(true);    
          
            // A null result from the pick leaves any earlier custom object in place.
            if(picked.HasValue)
            {
                CustomObjectId = picked;
                RaisePropertyChanged(nameof(CustomObjectId));
            }

        });

        public RelayCommand CreateCompartment => createCompartment ??= new RelayCommand(async () =>
        {
            // If validation fails, Validate has already raised its own error, and no progress
            // dialog is shown.
            if (Validate())
            {
                RaiseShowProgress("Creating compartment...");
                var result = projectManager.CreateCompartment(compartment);


                if (result.Status)
                {
                    // The create call runs synchronously. The delay yields the UI thread so the
                    // view's awaited progress dialog can open and store its controller before
                    // HideProgress(true) closes the dialog and the window.
                    await Task.Delay(1000);
                    RaiseHideProgress(true);
                }
                else
                {
                    // The dialog is hidden with false so the window stays open. The second delay
                    // lets the dialog close before the error box opens.
                    await Task.Delay(1000);
                    RaiseHideProgress(false);
                    await Task.Delay(1000);
                    RaiseShowErrorMessage(result.ErrorText);

                }
            }




        });
        public RelayCommand Cancel => cancel ??= new RelayCommand(() =>
        {
            RaiseOnClose();
        });


        public Guid? CustomObjectId 
        {
            get => compartment.CustomObjectId;
            set
            {
                compartment.CustomObjectId = value;
                RaisePropertyChanged(nameof(CustomObjectId));
            }
        }



        protected override bool Validate()
        {
            var validationResult = true;

            // Validate stops at the first failure, so at most one error is shown per attempt. The
            // id is required only for non-sub compartments, and the title is required for all
            // compartments.
            if (ShowCompartmentFields == Visibility.Visible && string.IsNullOrWhiteSpace(CompartmentId))
            {
                validationResult = false;
                RaiseShowErrorMessage("Please enter a id for the compartment");
                return validationResult;
            }

            if (string.IsNullOrWhiteSpace(Title))
            {
                validationResult = false;
                RaiseShowErrorMessage("Please enter a title for the compartment");
                return validationResult;
            }



            return validationResult;
        }
    }
}
