/*
 * Backs a view for editing one compartment's list of sub-compartments, each pairing another
 * compartment with a union or subtract operation. Compartments holds the candidates and
 * SelectedSubCompartments holds the current entries. Adding moves a compartment from the first
 * list to the second, and removing moves it back. SelectedSubCompartments wraps the model list
 * lazily and mirrors each add or remove into compartment.SubCompartments through its
 * CollectionChanged handler, so the commands only edit the observable collections.
 * CompartmentToAdd and SelectedOperation must both be set before AddSubCompartment can run.
 */
using GarroVan.Core.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace GarroVan.PlugIn.CustomControls
{
    public class SubCompartmentSelectionViewModel : Rhino.UI.ViewModel
    {
        private Compartment compartment;
        private ProjectManager projectManager;
        private ObservableCollection<SubCompartment> selectedSubCompartments;
        private Compartment compartmentToAdd;
        private Eto.Forms.RelayCommand addSubCompartment;
        private BooleanOperationWrapper selectedOperation;
        private Eto.Forms.RelayCommand<SubCompartment> removeSubCompartment;
        private Eto.Forms.RelayCommand<string> pickSingleCompartment;
     
        public SubCompartmentSelectionViewModel(Compartment compartment, ProjectManager projectManager)
        {
            this.compartment = compartment;
            this.projectManager = projectManager;

            // Holds the compartments that can still be added, so those already among the
            // sub-compartments are left out; adding one removes it here, removing a
            // sub-compartment puts it back.
            Compartments = new ObservableCollection<Compartment>(projectManager.GetAllCompartments().Where(c => !compartment.SubCompartments.Any(s => (s.CompartmentId ?? s.Item?.Id) == c.Id)));

            // Union comes first, so it is the operation selected at start. Each entry's Name is
            // the enum name, e.g. "Union".
            Operations = new List<BooleanOperationWrapper>()
            {
                BooleanOperationWrapper.Create(BooleanOperations.Union),
                BooleanOperationWrapper.Create(BooleanOperations.Substract)
            };

            // Going through the setter creates the add command and refreshes its CanExecute.
            SelectedOperation = Operations.FirstOrDefault();
        }
        public ObservableCollection<Compartment> Compartments { get; set; }

        public ObservableCollection<SubCompartment> SelectedSubCompartments
        {
            get
            {
                // Built on first read from a copy of the model list, with each entry's Compartment
                // resolved against the plug-in's current project.
                if (selectedSubCompartments == null)
                {
                    selectedSubCompartments = new ObservableCollection<SubCompartment>(compartment.SubCompartments);
                    foreach (var subCompartment in selectedSubCompartments)
                    {
                        subCompartment.Compartment = subCompartment.GetCompartment(LoadStationRhinoPlugIn.Instance.Project);
                    }
                    // Hooked only after the copy is filled, so the initial entries are not added
                    // to the model a second time.
                    selectedSubCompartments.CollectionChanged += SelectedSubCompartments_CollectionChanged;
                }
                return selectedSubCompartments;
            }
        }

        /// <summary>
        /// ObservableCollection's Add and Remove each raise one event carrying a single item, so
        /// index 0 is that item. Other actions, such as Reset, change nothing in the model.
        /// </summary>
        private void SelectedSubCompartments_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                compartment.SubCompartments.Add((SubCompartment)e.NewItems[0]);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                try
                {
                    compartment.SubCompartments.Remove((SubCompartment)e.OldItems[0]);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        public List<BooleanOperationWrapper> Operations { get; set; }

        public Compartment CompartmentToAdd
        {
            get => compartmentToAdd;
            set
            {
                compartmentToAdd = value;
                RaisePropertyChanged(nameof(CompartmentToAdd));
                // The add command's enabled state depends on this value, so each change refreshes
                // it.
                AddSubCompartment.UpdateCanExecute();
            }
        }
        public BooleanOperationWrapper SelectedOperation
        {
            get => selectedOperation;
            set
            {
                selectedOperation = value;
                AddSubCompartment.UpdateCanExecute();
            }
        }
        public Eto.Forms.RelayCommand AddSubCompartment
        {
            get => addSubCompartment ??
                (addSubCompartment = new Eto.Forms.RelayCommand(() =>
                {
                    if (CompartmentToAdd != null && SelectedOperation != null)
                    {
                        // Matches on CompartmentId only. A duplicate shows a message box and
                        // leaves everything as it was.
                        if (SelectedSubCompartments.Any(c => c.CompartmentId == CompartmentToAdd.Id))
                        {
                            MessageBox.Show(CompartmentToAdd.Title + " is already added.");
                            return;
                        }

                        var sc = new SubCompartment()
                        {
                            BooleanOperation = SelectedOperation.Operation,
                            CompartmentId = CompartmentToAdd.Id,
                        };
                        // Adding to the observable collection also adds sc to the model through
                        // SelectedSubCompartments_CollectionChanged.
                        SelectedSubCompartments.Add(sc);

                        sc.Compartment = sc.GetCompartment(LoadStationRhinoPlugIn.Instance.Project);

                        // The compartment leaves the candidate list and the selection is cleared,
                        // which disables the command until a new candidate is chosen.
                        Compartments.Remove(CompartmentToAdd);
                        CompartmentToAdd = null;
                        RaisePropertyChanged(nameof(CompartmentToAdd));
                    }

                }, () => CompartmentToAdd != null && SelectedOperation != null));
        }

        public Eto.Forms.RelayCommand<SubCompartment> RemoveSubCompartment
        {
            get => removeSubCompartment ?? (
                removeSubCompartment = new Eto.Forms.RelayCommand<SubCompartment>((sc) =>
                {
                    // The change handler also removes sc from the model. The compartment, resolved
                    // again from the project, goes back to the candidates.
                    SelectedSubCompartments.Remove(sc);
                    Compartments.Add(sc.GetCompartment(LoadStationRhinoPlugIn.Instance.Project));
                })
            );
        }

        public Eto.Forms.RelayCommand<string> PickSingleCompartment
        {
            get => pickSingleCompartment ?? (
             pickSingleCompartment = new Eto.Forms.RelayCommand<string>((tag) =>
             {
                 var result = projectManager.GetSingleCompartmentSelection();
                 // A picked compartment is accepted only if a candidate has the same Id. Picking
                 // one that is already a sub-compartment, or picking nothing, leaves
                 // CompartmentToAdd unchanged.
                 if (result != null && Compartments.Any(c => c.Id == result.Id))
                 {
                     CompartmentToAdd = result;
                 }
             })
         );
        }
    }
    /// <summary>
    /// Pairs a boolean operation with a display name. Equality and the hash code depend only on
    /// Operation, so two wrappers made by Create(Union) compare equal and match the same entry in
    /// Operations.
    /// </summary>
    public class BooleanOperationWrapper
    {
        public string Name { get; set; }

        public BooleanOperations Operation { get; set; }

        public override bool Equals(object obj)
        {
            var b = obj as BooleanOperationWrapper;
            return b != null && b.Operation == this.Operation;
        }

        public override int GetHashCode()
        {
            return 1706920598 + this.Operation.GetHashCode();
        }

        /// <summary>
        /// Private, so instances come only from Create, which sets Name from the enum's ToString.
        /// </summary>
        private BooleanOperationWrapper()
        {
        }

        public static BooleanOperationWrapper Create(BooleanOperations operation)
        {
            return new BooleanOperationWrapper() { Name = operation.ToString(), Operation = operation };
        }
    }
}
