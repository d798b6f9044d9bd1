/*
 * Panel for the frame table whose DataContext is the shared ProjectSettingsViewModel's
 * FrameTableViewModel, taken at construction.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarroVan.PlugIn.Views.ProjectSettingsView.Views
{
    /// <summary>
    /// Interaction logic for FrameTableView.xaml
    /// </summary>
    public partial class FrameTableView : UserControl
    {
        public FrameTableView()
        {
            InitializeComponent();
            this.DataContext = ProjectSettingsViewModel.Instance.FrameTableViewModel;
        }
    }
}
