/*
 * Shows the calibration-table window for one compartment. The title is built from the
 * compartment's id and title. The view model is wired so that its progress and error events appear
 * as MahApps dialogs.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using GarroVan.Core.Data;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace GarroVan.PlugIn.Views.CompartmentInfo
{
    /// <summary>
    /// Interaction logic for CompartmentInfoView.xaml
    /// </summary>
    public partial class CompartmentInfoView : MetroWindow
    {
        private ProgressDialogController progressDialogController;
        private readonly Compartment compartment;
        private readonly ProjectManager projectManager;
        private readonly RhinoService rhinoService;

        public CompartmentInfoView(Compartment compartment, ProjectManager projectManager, RhinoService rhinoService)
        {
            InitializeComponent();
            
            this.compartment = compartment;
            this.projectManager = projectManager;
            this.rhinoService = rhinoService;

            Title = $"Compartment Calibration Table - {compartment.CompartmentId} - {compartment.Title}";

            var vm = new CompartmentInfoViewViewModel(compartment, projectManager, rhinoService);
            vm.ShowProgress += Vm_ShowProgress;
            vm.HideProgress += Vm_HideProgress;
            vm.ShowErrorMessage += Vm_showErrorMessage;
            DataContext = vm;
        }

        private async void Vm_ShowProgress(object? sender, ShowProgressEventArgs? e)
        {
            progressDialogController = await DialogManager.ShowProgressAsync(this, "Please wait", e.Message);
            progressDialogController.SetIndeterminate();
        }
        private async void Vm_HideProgress(object? sender, bool e)
        {
            // The IsOpen check skips closing when the dialog has not finished opening or has
            // already closed.
            if (progressDialogController != null && progressDialogController.IsOpen)
            {
                await progressDialogController.CloseAsync();

                if (e)
                {
                    Close();
                }
            }
        }

        private void Vm_showErrorMessage(object? sender, string e)
        {
            // Dispatcher.Invoke runs the dialog call on the window's thread, whichever thread
            // raised the event.
            Dispatcher.Invoke(() =>
            {
                DialogManager.ShowMessageAsync(this, "Error", e);
            });
        }

        private void Vm_OnClose(object? sender, EventArgs e)
        {
            Close();
        }
    }
}
