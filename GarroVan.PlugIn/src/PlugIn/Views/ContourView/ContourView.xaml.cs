using GarroVan.PlugIn.CustomControls;
using System.Windows;
using System.Windows.Controls;

namespace GarroVan.PlugIn.Views.ContourView;
/// <summary>
/// Interaction logic for ContourView.xaml
/// </summary>
public partial class ContourView : UserControl
{
    protected ContourViewModel ViewModel => ((ContourViewModel)this.DataContext);
    public ContourView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Deferred at Background priority so OnContoursChanged runs after the grid has written the
    /// edited value back to the bound row.
    /// </summary>
    private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
    {
        // Update the ViewModel after the cell edit is committed
        Dispatcher.BeginInvoke(new Action(() =>
        {
            (this.DataContext as ContourViewModel).OnContoursChanged();
        }), System.Windows.Threading.DispatcherPriority.Background);
    }
}
