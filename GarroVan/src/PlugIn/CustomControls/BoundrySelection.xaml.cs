/*
 * Code-behind for a WPF user control; its constructor only loads the control's XAML-defined
 * content.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarroVan.PlugIn.CustomControls
{
    /// <summary>
    /// Interaction logic for BoundrySelection.xaml
    /// </summary>
    public partial class BoundrySelection : UserControl
    {
        public BoundrySelection()
        {
            InitializeComponent();
        }
    }
}
