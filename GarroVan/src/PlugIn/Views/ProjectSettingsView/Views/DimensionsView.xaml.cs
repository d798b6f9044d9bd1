/*
 * Panel for ship dimensions whose DataContext comes from the shared ProjectSettingsViewModel
 * instance, so that instance must exist before this view is built.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarroVan.PlugIn.Views.ProjectSettingsView.Views
{
    /// <summary>
    /// Interaction logic for DimensionsView.xaml
    /// </summary>
    public partial class DimensionsView : UserControl
    {
        public DimensionsView()
        {
            InitializeComponent();
            this.DataContext = ProjectSettingsViewModel.Instance.DimensionsViewModel;
        }
    }
}
