/*
 * Lets the user pick an envelope from the welcome page. After a successful selection it shows a
 * progress overlay, builds the envelope mesh on a worker thread, then raises the envelope-selected
 * event back on the UI thread. Any exception hides the overlay and shows an error box.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using MahApps.Metro.Controls;
using GarroVan.Core;
using System.Windows.Media.Animation;
using MahApps.Metro.Controls.Dialogs;

namespace GarroVan.PlugIn.Views
{
    /// <summary>
    /// Interaction logic for WelcomeView.xaml
    /// </summary>
    public partial class WelcomeView : UserControl
    {
        public WelcomeView()
        {
            InitializeComponent();
        }

        private async void btnSelectEnvelope_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // When selection does not succeed, nothing changes and no overlay appears.
                if(LoadStationRhinoPlugIn.Instance.ProjectManager.SelectEnvelope(false).Status)
                {
                    grdProgress.Visibility = Visibility.Visible;

                    // The short delay yields to the dispatcher so the overlay is drawn before the
                    // long work starts.
                    await Task.Delay(100);

                    await Task.Run(() => {
                        // Heavy code/No Needed COs
                        LoadStationRhinoPlugIn.Instance.ProjectManager.GenerateEnvelopMeshAndRaiseEvent(false);
                    });

                    // After the await the handler is back on the UI thread, so the event and the
                    // Visibility change run there.
                    LoadStationRhinoPlugIn.Instance.ProjectManager.RaiseEnvelopeSelected();
                    grdProgress.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                grdProgress.Visibility = Visibility.Hidden;
                MessageBox.Show("Couldn't select envelop.", "Error");
            }



        }


    }
}
