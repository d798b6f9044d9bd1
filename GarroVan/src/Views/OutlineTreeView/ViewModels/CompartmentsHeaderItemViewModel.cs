/*
 * View models for the compartment nodes of the outline tree. Two header nodes open the creation
 * window for a new compartment or sub-compartment. Item nodes show a compartment with its category
 * badge and offer edit, info and delete commands. An envelope node is a locked compartment that
 * can be swapped. Every command reaches the project through the plug-in's singleton ProjectManager
 * and RhinoService, and each is built on first read and cached in its field.
 */
using Eto.Forms;

using GarroVan.Core.Data;
using GarroVan.PlugIn;
using GarroVan.PlugIn.Views.CompartmentCreation;
using GarroVan.PlugIn.Views.CompartmentInfo;
using GarroVan.PlugIn.Views.EnvelopeInfo;

using RhinoWindows;

using System.Collections.Generic;
using System.Linq;

using RelayCommand = Eto.Forms.RelayCommand;

namespace GarroVan.Views.OutlineTreeView.ViewModels;

public class CompartmentsHeaderItemViewModel : HeaderItemViewModel
{
    private RelayCommand showCreationWindow;

    public CompartmentsHeaderItemViewModel()
        : base("Compartments", true)
    {
    }

    public RelayCommand ShowCreationWindow => showCreationWindow ??= new RelayCommand(() =>
    {
        // Each run builds a new, empty Compartment for the window and shows the window
        // semi-modally, owned by Rhino's main window.
        CompartmentCreationView window = new(new Compartment(), LoadStationRhinoPlugIn.Instance.ProjectManager);
        window.ShowSemiModal(Rhino.RhinoApp.MainWindowHandle());
    });
}

public class SubcompartmentsHeaderItemViewModel : HeaderItemViewModel
{
    private RelayCommand showCreationWindow;

    public SubcompartmentsHeaderItemViewModel()
        : base("Sub-Compartments", true)
    {
    }

    public RelayCommand ShowCreationWindow => showCreationWindow ??= new RelayCommand(() =>
    {
        // Works like the compartment header above, except that the new Compartment has IsSub set.
        CompartmentCreationView window = new(new Compartment() { IsSub = true }, LoadStationRhinoPlugIn.Instance.ProjectManager);
        window.ShowSemiModal(Rhino.RhinoApp.MainWindowHandle());
    });
}

public class CompartmentItemViewModel : TreeViewItemViewModel
{
    private readonly Compartment compartment;
    private readonly Category category;
    private RelayCommand showEditWindow;
    private RelayCommand showInfoWindow;
    private RelayCommand delete;
    /// <summary>
    /// The category is looked up once here by CategoryId and stays null when nothing matches. Later
    /// changes to the list or to the compartment's CategoryId do not update the badge.
    /// </summary>
    public CompartmentItemViewModel(Compartment compartment, List<Category> categories, HeaderItemViewModel headerItemViewModel)
        : base(compartment.Title, compartment, headerItemViewModel)
    {
        this.compartment = compartment;
        category = categories.FirstOrDefault(c => c.Id == compartment.CategoryId);
    }

    public override string DetailedInfo => string.Empty;

    /// <summary>
    /// When an id is set the title reads "C1 - Fuel", otherwise just "Fuel". The setter writes only
    /// base.Title, so the getter keeps reading from the compartment.
    /// </summary>
    public override string Title
    {
        get
        {
            if (!string.IsNullOrEmpty(compartment.CompartmentId))
                return $"{compartment.CompartmentId} - {compartment.Title}";
            return compartment.Title;
        }
        set
        {
            base.Title = value;
        }
    }

    public RelayCommand ShowEditWindow => showEditWindow ??= new RelayCommand(() =>
    {
        CompartmentCreationView creationWindow = new(compartment, LoadStationRhinoPlugIn.Instance.ProjectManager);
        creationWindow.ShowSemiModal(Rhino.RhinoApp.MainWindowHandle());
    });

    public RelayCommand ShowInfoWindow => showInfoWindow ??= new RelayCommand(() =>
    {
        // An Envelope gets its own info view, and every other compartment gets the general one.
        if (compartment is Envelope)
        {
            EnvelopeInfoView infoWindow = new((Envelope)compartment, LoadStationRhinoPlugIn.Instance.ProjectManager, LoadStationRhinoPlugIn.Instance.RhinoService);
            infoWindow.ShowSemiModal(Rhino.RhinoApp.MainWindowHandle());
        }
        else
        {
            CompartmentInfoView infoWindow = new(compartment, LoadStationRhinoPlugIn.Instance.ProjectManager, LoadStationRhinoPlugIn.Instance.RhinoService);
            infoWindow.ShowSemiModal(Rhino.RhinoApp.MainWindowHandle());
        }
    });

    public RelayCommand Delete => delete ??= new RelayCommand(() =>
    {
        // Answering No does nothing. After a successful delete the parent header, if present,
        // rechecks its valid state, while a failed delete gives no message here.
        if (Rhino.UI.Dialogs.ShowMessage("Are you sure?", $"Deleting Compartment {compartment.CompartmentId}", Rhino.UI.ShowMessageButton.YesNo, Rhino.UI.ShowMessageIcon.Question) == Rhino.UI.ShowMessageResult.Yes)
            if (LoadStationRhinoPlugIn.Instance.ProjectManager.DeleteCompartment(compartment).Status)
                parentViewModel?.RefreshValidState();
    });

    public override System.Windows.Visibility CalculateButtonVisibility => System.Windows.Visibility.Visible;

    public override System.Windows.Visibility CategoryBadgeVisibility => System.Windows.Visibility.Visible;

    /// <summary>
    /// With a category, the badge uses its RGB at full alpha with white text; without one, it is
    /// transparent with black "N/A". New brushes are created on every read.
    /// </summary>
    public override System.Windows.Media.SolidColorBrush BadgeColor => category == null ? new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent) : new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, category.R, category.G, category.B));

    public override System.Windows.Media.SolidColorBrush BadgeForeground => category == null ? new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black) : new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);

    public override System.Windows.Media.SolidColorBrush BadgeBorderBrush => new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);

    public override string BadgeText => category == null ? "N/A" : category.CategoryId;

    /// <summary>
    /// Selects the node's Rhino objects, labelled by CompartmentId or, when that is empty, by
    /// Title.
    /// </summary>
    protected override void SetSelection()
    {
        var title = string.IsNullOrEmpty(compartment.CompartmentId) ? compartment.Title : compartment.CompartmentId;
        LoadStationRhinoPlugIn.Instance.RhinoService.SetSelection(DataObject.RhinoIds, IsActive, title);
    }
}

public class EnvelopeItemViewModel : CompartmentItemViewModel
{
    private RelayCommand changeEnvelop;
    /// <summary>
    /// An envelope is given an empty category list, so its badge always reads N/A, and it has a
    /// null header.
    /// </summary>
    public EnvelopeItemViewModel(Envelope envelope)
        : base(envelope, new List<Category>(), null)
    {

    }

    public RelayCommand ChangeEnvelop => changeEnvelop ??= new RelayCommand(() =>
    {
        // Swapping the envelope is handed to ProjectManager.SelectEnvelope.
        LoadStationRhinoPlugIn.Instance.ProjectManager.SelectEnvelope(true);
    });

    public override bool IsLockedItem => true;
}
