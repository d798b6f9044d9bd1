/*
 * Registers the plug-in's dockable panel when the command object is created and opens that panel
 * when the command runs. The constructor also assigns MainPanel.CreateCreationView a factory that
 * wraps a view model in a SectionCreationView.CreationView. It then stores itself in Instance and
 * loads the panel icon from a Resources folder next to the assembly.
 */
using GarroVan.Core.Data;
using GarroVan.PlugIn.Views.BoundryCreationView.Base;
using GarroVan.Views;
using MahApps.Metro.Controls;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.UI;
using System.IO;
using System.Reflection;

namespace GarroVan.Commands;
public class LoadStationInitCommand : Rhino.Commands.Command
{
    public LoadStationInitCommand()
    {
        MainPanel.CreateCreationView = (vm) =>
        {
            return new PlugIn.Views.SectionCreationView.CreationView(vm);
        };

        Instance = this;
        System.Drawing.Icon opIcon;

        try
        {
            var currentAssemblylocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var path = Path.Combine(currentAssemblylocation, "Resources", "favicon.ico");
            opIcon = new System.Drawing.Icon(path);
        }
        catch (Exception)
        {
            // If the icon file cannot be read, for example because the Resources folder is
            // missing, the stock Windows logo is used instead so panel registration still happens.
            opIcon = System.Drawing.SystemIcons.WinLogo;
        }

        Panels.RegisterPanel(LoadStationRhinoPlugIn.Instance, typeof(LoadStationPanelHost), "Load Station Rhino", opIcon);
    }

    public static LoadStationInitCommand Instance { get; private set; }

    public override string EnglishName => "LoadStationRhino";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        Guid panelId = typeof(LoadStationPanelHost).GUID;
        // The panel is opened only when it is hidden, so running the command while the panel is
        // visible changes nothing.
        if (!Panels.IsPanelVisible(panelId))
            Panels.OpenPanel(panelId);

        return Result.Success;
    }
}
