// Stand-in for MahApps.Metro's ProgressDialogController: drives a small progress window over a MetroWindow.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// The dialog is a child window with the message, a progress bar and a Cancel button that shows
    /// once SetCancelable(true) is called. The owner is disabled while it is open, as the MahApps
    /// overlay blocks it. Members may be called from any thread.
    /// </summary>
    public class ProgressDialogController
    {
        private readonly Window dialog;
        private readonly TextBlock messageText = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 12) };
        private readonly ProgressBar progressBar = new ProgressBar { Height = 16 };
        private readonly Button cancelButton = new Button { Content = "Cancel", Visibility = Visibility.Collapsed, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0), Padding = new Thickness(12, 2, 12, 2) };

        internal ProgressDialogController(Window owner, string title, string message)
        {
            messageText.Text = message;
            cancelButton.Click += (s, e) => Canceled?.Invoke(this, EventArgs.Empty);

            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(messageText);
            panel.Children.Add(progressBar);
            panel.Children.Add(cancelButton);

            dialog = new Window
            {
                Title = title,
                Content = panel,
                Width = 400,
                SizeToContent = SizeToContent.Height,
                ResizeMode = ResizeMode.NoResize,
                WindowStyle = WindowStyle.ToolWindow,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
            };

            // WPF only accepts an owner that has been shown.
            if (new WindowInteropHelper(owner).Handle != IntPtr.Zero)
            {
                dialog.Owner = owner;
                dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                owner.IsEnabled = false;
            }

            dialog.Closed += (s, e) =>
            {
                IsOpen = false;
                if (dialog.Owner != null)
                {
                    dialog.Owner.IsEnabled = true;
                }
            };

            dialog.Show();
            IsOpen = true;
        }

        /// <summary>
        /// Raised when the user presses Cancel.
        /// </summary>
        public event EventHandler Canceled;

        public bool IsOpen { get; private set; }

        public void SetIndeterminate()
        {
            OnDialogThread(() => progressBar.IsIndeterminate = true);
        }

        public void SetCancelable(bool value)
        {
            OnDialogThread(() => cancelButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed);
        }

        public void SetMessage(string message)
        {
            OnDialogThread(() => messageText.Text = message);
        }

        public Task CloseAsync()
        {
            if (dialog.Dispatcher.CheckAccess())
            {
                CloseDialog();
                return Task.CompletedTask;
            }

            return dialog.Dispatcher.InvokeAsync(CloseDialog).Task;
        }

        private void CloseDialog()
        {
            if (IsOpen)
            {
                dialog.Close();
            }
        }

        private void OnDialogThread(Action action)
        {
            if (dialog.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dialog.Dispatcher.Invoke(action);
            }
        }
    }
}
