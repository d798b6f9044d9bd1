/*
 * Tree nodes for the three surface kinds: sections, decks and longitudinals. Each node shows the
 * surface position with the document unit name, or "Custom Object" when a custom object is set.
 * Each kind has a fixed badge color and lazily built edit and delete commands. Edit opens the
 * matching creation view model through MainPanel.CreateCreationView, and delete asks for
 * confirmation, calls ProjectManager and refreshes the parent header.
 */
using Eto.Forms;

using GarroVan.Core.Data.Surfaces;
using GarroVan.PlugIn;
using System.Windows.Media;


using static GarroVan.PlugIn.RhinoHelpers.RhinoExtensions;

using RelayCommand = Eto.Forms.RelayCommand;
using Rhino.UI.Controls;
using GarroVan.PlugIn.Views.SectionCreationView;
using GarroVan.PlugIn.Views.EnvelopeInfo;
using Rhino.Geometry;
using Eto.Drawing;
using Rhino.Display;
using RhinoWindows;
using GarroVan.PlugIn.Views.BoundryCreationView.Base;

namespace GarroVan.Views.OutlineTreeView.ViewModels;

public class SectionItemViewModel : SurfaceItemViewModel<Section>
{
    private RelayCommand showEditWindow;
    private RelayCommand delete;

    public SectionItemViewModel(Section surface, HeaderItemViewModel headerItemViewModel)
        : base(surface, headerItemViewModel)
    {

    }

    /// <summary>
    /// An unset Position prints as 0 through GetValueOrDefault, and the format string comes from
    /// GetFormatStringForUnit applied to "F3".
    /// </summary>
    public override string DetailedInfo => surface.CustomObjectId.HasValue
        ? "Custom Object"
        : $"@ {surface.Position.GetValueOrDefault().ToString(LoadStationRhinoPlugIn.GetFormatStringForUnit("F3"))} {LoadStationRhinoPlugIn.GetUnitName()}";


    public RelayCommand ShowEditWindow => showEditWindow ??= new RelayCommand(() =>
    {
        // The creation view model wraps this same surface object, so the edit window works on the
        // node's section.
        SectionCreationViewModel sectionCreationViewModel = new(surface, LoadStationRhinoPlugIn.Instance.ProjectManager);
        var window = MainPanel.CreateCreationView(sectionCreationViewModel);
        window.ShowSemiModal(Rhino.RhinoApp.MainWindowHandle());

    });

    public RelayCommand Delete => delete ??= new RelayCommand(() =>
    {
        // The parent is refreshed only after a Yes answer and a successful DeleteSection;
        // otherwise the node stays as it is.
        if (Rhino.UI.Dialogs.ShowMessage("Are you sure?", $"Deleting Section {surface.Title}", Rhino.UI.ShowMessageButton.YesNo, Rhino.UI.ShowMessageIcon.Question) == Rhino.UI.ShowMessageResult.Yes)
            if (LoadStationRhinoPlugIn.Instance.ProjectManager.DeleteSection(surface).Status)
                parentViewModel?.RefreshValidState();
    });

    /// <summary>
    /// Section badges are red with empty text, deck badges blue and longitudinal badges green.
    /// </summary>
    public override SolidColorBrush BadgeColor => ColorPallette.RedColorBrush;

    public override string BadgeText => "";

    /// <summary>
    /// Returns the nullable Position boxed as object, so it is null when unset, whereas
    /// DetailedInfo shows 0 in that case.
    /// </summary>
    public object Position => surface.Position;
}

public class DeckItemViewModel : SurfaceItemViewModel<Deck>
{
    private RelayCommand showEditWindow;
    private RelayCommand delete;

    public DeckItemViewModel(Deck surface, HeaderItemViewModel headerItemViewModel)
        : base(surface, headerItemViewModel)
    {

    }

    public override string DetailedInfo => surface.CustomObjectId.HasValue
        ? "Custom Object"
        : $"@ {surface.Position.GetValueOrDefault().ToString(LoadStationRhinoPlugIn.GetFormatStringForUnit("F3"))} {LoadStationRhinoPlugIn.GetUnitName()}";


    public RelayCommand ShowEditWindow => showEditWindow ??= new RelayCommand(() =>
    {
        // The deck creation view model is built inline around this deck and handed straight to
        // MainPanel.
        var window = MainPanel.CreateCreationView(new DeckCreationViewModel(surface, LoadStationRhinoPlugIn.Instance.ProjectManager));
        window.ShowSemiModal(Rhino.RhinoApp.MainWindowHandle());
    });

    public RelayCommand Delete => delete ??= new RelayCommand(() =>
    {
        // Follows the same confirm, delete and refresh sequence as the section node, using
        // DeleteDeck.
        if (Rhino.UI.Dialogs.ShowMessage("Are you sure?", $"Deleting Deck {surface.Title}", Rhino.UI.ShowMessageButton.YesNo, Rhino.UI.ShowMessageIcon.Question) == Rhino.UI.ShowMessageResult.Yes)
            if (LoadStationRhinoPlugIn.Instance.ProjectManager.DeleteDeck(surface).Status)
                parentViewModel?.RefreshValidState();
    });

    public override SolidColorBrush BadgeColor => ColorPallette.BlueColorBrush;

    public override string BadgeText => "";
}

public class LongitudinalItemViewModel : SurfaceItemViewModel<Longitudinal>
{
    private RelayCommand showEditWindow;
    private RelayCommand delete;

    public LongitudinalItemViewModel(Longitudinal surface, HeaderItemViewModel headerItemViewModel)
        : base(surface, headerItemViewModel)
    {

    }

    /// <summary>
    /// A positive position is tagged (PS), and zero or a negative value is tagged (SB): 2.0 reads
    /// (PS), while -2.0 and 0 read (SB). An unset position counts as 0.
    /// </summary>
    public override string DetailedInfo => surface.CustomObjectId.HasValue
        ? "Custom Object"
        : $"@ {surface.Position.GetValueOrDefault().ToString(LoadStationRhinoPlugIn.GetFormatStringForUnit("F3"))} {LoadStationRhinoPlugIn.GetUnitName()} {(surface.Position.GetValueOrDefault() > 0 ? "(PS)" : "(SB)")}";

    public RelayCommand ShowEditWindow => showEditWindow ??= new RelayCommand(() =>
    {
        var window = MainPanel.CreateCreationView(new LongitudinalCreationViewModel(surface, LoadStationRhinoPlugIn.Instance.ProjectManager));
        window.ShowSemiModal(Rhino.RhinoApp.MainWindowHandle());
    });

    public RelayCommand Delete => delete ??= new RelayCommand(() =>
    {
        // Only a Yes answer followed by a successful DeleteLongitudinal refreshes the parent.
        if (Rhino.UI.Dialogs.ShowMessage("Are you sure?", $"Deleting Longitudinal {surface.Title}", Rhino.UI.ShowMessageButton.YesNo, Rhino.UI.ShowMessageIcon.Question) == Rhino.UI.ShowMessageResult.Yes)
            if (LoadStationRhinoPlugIn.Instance.ProjectManager.DeleteLongitudinal(surface).Status)
                parentViewModel?.RefreshValidState();
    });

    public override SolidColorBrush BadgeColor => ColorPallette.GreenColorBrush;

    public override string BadgeText => "";
}
