/*
 * Shows the account page, taking its data from the AccountViewModel of the most recently created
 * ProjectSettingsViewModel.
 */
using GarroVan.Core.Data;
using System.Windows.Controls;

namespace GarroVan.PlugIn.Views.ProjectSettingsView.Views
{
    /// <summary>
    /// Interaction logic for AccountView.xaml
    /// </summary>
    public partial class AccountView : UserControl
    {
        public AccountView()
        {
            InitializeComponent();

            this.DataContext = ProjectSettingsViewModel.Instance.AccountViewModel;
        }
    }
}
