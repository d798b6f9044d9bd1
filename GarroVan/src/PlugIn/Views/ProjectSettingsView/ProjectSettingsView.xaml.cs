using GarroVan.Core.Data;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace GarroVan.PlugIn.Views.ProjectSettingsView
{
    /// <summary>
    /// Interaction logic for ProjectSettingsView.xaml
    /// </summary>
    public partial class ProjectSettingsView : MetroWindow
    {
        private ProjectSettingsViewModel viewModel;

        private ProgressDialogController? progressDialogController;
        private CancellationTokenSource? cancellationTokenSource;

        public event EventHandler<LoadStationProject> OnSave;

        private SemaphoreSlim semaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// The window subscribes to the view model's events. OnClosed unsubscribes from all of
        /// them.
        /// </summary>
        public ProjectSettingsView(ProjectSettingsViewModel viewModel)
        {
            InitializeComponent();

            this.viewModel = viewModel;
            this.viewModel.ShowProgress += Vm_ShowProgress;
            this.viewModel.HideProgress += Vm_HideProgress;
            this.viewModel.OnSave += ViewModel_OnSave;
            this.viewModel.OnLogout += ViewModel_OnLogout;
            this.viewModel.ShowErrorMessage += ViewModel_ShowErrorMessage;

            this.DataContext = this.viewModel;

        }

        private async void ViewModel_ShowErrorMessage(object? sender, string e)
        {
            // Called from an async void handler, so an exception thrown here is not observed by
            // the view model. Marshalled to the UI thread because the export may raise errors
            // from a worker.
            await Dispatcher.Invoke(() => this.ShowMessageAsync("Error" ,e));
        }

        private void ViewModel_OnLogout(object? sender, EventArgs e)
        {
            this.Close();
        }

        private void ViewModel_OnSave(object? sender, LoadStationProject e)
        {
            // The sender is passed through from the view model, not from this window.
            this.OnSave?.Invoke(sender, e);
            this.Close();
        }

        private void HamburgerMenuControl_OnItemInvoked(object sender, HamburgerMenuItemInvokedEventArgs e)
        {
            HamburgerMenuControl.Content = e.InvokedItem;

            if (!e.IsItemOptions)
            {
                var isPaneOpen = HamburgerMenuControl.IsPaneOpen;
            }
        }

        /// <summary>
        /// Progress requests can overlap. The semaphore plus a second null check make sure only one
        /// dialog is opened, and later requests only update its message.
        /// </summary>
        private async void Vm_ShowProgress(object? sender, ShowProgressEventArgs e)
        {
           
            if (this.progressDialogController == null)
            {
                await semaphore.WaitAsync();

                try
                {
                    if (this.progressDialogController == null)
                    {
                        // Awaiting here is why the second null check is needed: another request
                        // may arrive while the dialog opens.
                        this.progressDialogController = await this.ShowProgressAsync("Please wait", e.Message);

                        this.progressDialogController.SetIndeterminate();

                        // Only the first request's token source is kept, because later requests
                        // only change the message.
                        if (e.CancellationTokenSource != null)
                        {
                            this.cancellationTokenSource = e.CancellationTokenSource;
                            this.progressDialogController.SetCancelable(true);

                            this.progressDialogController.Canceled += this.ProgressDialogController_Canceled;
                        }
                    }
                    else
                    {
                        this.progressDialogController.SetMessage(e.Message);
                    }
                }
                finally
                {
                    semaphore.Release();
                }
     
            }
            else
            {
                this.progressDialogController.SetMessage(e.Message);
            }
        }

        private void ProgressDialogController_Canceled(object? sender, EventArgs e)
        {
            if (this.cancellationTokenSource != null)
            {
                this.cancellationTokenSource.Cancel();
                // Cleared so that a repeated Canceled event does not cancel twice.
                this.cancellationTokenSource = null;
            }
        }

        private async void Vm_HideProgress(object? sender, bool e)
        {
            // Waits for a dialog that is still opening, so that this hide closes it.
            await semaphore.WaitAsync();
            try
            {
                if (this.progressDialogController != null)
                {
                    // The dialog is unhooked and cleared only after it has finished closing, so a
                    // new dialog cannot open while this one is still closing. A dialog that fails
                    // to close is dropped all the same, and a requested close still happens.
                    try
                    {
                        await this.progressDialogController.CloseAsync();
                    }
                    finally
                    {
                        this.progressDialogController.Canceled -= this.ProgressDialogController_Canceled;
                        this.progressDialogController = null;

                        if (e)
                        {
                            Close();
                        }
                    }
                }
            }
            catch (Exception oe)
            {

            }
            finally
            {
                semaphore.Release();
            }
        }

        /// <summary>
        /// The static Instance keeps this view model alive after the window closes, so every
        /// handler is removed here.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            viewModel.OnSave -= this.ViewModel_OnSave;
            viewModel.OnLogout -= this.ViewModel_OnLogout;
            viewModel.ShowErrorMessage -= this.ViewModel_ShowErrorMessage;

            viewModel.ShowProgress -= Vm_ShowProgress;
            viewModel.HideProgress -= Vm_HideProgress;


            base.OnClosed(e);
        }

    }
}
