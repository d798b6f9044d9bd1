// Stands in for Rhino itself (the host CAD program, not rebuilt): a short example that does Rhino's part
// for the Load Station plug-in on the RhinoCommon stand-in, and no more.
using System.Runtime.CompilerServices;
using Rhino;
using Rhino.PlugIns;
using Rhino.UI;

namespace RhinoHost
{
    static class Program
    {
        [STAThread]
        static int Main()
        {
            // The document Rhino opens at start-up.
            var doc = RhinoDoc.Create(null);
            RhinoDoc.ActiveDoc = doc;

            Console.WriteLine("Starting WPF");
            StartWpf();

            // Creates PlugInWrapper and the commands of its assembly, then calls OnLoad.
            var path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GarroVan.PlugIn.dll");
            if (PlugIn.LoadPlugIn(path, out _) == LoadPlugInResult.ErrorUnknown)
                return 1;

            // The first idle tick registers and opens the panel and starts the plug-in's services.
            RhinoApp.RaiseIdle();
            RhinoApp.RunScript("LoadStationRhino", false);

            ShowPanel(doc);
            return 0;
        }

        // Rhino's user interface runs a WPF application before plug-ins load; the plug-in reads it.
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void StartWpf() => new System.Windows.Application();

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ShowPanel(RhinoDoc doc)
        {
            var panel = (System.Windows.Forms.Control)Panels.GetPanel(typeof(GarroVan.Commands.LoadStationPanelHost).GUID, doc);
            panel.Dock = System.Windows.Forms.DockStyle.Fill;
            var window = new System.Windows.Forms.Form { Text = "Load Station", Width = 420, Height = 800 };
            window.Controls.Add(panel);
            System.Windows.Forms.Application.Run(window);
        }
    }
}
