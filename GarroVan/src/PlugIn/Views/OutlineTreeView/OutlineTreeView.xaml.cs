/*
 * User control that shows an outline tree view model. The view model is set as the DataContext
 * before InitializeComponent, so bindings find it as the XAML loads. Loaded wires the view model's
 * event handlers and Unloaded disposes it, so that pairing follows the control's time in the
 * visual tree. A left-button release on an item row toggles that item's IsActive.
 */
using GarroVan.Views.OutlineTreeView.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GarroVan.PlugIn.Views.OutlineTreeView
{
    /// <summary>
    /// Interaction logic for OutlineTreeView.xaml
    /// </summary>
    public partial class OutlineTreeView : UserControl
    {
        OutlineTreeViewModel vm;
        public OutlineTreeView(OutlineTreeViewModel vm)
        {
            this.vm = vm;
            this.DataContext = vm;
            InitializeComponent();
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            vm.BindEventHandlers();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            vm.Dispose();
        }

        private void StackPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The click handler sits on an element in the item template; its DataContext is the
            // row's item, and any element whose data is not a TreeViewItemViewModel is ignored.
            FrameworkElement element = sender as FrameworkElement;
            if (element != null)
            {
                TreeViewItemViewModel data = element.DataContext as TreeViewItemViewModel;
                if (data != null)
                {
                    // Toggle
                    data.IsActive = !data.IsActive;
                }
            }

        }
    }
}
