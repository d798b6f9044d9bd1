/*
 * Generic base for surface tree nodes. It keeps the typed surface, which is also passed to the
 * base as the node's data.
 */
using GarroVan.Core.Data.Surfaces;
using GarroVan.PlugIn;


namespace GarroVan.Views.OutlineTreeView.ViewModels;

public class SurfaceItemViewModel<T> : TreeViewItemViewModel
    where T : OpenSurface
{
    protected T surface;
    public SurfaceItemViewModel(T surface, HeaderItemViewModel headerItemViewModel)
        : base(surface.Title, surface, headerItemViewModel)
    {
        this.surface = surface;
    }

    /// <summary>
    /// Forwards the node's Rhino ids, its active state and the surface title to RhinoService.
    /// </summary>
    protected override void SetSelection()
    {
        LoadStationRhinoPlugIn.Instance.RhinoService.SetSelection(DataObject.RhinoIds, IsActive, surface.Title);
    }
}
