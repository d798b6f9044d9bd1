/*
 * Panel for export whose DataContext is the shared ProjectSettingsViewModel's ExportViewModel,
 * fetched when the view is constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarroVan.PlugIn.Views.ProjectSettingsView.Views
{
    /// <summary>
    /// Interaction logic for ExportView.xaml
    /// </summary>
    public partial class ExportView : UserControl
    {
        public ExportView()
        {
            InitializeComponent();
            this.DataContext = ProjectSettingsViewModel.Instance.ExportViewModel;
        }
    }
}
