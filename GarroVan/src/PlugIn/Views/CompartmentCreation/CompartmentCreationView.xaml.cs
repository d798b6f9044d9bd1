/*
 * Runs the compartment create and edit window and turns the view model's events into MahApps
 * dialogs. ShowProgress opens an indeterminate progress dialog. HideProgress closes that dialog
 * and, on request, the window. ShowErrorMessage shows an error box, and OnClose closes the window.
 * All four handlers are attached in the constructor and detached when the window is closing.
 */
using Eto.Forms;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using GarroVan.Core.Data;
using System;
using System.Windows;
using System.Windows.Controls;

namespace GarroVan.PlugIn.Views.CompartmentCreation
{
    /// <summary>
    /// Interaction logic for CompartmentCreationView.xaml
    /// </summary>
    public partial class CompartmentCreationView : MetroWindow
    {
        private CompartmentCreationViewModel vm;
        private ProgressDialogController progressDialogController;
        public CompartmentCreationView(Compartment compartment, ProjectManager projectManager)
        {
            InitializeComponent();
            vm = new CompartmentCreationViewModel(compartment, projectManager);
            vm.ShowErrorMessage += Vm_showErrorMessage;
            vm.ShowProgress += Vm_ShowProgress;
            vm.HideProgress += Vm_HideProgress;
            vm.OnClose += Vm_OnClose;
            DataContext = vm;
        }

        private async void Vm_ShowProgress(object? sender, ShowProgressEventArgs? e)
        {
            // The controller is assigned only after the awaited dialog has opened, so HideProgress
            // sees null until then and does nothing.
            progressDialogController =await DialogManager.ShowProgressAsync(this, "Please wait", e.Message);
            progressDialogController.SetIndeterminate();
        }

        private async void Vm_HideProgress(object? sender, bool e)
        {
            if (progressDialogController != null)
            {
                await progressDialogController.CloseAsync();

                // True means the operation succeeded, so the window closes after the dialog. False
                // keeps it open so that an error message can follow, as in a failed create.
                if (e)
                {
                    Close();
                }
            }
        }

        private void Vm_showErrorMessage(object? sender, string e)
        {
            DialogManager.ShowMessageAsync(this, "Error", e);
        }

        private void Vm_OnClose(object? sender, EventArgs e)
        {
            Close();
        }

        private void MetroWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Removing the handlers stops later view-model events from calling into a window that
            // is closing.
            vm.ShowErrorMessage -= Vm_showErrorMessage;
            vm.OnClose -= Vm_OnClose;
            vm.ShowProgress -= Vm_ShowProgress;
            vm.HideProgress -= Vm_HideProgress;
        }
    }
}
