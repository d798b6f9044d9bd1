using System.Windows;
using System.Windows.Controls;

namespace GarroVan.PlugIn.CustomControls
{
    /// <summary>
    /// Interaction logic for BoundrySelection.xaml
    /// </summary>
    public partial class BoundrySelection : UserControl
    {
        /// <summary>
        /// Empty panel; the constructor only loads the XAML, which defines no child elements.
        /// </summary>
        public BoundrySelection()
        {
            InitializeComponent();
        }
    }
}
