/*
 * Code-behind for a user control whose constructor only loads its XAML layout.
 */
using GarroVan.Core.Data;
using System.Windows.Controls;

namespace GarroVan.PlugIn.CustomControls
{
    /// <summary>
    /// Interaction logic for SubCompartmentSelection.xaml
    /// </summary>
    public partial class SubCompartmentSelection : UserControl
    {
        public SubCompartmentSelection()
        {
            InitializeComponent();
        }
    }
}
