using Rhino.Commands;

using RhinoWindows.Controls;
using System.Windows;

namespace GarroVan.Commands;

//
//  ---
//  The Guid is required to be unique among all Rhino plug-ins and panels.
//  Use GuidGen.exe or Guid.NewGuid() to generate a unique number.
//  ---
//
[System.Runtime.InteropServices.Guid("0874C691-A083-4C05-9E31-96C2C63F7C7E")]
public class LoadStationPanelHost : WpfElementHost
{
    /// <summary>
    /// Panel host that wraps the WPF main panel for the document with serial docSn, at an initial
    /// size of 300 by 750.
    /// </summary>
    public LoadStationPanelHost(uint docSn) : base(new Views.MainPanel(docSn))
    {
        Size = new System.Drawing.Size(300, 750);
    }
}
