/*
 * Builds and maintains a WPF tree of view models that mirrors a load-station project's envelope,
 * sections, decks, longitudinals, compartments and subcompartments, and keeps it in step with
 * Rhino selection and project changes. OutlineTreeViewModel fills the tree from the project when
 * it is constructed. After BindEventHandlers is called, it reacts to project-manager add, delete,
 * replace and invalidate events by switching to the WPF dispatcher and routing each object to the
 * header node of its kind; Dispose detaches the same handlers. Header nodes own their child rows,
 * listen to their PropertyChanged and aggregate show, hide and invalid state upward. Rows push
 * their own selection back to Rhino and run visibility and regeneration through the plug-in's
 * shared instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using Eto.Forms;
using GarroVan.Core.Data;
using GarroVan.Core.Data.Base;
using GarroVan.Core.Data.Surfaces;
using GarroVan.PlugIn;
using GarroVan.PlugIn.EventArguments;
using GarroVan.PlugIn.Views.ProjectSettingsView;
using GarroVan.PlugIn.Views.SectionCreationView;
using MahApps.Metro.Controls;
using Rhino;
using RhinoWindows;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using ViewModel = Rhino.UI.ViewModel;

namespace GarroVan.Views.OutlineTreeView.ViewModels;

/// <summary>
/// Root view model for the outline panel; it owns the cached header nodes and translates project
/// and Rhino events into edits on them.
/// </summary>
public class OutlineTreeViewModel : ViewModel
{
    /// <summary>
    /// Replaced wholesale by FillItems, which is why a refresh raises PropertyChanged for Items; it
    /// holds only the "Project" node, and stays null if the project had no envelope when the tree
    /// was first built.
    /// </summary>
    public ObservableCollection<TreeViewItemViewModel> Items { get; set; }

    private readonly LoadStationProject project;
    private readonly ProjectManager projectManager;
    private readonly RhinoService rhinoService;


    /// <summary>
    /// Header nodes are kept in fields so event handlers can route an object straight to its group
    /// without searching the tree; they are set only by FillItems, and only when an envelope
    /// exists.
    /// </summary>
    private ProjectItemViewModel projectNode;
    private EnvelopeItemViewModel envelope;
    private SectionsHeaderItemViewModel sections;
    private DecksHeaderItemViewModel decks;
    private LongitudinalsHeaderItemViewModel longitudinals;
    private CompartmentsHeaderItemViewModel compartments;
    private SubcompartmentsHeaderItemViewModel subCompartments;


    /// <summary>
    /// Builds the tree immediately but subscribes to nothing; BindEventHandlers must be called
    /// before the tree follows Rhino or project changes.
    /// </summary>
    public OutlineTreeViewModel(LoadStationProject project, ProjectManager projectManager, RhinoService rhinoService)
    {
        this.project = project;
        this.rhinoService = rhinoService;
        this.projectManager = projectManager;


        FillItems(project);
    }

    /// <summary>
    /// A change of document units rebuilds the whole outline instead of patching individual rows.
    /// </summary>
    private void Instance_DocumentUnitsChanged(object sender, EventArgs e)
    {
        ProjectManager_RefreshOutline();
    }

    private void RhinoService_AllObjectsDeselected(object sender, EventArgs e)
    {
        DeselectAll();
    }

    /// <summary>
    /// Rhino selection events carry object ids, which SetSelection maps back to tree rows.
    /// </summary>
    private void RhinoService_ObjectsDeselected(object sender, IEnumerable<Guid> e)
    {
        SetSelection(e, false);
    }

    private void RhinoService_ObjectsSelected(object sender, IEnumerable<Guid> e)
    {
        SetSelection(e, true);
    }
    
    private void ProjectManager_ObjectInvalidated(object sender, IEnumerable<Guid> invalidatedIds)
    {
        // Dispatcher.Invoke runs the block synchronously on the UI thread, which WPF requires
        // before a bound collection or its items may change.
        Application.Current.Dispatcher.Invoke(() =>
        {
            // An id alone does not say which group owns it, so each id is offered to every header;
            // headers with no matching row ignore it.
            foreach (var id in invalidatedIds)
            {
                sections.Invalidate(id);
                decks.Invalidate(id);
                longitudinals.Invalidate(id);
                compartments.Invalidate(id);
                subCompartments.Invalidate(id);
            }
        });
    }
    private void ProjectManager_ObjectDeleted(object sender, RhinoMappedObject e)
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            // Only the five listed kinds change the tree; any other object type falls through the
            // switch untouched.
            switch (e)
            {
                case Section section:
                    sections.Remove(e);
                    sections.AddEmptyItem();
                    break;
                case Deck deck:
                    decks.Remove(e);
                    decks.AddEmptyItem();
                    break;
                case Longitudinal longitudinal:
                    longitudinals.Remove(e);
                    longitudinals.AddEmptyItem();
                    break;
                // The guarded IsSub case must come before the plain Compartment case, otherwise
                // every compartment would match the plain case and subcompartments would be
                // removed from the wrong header.
                case Compartment compartment when compartment.IsSub:
                    subCompartments.Remove(e);
                    subCompartments.AddEmptyItem();
                    break;
                case Compartment compartment:
                    compartments.Remove(e);
                    compartments.AddEmptyItem();
                    break;
            }
        });

    }
    private void ProjectManager_ObjectAdded(object sender, RhinoMappedObject e)
    {
        // Each new row is parented to its header, so its own show and hide commands can later
        // refresh that header's buttons.
        Application.Current.Dispatcher.Invoke(() =>
        {
            switch (e)
            {
                case Section section:
                    sections.Add(new SectionItemViewModel(section, sections));
                    sections.RemoveEmptyItem();
                    break;
                case Deck deck:
                    decks.Add(new DeckItemViewModel(deck,decks));
                    decks.RemoveEmptyItem();
                    break;
                case Longitudinal longitudinal:
                    longitudinals.Add(new LongitudinalItemViewModel(longitudinal, longitudinals));
                    longitudinals.RemoveEmptyItem();
                    break;
                case Compartment compartment when compartment.IsSub:
                    // Compartment rows receive the category list as it stands at creation time.
                    subCompartments.Add(new CompartmentItemViewModel(compartment, projectManager.GetCategories(), subCompartments));
                    subCompartments.RemoveEmptyItem();
                    break;
                case Compartment compartment:
                    compartments.Add(new CompartmentItemViewModel(compartment, projectManager.GetCategories(), compartments));
                    compartments.RemoveEmptyItem();
                    break;
            }
        });

    }
    private void ProjectManager_ObjectReplaced(object sender, ObjectReplacedEventArgs e)
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            // The header is chosen from the type of the new object, with the same
            // subcompartment-first ordering as in the add and delete handlers.
            switch (e.NewObject)
            {
                case Section _:
                    ReplaceObject(e.NewObject,sections);
                    break;
                case Deck _:
                    ReplaceObject(e.NewObject, decks);
                    break;
                case Longitudinal _:
                    ReplaceObject(e.NewObject, longitudinals);
                    break;
                case Compartment comp when comp.IsSub:
                    ReplaceObject(e.NewObject, subCompartments);
                    break;
                case Compartment _:
                    ReplaceObject(e.NewObject, compartments);
                    break;
            }
        });
    }

    /// <summary>
    /// Builds a fresh row for the replacing object and lets the owning header swap it in at the old
    /// row's position, matching rows by Id; a single compartment case covers both groups because
    /// the owner is passed in.
    /// </summary>
    private void ReplaceObject(RhinoMappedObject newObject, HeaderItemViewModel ownerViewModel)
    {
        TreeViewItemViewModel item = null;

        switch (newObject)
        {
            case Section section:
                item = new SectionItemViewModel(section, sections);
                break;
            case Deck deck:
                item = new DeckItemViewModel(deck, decks);
                break;
            case Longitudinal longitudinal:
                item = new LongitudinalItemViewModel(longitudinal, longitudinals);
                break;
            case Compartment compartment:
                item = new CompartmentItemViewModel(compartment, projectManager.GetCategories(), ownerViewModel);
                break;
        }
        ownerViewModel.Replace(item);
    }

    /// <summary>
    /// Walks two levels: the Project node's children are the envelope and the group headers, and
    /// their Items are the object rows. A row matches on its first Rhino id only. For example, if
    /// Rhino selects ids A and B, a section row whose first id is A becomes active and a deck row
    /// whose first id is C is untouched.
    /// </summary>
    private void SetSelection(IEnumerable<Guid> rhinoIds,bool select)
    {
        // Without an envelope no outline was built, so there is nothing to select.
        if (projectNode == null) return;
        // A hash set keeps the lookup constant per row however many ids the event carries.
        var rhinoIdSet = new HashSet<Guid>(rhinoIds);

        foreach (var item in projectNode.Items)
        {
            foreach (var i in item.Items)
            {
                // RhinoId is null for rows without a data object, which keeps placeholder and
                // header rows out of the match.
                if (i.RhinoId != null && rhinoIdSet.Contains(i.RhinoId.Value))
                {
                    // Setting IsActive also calls back into the Rhino service with the row's ids,
                    // so each match sends a selection call back to Rhino.
                    i.IsActive = select;
                }
            }
        }
    }
    /// <summary>
    /// Only rows that are currently active are reset, so inactive rows make no selection call to
    /// Rhino.
    /// </summary>
    private void DeselectAll()
    {
        if (projectNode == null) return;
        foreach (var item in projectNode.Items)
        {
            foreach (var i in item.Items)
            {
                if (i.IsActive)
                {
                    i.IsActive = false;
                }
            }
        }
    }
    /// <summary>
    /// Rebuilds the header nodes from the project and tells the view that the root collection was
    /// replaced; when the project has no envelope, FillItems does nothing and the previous tree
    /// stays in place.
    /// </summary>
    private void ProjectManager_RefreshOutline()
    {
        FillItems(project);
        RaisePropertyChanged(nameof(Items));
    }

    #region main tree population logic
    /// <summary>
    /// Creates a new set of header nodes from the project's lists, then hangs them under a single
    /// expanded "Project" node. The display order is envelope, sections, decks, longitudinals,
    /// subcompartments, compartments, which differs from the order in which the headers are built.
    /// Earlier nodes are simply dropped along with the old collection.
    /// </summary>
    private void FillItems(LoadStationProject project)
    {
        if (project.Envelope != null)
        {
            Items = new ObservableCollection<TreeViewItemViewModel>();

            projectNode = new ProjectItemViewModel("Project") { IsNodeExpanded = true };
            Items.Add(projectNode);


            envelope = new EnvelopeItemViewModel(project.Envelope);

            sections = new SectionsHeaderItemViewModel();
            project.Sections.ForEach(s => sections.Add(new SectionItemViewModel(s, sections)));
            sections.AddEmptyItem();
            
            decks = new DecksHeaderItemViewModel();
            project.Decks.ForEach(d => decks.Add(new DeckItemViewModel(d,decks)));
            decks.AddEmptyItem();
            
            longitudinals = new  LongitudinalsHeaderItemViewModel();
            project.Longitudinals.ForEach(l => longitudinals.Add(new LongitudinalItemViewModel(l, longitudinals)));
            longitudinals.AddEmptyItem();
            
            compartments = new CompartmentsHeaderItemViewModel();
            // GetCategories is called once per compartment row, not once per refresh.
            project.Compartments.ForEach(c => compartments.Add(new CompartmentItemViewModel(c, projectManager.GetCategories(), compartments)));
            compartments.AddEmptyItem();
            
            subCompartments = new SubcompartmentsHeaderItemViewModel();
            project.SubCompartments.ForEach(c => subCompartments.Add(new CompartmentItemViewModel(c, projectManager.GetCategories(), subCompartments)));
            subCompartments.AddEmptyItem();
                 
            
            projectNode.Add(envelope);
            projectNode.Add(sections);
            projectNode.Add(decks);
            projectNode.Add(longitudinals);
            projectNode.Add(subCompartments);
            projectNode.Add(compartments);
        }
    }
    #endregion

    /// <summary>
    /// Mirrors BindEventHandlers handler for handler, including the plug-in's units event, so the
    /// view model no longer receives any of these events.
    /// </summary>
    public void Dispose()
    {
        rhinoService.ObjectsSelected -= RhinoService_ObjectsSelected;
        rhinoService.ObjectsDeselected -= RhinoService_ObjectsDeselected;
        rhinoService.AllObjectsDeselected -= RhinoService_AllObjectsDeselected;
        projectManager.ObjectAdded -= ProjectManager_ObjectAdded;
        projectManager.ObjectDeleted -= ProjectManager_ObjectDeleted;
        projectManager.ObjectInvalidated -= ProjectManager_ObjectInvalidated;
        projectManager.ObjectReplaced -= ProjectManager_ObjectReplaced;
        LoadStationRhinoPlugIn.Instance.DocumentUnitsChanged -= Instance_DocumentUnitsChanged;

    }

    /// <summary>
    /// Must be called after construction for the tree to follow Rhino and the project; each extra
    /// call attaches every handler again, so each event would then be handled more than once.
    /// </summary>
    public void BindEventHandlers()
    {
        rhinoService.ObjectsSelected += RhinoService_ObjectsSelected;
        rhinoService.ObjectsDeselected += RhinoService_ObjectsDeselected;
        rhinoService.AllObjectsDeselected += RhinoService_AllObjectsDeselected;
        projectManager.ObjectAdded += ProjectManager_ObjectAdded;
        projectManager.ObjectDeleted += ProjectManager_ObjectDeleted;
        projectManager.ObjectInvalidated += ProjectManager_ObjectInvalidated;
        projectManager.ObjectReplaced += ProjectManager_ObjectReplaced;
        LoadStationRhinoPlugIn.Instance.DocumentUnitsChanged += Instance_DocumentUnitsChanged;
    }

    #region Commands

    private RelayCommand runTest;
    /// <summary>
    /// Switches the active document's model units to meters with scaling turned off, so geometry
    /// keeps its numeric coordinates.
    /// </summary>
    public RelayCommand RunTest => runTest ??= new RelayCommand(() =>
    {
        RhinoDoc.ActiveDoc.AdjustModelUnitSystem(UnitSystem.Meters, false);
    });

    private RelayCommand clearState;
    /// <summary>
    /// Discards the current tree state, including expansion and active rows, by rebuilding it from
    /// the project.
    /// </summary>
    public RelayCommand ClearState => clearState ??= new RelayCommand(() =>
    {
        ProjectManager_RefreshOutline();
    });

    #endregion

}

/// <summary>
/// Base row of the tree: it wraps one project object, or none for headers, together with its parent
/// header, and derives button visibility, font weights and the invalid mark from that object.
/// </summary>
public class TreeViewItemViewModel : ViewModel
{

    private RhinoMappedObject data;

    public TreeViewItemViewModel(string title, RhinoMappedObject data, HeaderItemViewModel parentViewModel)
    {
        this.data = data;
        this.parentViewModel = parentViewModel;
        Title = title;

        Items = new ObservableCollection<TreeViewItemViewModel>();
    }
    /// <summary>
    /// First of the object's Rhino ids, or null when the row has no data object.
    /// </summary>
    public Guid? RhinoId => data?.RhinoIds.FirstOrDefault();
    public RhinoMappedObject DataObject => data;
    /// <summary>
    /// A row shows its Show button when its object is hidden. A header shows it when any child
    /// does, which recurses through nested headers. For example, a header with one hidden and one
    /// visible row shows both Show and Hide.
    /// </summary>
    public Visibility ShowButtonVisibility
    {
        get
        {
            if (this is HeaderItemViewModel)
            {
                var haveHiddenItems = Items.Any(i => i.ShowButtonVisibility == Visibility.Visible);
                return haveHiddenItems ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                return data.IsVisible ? Visibility.Collapsed : Visibility.Visible;
            }
        }
    }
    /// <summary>
    /// Counterpart of ShowButtonVisibility: a row shows Hide while its object is visible, and a
    /// header shows it when any child does.
    /// </summary>
    public Visibility HideButtonVisibility
    {
        get
        {
            if (this is HeaderItemViewModel)
            {
                var haveVisibleItems = Items.Any(i => i.HideButtonVisibility == Visibility.Visible);
                return haveVisibleItems ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                return data.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
    public virtual Visibility CalculateButtonVisibility => Visibility.Collapsed;
    public bool IsNodeExpanded { get; set; }
    public virtual string Title { get; set; }
    private bool isActive;
    protected readonly HeaderItemViewModel parentViewModel;
    /// <summary>
    /// Every assignment, even of the same value, refreshes both font weights and calls
    /// SetSelection, which pushes the state to Rhino.
    /// </summary>
    public bool IsActive
    {
        get => isActive;
        set
        {
            isActive = value;
            RaisePropertyChanged(nameof(IsActive));
            RaisePropertyChanged(nameof(TitleFontWeight));
            RaisePropertyChanged(nameof(DetailInfoFontWeight));
            SetSelection();
        }
    }
    /// <summary>
    /// Sends all of the object's Rhino ids, unlike RhinoId, which reports only the first.
    /// </summary>
    protected virtual void SetSelection()
    {
        LoadStationRhinoPlugIn.Instance.RhinoService.SetSelection(DataObject.RhinoIds, IsActive, null);
    }
    public System.Windows.FontWeight TitleFontWeight => IsActive ? FontWeights.Bold : FontWeights.Normal;
    public System.Windows.FontWeight DetailInfoFontWeight => IsActive ? FontWeights.SemiBold : FontWeights.Thin;
    private RelayCommand showItem;
    /// <summary>
    /// On a header the command shows every child and refreshes each child's buttons; on a row it
    /// shows that object and asks the parent header to recompute its buttons. Either way the node's
    /// own buttons are refreshed last.
    /// </summary>
    public RelayCommand ShowItem => showItem ??= new RelayCommand(() =>
    {
        if (this is HeaderItemViewModel)
        {
            foreach (var item in Items)
            {
                // Inside the loop IsLockedItem is read from the header, not from the child row.
                LoadStationRhinoPlugIn.Instance.ProjectManager.SetVisibility(item.data, true, IsLockedItem);
                item.RaiseVisibilityChanged();
            }
        }
        else
        {
            LoadStationRhinoPlugIn.Instance.ProjectManager.SetVisibility(data, true, IsLockedItem);
            parentViewModel?.RaiseVisibilityChanged();
        }
        RaisePropertyChanged(nameof(ShowButtonVisibility));
        RaisePropertyChanged(nameof(HideButtonVisibility));
    });

    /// <summary>
    /// Private, yet callable on other rows because access in C# is checked per class; headers and
    /// rows use it to refresh each other.
    /// </summary>
    private void RaiseVisibilityChanged()
    {
        RaisePropertyChanged(nameof(ShowButtonVisibility));
        RaisePropertyChanged(nameof(HideButtonVisibility));
    }
    private RelayCommand hideItem;
    /// <summary>
    /// Mirror image of ShowItem, passing false to hide the header's children or the single row.
    /// </summary>
    public RelayCommand HideItem => hideItem ??= new RelayCommand(() =>
    {
        if (this is HeaderItemViewModel)
        {
            foreach (var item in Items)
            {
                LoadStationRhinoPlugIn.Instance.ProjectManager.SetVisibility(item.data, false, IsLockedItem);
                item.RaiseVisibilityChanged();
            }
        }
        else
        {
            LoadStationRhinoPlugIn.Instance.ProjectManager.SetVisibility(data, false, IsLockedItem);
            parentViewModel?.RaiseVisibilityChanged();
        }

        RaisePropertyChanged(nameof(ShowButtonVisibility));
        RaisePropertyChanged(nameof(HideButtonVisibility));
    });

    private RelayCommand regenerate;
    /// <summary>
    /// Asks the plug-in to regenerate the row's object and shows the error text when the returned
    /// status is false. The invalid mark is re-raised whatever the outcome, and the parent header
    /// forwards that change upward.
    /// </summary>
    public RelayCommand Regenerate => regenerate ??= new RelayCommand(() =>
    {

        var result = LoadStationRhinoPlugIn.Instance.Regenerate(data);

        if (!result.Status)
        {
            MessageBox.Show(result.ErrorText, "Regeneration Failed", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        RaisePropertyChanged(nameof(InvalidMarkVisibility));
    });

    /// <summary>
    /// Passed to the visibility calls of ShowItem and HideItem; false unless a subclass overrides
    /// it.
    /// </summary>
    public virtual bool IsLockedItem => false;

    public virtual string DetailedInfo
    {
        get;
    }
    
    public virtual Visibility CategoryBadgeVisibility => Visibility.Collapsed;
    public virtual SolidColorBrush BadgeColor { get; }
    public virtual string BadgeText { get; }
    public virtual SolidColorBrush BadgeForeground => new(Colors.White);
    public virtual SolidColorBrush BadgeBorderBrush => new(Colors.Transparent);

    /// <summary>
    /// Reads the object's Invalid flag live on each get; headers override this because they have no
    /// data object.
    /// </summary>
    public virtual Visibility InvalidMarkVisibility => data.Invalid ? Visibility.Visible : Visibility.Collapsed;

    public ObservableCollection<TreeViewItemViewModel> Items { get; protected set; }

    /// <summary>
    /// Used by the invalidate path: it only re-raises the property, which re-reads the current
    /// flag.
    /// </summary>
    internal void RefreshValidState()
    {
        RaisePropertyChanged(nameof(InvalidMarkVisibility));
    }
    /// <summary>
    /// Marks a placeholder row; such rows are left out of ItemCount, and the two visibility
    /// properties below swap which controls it shows.
    /// </summary>
    public bool EmptyListItem { get; set; }
    
    public Visibility RealItemControlsVisibility => EmptyListItem ? Visibility.Collapsed : Visibility.Visible;
    public Visibility RealItemControlsVisibilityNot => EmptyListItem ? Visibility.Visible : Visibility.Collapsed;

}


/// <summary>
/// Group node without a data object. It owns its child rows, listens to their changes and derives
/// its own buttons, invalid mark and count from them.
/// </summary>
public class HeaderItemViewModel : TreeViewItemViewModel
{
    public HeaderItemViewModel(string title, bool sort = false, string sortPropertyName = nameof(Title)) : base(title,null,null)
    {
        // Sorting is applied to the default collection view of Items, which is what a WPF control
        // bound directly to the collection displays; the underlying list keeps insertion order, so
        // the index used in Replace refers to that list.
        if (sort)
        {
            ICollectionView view = CollectionViewSource.GetDefaultView(Items);
            // DeferRefresh makes the view re-sort once, when the using block ends, instead of on
            // each change to the sort descriptions.
            using (view.DeferRefresh())
            {
                view.SortDescriptions.Add(new SortDescription(sortPropertyName, ListSortDirection.Ascending));
            }
        }
    }

    /// <summary>
    /// Counts real rows only; three rows plus one placeholder give "(3 items)".
    /// </summary>
    public string ItemCount => $"({Items.Count(i => !i.EmptyListItem)} items)";
    public override Visibility InvalidMarkVisibility =>
        Items.Any(i => i.InvalidMarkVisibility == Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>
    /// Subscribes before inserting so the child's later changes reach the header, then re-raises
    /// every aggregate, since a new child can change any of them.
    /// </summary>
    public void Add(TreeViewItemViewModel surface)
    {
        surface.PropertyChanged += Surface_PropertyChanged;
        Items.Add(surface);
        RaisePropertyChanged(nameof(ShowButtonVisibility));
        RaisePropertyChanged(nameof(HideButtonVisibility));
        RaisePropertyChanged(nameof(InvalidMarkVisibility));
        RaisePropertyChanged(nameof(ItemCount));
    }
    
    protected virtual Func<TreeViewItemViewModel, object> GetKeySelector()
    {
        return null;
    }

    /// <summary>
    /// A child's invalid-mark change is forwarded as the header's own. A Show-button change
    /// refreshes both of the header's buttons, because both are derived from the same child
    /// visibility and children raise the two together.
    /// </summary>
    private void Surface_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(InvalidMarkVisibility))
        {
            RaisePropertyChanged(nameof(InvalidMarkVisibility));
        }

        if (e.PropertyName == nameof(ShowButtonVisibility))
        {
            RaisePropertyChanged(nameof(ShowButtonVisibility));
            RaisePropertyChanged(nameof(HideButtonVisibility));
        }
    }

    /// <summary>
    /// Matches by Equals on the data object and unsubscribes before removing, so a dropped row no
    /// longer affects the header; an object with no row does nothing.
    /// </summary>
    public void Remove(RhinoMappedObject obj)
    {
        var item = Items.FirstOrDefault(i => i.DataObject.Equals(obj));
        if (item != null)
        {
            item.PropertyChanged -= Surface_PropertyChanged;
            Items.Remove(item);
            RaisePropertyChanged(nameof(ItemCount));
        }
    }
    /// <summary>
    /// The index is taken before removal, so the new row lands in the old slot. For example,
    /// replacing c in [a, b, c, d] leaves [a, b, d], then inserts at 2, giving [a, b, new, d]. When
    /// no row has the same Id, the new row is discarded.
    /// </summary>
    public void Replace(TreeViewItemViewModel newObject)
    {
        var item = Items.FirstOrDefault(i => i.DataObject.Id == newObject.DataObject.Id);
        if (item != null)
        {
            var index = Items.IndexOf(item);
            Remove(item.DataObject);
            newObject.PropertyChanged += Surface_PropertyChanged;
            Items.Insert(index, newObject);
        }
    }
    
    /// <summary>
    /// Looks the row up by data Id and makes it re-read its Invalid flag; the header's listener
    /// then refreshes the header's own mark.
    /// </summary>
    public void Invalidate(Guid id)
    {
        var item = Items.FirstOrDefault(i => i.DataObject.Id == id);
        if (item != null)
        {
            item.RefreshValidState();
        }
    }

    public void RemoveEmptyItem()
    {
    }

    internal void AddEmptyItem()
    {
    }
}
/// <summary>
/// Unsorted root node; its children are the envelope and the group headers that FillItems adds.
/// </summary>
public class ProjectItemViewModel : HeaderItemViewModel
{
    public ProjectItemViewModel(string title):base(title)
    {

    }

    #region Commands

    private RelayCommand showProjectSettingsWindow;
    /// <summary>
    /// Each invocation builds a new settings window and subscribes to its save event, shown
    /// semi-modal over the Rhino main window.
    /// </summary>
    public RelayCommand ShowProjectSettingsWindow => showProjectSettingsWindow ??= new RelayCommand(() =>
    {
        var view = new ProjectSettingsView(new ProjectSettingsViewModel(LoadStationRhinoPlugIn.Instance.Project,
                                                                        LoadStationRhinoPlugIn.Instance.ProjectManager,
                                                                        LoadStationRhinoPlugIn.Instance.RhinoService));

        view.OnSave += View_OnSave;


        view.ShowSemiModal(RhinoApp.MainWindowHandle());
    });

    /// <summary>
    /// The saved project is passed on to the project manager, not applied to this tree directly.
    /// </summary>
    private void View_OnSave(object sender, LoadStationProject project)
    {
        LoadStationRhinoPlugIn.Instance.ProjectManager.UpdateProject(project);
    }


    #endregion
}

/// <summary>
/// Sorted by each section row's Position instead of by title.
/// </summary>
public class SectionsHeaderItemViewModel : HeaderItemViewModel
{
    public SectionsHeaderItemViewModel() : base("Sections", true, nameof(SectionItemViewModel.Position))
    {

    }

    #region Commands

    private RelayCommand showCreationWindow;
    /// <summary>
    /// Each invocation starts a blank Section in a new creation window.
    /// </summary>
    public RelayCommand ShowCreationWindow => showCreationWindow ??= new RelayCommand(() =>
    {
        var window = MainPanel.CreateCreationView(new SectionCreationViewModel(new Section(), LoadStationRhinoPlugIn.Instance.ProjectManager));
        window.ShowSemiModal(RhinoApp.MainWindowHandle());
    });

    /// <summary>
    /// Key used for sections is the Position of a section row.
    /// </summary>
    protected override Func<TreeViewItemViewModel, object> GetKeySelector()
    {
        return (item) =>
        {
            var si = item as SectionItemViewModel;
            return si.Position;
        };
    }



    #endregion
}

public class DecksHeaderItemViewModel : HeaderItemViewModel
{
    /// <summary>
    /// Deck rows are shown sorted by title.
    /// </summary>
    public DecksHeaderItemViewModel() : base("Decks", true, nameof(DeckItemViewModel.Title))
    {

    }

    #region Commands

    private RelayCommand showCreationWindow;
    /// <summary>
    /// Each invocation starts a blank Deck in a new creation window.
    /// </summary>
    public RelayCommand ShowCreationWindow => showCreationWindow ??= new RelayCommand(() =>
    {
        var window = MainPanel.CreateCreationView(new DeckCreationViewModel(new Deck(), LoadStationRhinoPlugIn.Instance.ProjectManager));
        window.ShowSemiModal(RhinoApp.MainWindowHandle());
    });

    #endregion


}
public class LongitudinalsHeaderItemViewModel : HeaderItemViewModel 
{
    /// <summary>
    /// Longitudinal rows are shown sorted by title.
    /// </summary>
    public LongitudinalsHeaderItemViewModel() : base("Longitudinals",true,nameof(LongitudinalItemViewModel.Title))
    {

    }

    #region Commands

    private RelayCommand showCreationWindow;
    /// <summary>
    /// Each invocation starts a blank Longitudinal in a new creation window.
    /// </summary>
    public RelayCommand ShowCreationWindow => showCreationWindow ??= new RelayCommand(() =>
    {
        var window = MainPanel.CreateCreationView(new LongitudinalCreationViewModel(new Longitudinal(), LoadStationRhinoPlugIn.Instance.ProjectManager));
        window.ShowSemiModal(RhinoApp.MainWindowHandle()); 
    });


    #endregion
}
