/*
 * Supplies the account page with license details read once from the plug-in, the signed-in email
 * and two confirmed actions. Logout and DeleteProject each ask in a Yes/No message box, call the
 * plug-in, then raise OnLogut. ProjectSettingsViewModel forwards that event as OnLogout, and the
 * settings window closes. Nothing happens on No.
 */
using Eto.Forms;
using GarroVan.Core.Data;
using GarroVan.Views;
using Rhino.UI;
using System;
using System.Text;
using System.Windows.Forms;

namespace GarroVan.PlugIn.Views.ProjectSettingsView.Views
{
    public class AccountViewModel : LoadStationWindowBaseViewModel
    {
        public LicenseResponse? LicenseInfo { get; set; }

        private string licenseInfoText;
        private RelayCommand logout;
        private RelayCommand deleteProject;

        public event EventHandler OnLogut;

        public AccountViewModel()
        {
            // Read once at construction, so later license changes are not picked up by this
            // instance.
            this.LicenseInfo = LoadStationRhinoPlugIn.Instance.GetLicenseInfo();
        }

        public string LicenseInfoText
        {
            get
            {
                // The text is built on first read and cached, so setting LicenseInfo after that
                // read does not change what is shown.
                if (string.IsNullOrEmpty(licenseInfoText))
                {
                    if (LicenseInfo != null)
                    {
                        StringBuilder sb = new StringBuilder();

                        sb.AppendLine($"License Type: {LicenseInfo.LicenseType}");
                        // The "d" format gives the short date pattern of the current culture.
                        sb.AppendLine($"Expiry Date: {LicenseInfo.ExpiryDate.ToString("d")}");
                        sb.AppendLine("");
                        // This is the version of the assembly that contains AccountView.
                        sb.AppendLine($"Version: {typeof(AccountView).Assembly.GetName().Version}");


                        licenseInfoText = sb.ToString();
                    }
                    else
                    {
                        licenseInfoText = "License info not found.";
                    }
                }

                return licenseInfoText;
            }
        }


        public string AccountInfo
        {
            get
            {
                // The email is read from the plug-in on every get, unlike the cached license text.
                return "Logged in as: " + LoadStationRhinoPlugIn.Instance.GetEmail();
            }
        }

        public RelayCommand Logout
        {
            get
            {
                if (logout == null)
                {
                    logout = new RelayCommand(() => {
                        if (System.Windows.Forms.MessageBox.Show("Are you sure?", "Log Out Confirmation", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                        {
                            // Logout runs before the event, so the window closes only after the
                            // plug-in has logged out.
                            LoadStationRhinoPlugIn.Instance.Logout();
                            this.OnLogut?.Invoke(this, EventArgs.Empty);
                        }
                    });
                }

                return logout;
            }
        }

        public RelayCommand DeleteProject
        {
            get
            {
                if (deleteProject == null)
                {
                    deleteProject = new RelayCommand(() => {
                        if (System.Windows.Forms.MessageBox.Show("Are you sure?", "Delete Project Confirmation", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                        {
                            // Deleting the project also raises OnLogut, which closes the settings
                            // window just as a logout does.
                            LoadStationRhinoPlugIn.Instance.DeleteProject();
                            this.OnLogut?.Invoke(this, EventArgs.Empty);
                        }
                    });
                }

                return deleteProject;
            }
        }
    }
}
