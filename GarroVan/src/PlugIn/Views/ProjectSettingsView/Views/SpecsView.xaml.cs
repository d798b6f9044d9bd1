/*
 * Panel for ship specification whose DataContext is the shared ProjectSettingsViewModel's
 * SpecsViewModel, taken at construction.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarroVan.PlugIn.Views.ProjectSettingsView.Views
{
    /// <summary>
    /// Interaction logic for SpecsView.xaml
    /// </summary>
    public partial class SpecsView : UserControl
    {
        public SpecsView()
        {
            InitializeComponent();
            this.DataContext = ProjectSettingsViewModel.Instance.SpecsViewModel;
        }
    }
}
