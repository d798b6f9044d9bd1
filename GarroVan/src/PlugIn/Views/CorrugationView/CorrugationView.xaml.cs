/*
 * Code-behind for the corrugation view; each canvas resize resets every axis of the sending
 * OxyPlot plot view.
 */
using System.Windows.Controls;

namespace GarroVan.PlugIn.Views.CorrugationView;

public partial class CorrugationView : UserControl
{
    public CorrugationView()
    {
        InitializeComponent();
    }

    private void Canvas_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
    {
        (sender as OxyPlot.Wpf.PlotView).ResetAllAxes();
    }
}
