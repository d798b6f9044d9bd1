/*
 * Hosts the envelope view model in a window titled "Hull Hydrostatics" and turns its events into
 * MahApps dialogs. The constructor stores the three services, builds the view model from them,
 * subscribes to its progress, hide and error events, and only then sets it as the DataContext.
 * ShowProgress opens an indeterminate progress dialog and keeps its controller. HideProgress
 * closes that dialog and, when its flag is true, also closes the window.
 */
using GarroVan.Core.Data;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Rhino.Commands;
using System;
using System.Windows;
using System.Windows.Controls;

namespace GarroVan.PlugIn.Views.EnvelopeInfo
{
    /// <summary>
    /// Interaction logic for EnvelopeInfoView.xaml
    /// </summary>
    public partial class EnvelopeInfoView : MetroWindow
    {
        /// <summary>
        /// Null until the first ShowProgress event; only Vm_ShowProgress assigns it.
        /// </summary>
        ProgressDialogController? progressDialogController;
        private readonly Envelope envelope;
        private readonly ProjectManager projectManager;
        private readonly RhinoService rhinoService;
        public EnvelopeInfoView(Envelope envelope, ProjectManager projectManager, RhinoService rhinoService)
        {
            InitializeComponent();

            this.envelope = envelope;
            this.projectManager = projectManager;
            this.rhinoService = rhinoService;

            Title = "Hull Hydrostatics";
            var vm = new EnvelopeInfoViewViewModel(envelope, projectManager, rhinoService);
            vm.ShowProgress += Vm_ShowProgress;
            vm.HideProgress += Vm_HideProgress;
            vm.ShowErrorMessage += Vm_showErrorMessage;
            this.DataContext = vm;
        }

        private async void Vm_ShowProgress(object sender, ShowProgressEventArgs e)
        {
            progressDialogController = await this.ShowProgressAsync("Please wait", e.Message);
            progressDialogController.SetIndeterminate();
        }

        private async void Vm_HideProgress(object sender, bool e)
        {
            // A hide with no open dialog does nothing, so a true flag then leaves the window open:
            // the window closes only after a dialog that was open has been closed.
            if (progressDialogController != null)
            {
                if (progressDialogController.IsOpen)
                {
                    await progressDialogController.CloseAsync();

                    if (e)
                    {
                        this.Close();
                    }
                }
            }
        }

        private void Vm_showErrorMessage(object sender, string e)
        {
            // Dispatcher.Invoke lets the event come from any thread; the message dialog's task is
            // started but not awaited.
            Dispatcher.Invoke(() => this.ShowMessageAsync("Error", e));
        }

        private void Vm_OnClose(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
