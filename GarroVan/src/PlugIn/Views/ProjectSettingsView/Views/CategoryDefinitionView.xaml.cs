/*
 * Shows the category grid for the current ProjectSettingsViewModel and starts editing a category's
 * row when the view model asks, which it does after adding one.
 */
using GarroVan.Core.Data;
using System.Windows;
using System.Windows.Controls;

namespace GarroVan.PlugIn.Views.ProjectSettingsView.Views
{
    /// <summary>
    /// Interaction logic for CategoryDefinitionView.xaml
    /// </summary>
    public partial class CategoryDefinitionView : UserControl
    {
        public CategoryDefinitionView()
        {
            InitializeComponent();

            this.DataContext = ProjectSettingsViewModel.Instance.CategoryDefinitionViewModel;

            ProjectSettingsViewModel.Instance.CategoryDefinitionViewModel.BeginGridEdit += CategoryDefinitionViewModel_BeginGridEdit;
        }

        private void CategoryDefinitionViewModel_BeginGridEdit(object? sender, CategoryViewModel e)
        {
            grdCategories.SelectedItem = e;

            // Queued on the dispatcher so the layout update and edit run after the current work,
            // once the grid can have produced a row for the new item.
            grdCategories.Dispatcher.InvokeAsync(() => {
                grdCategories.UpdateLayout();
                grdCategories.BeginEdit();
            });
        }
    }
}
