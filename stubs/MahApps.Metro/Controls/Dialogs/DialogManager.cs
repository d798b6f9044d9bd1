// Stand-in for MahApps.Metro's DialogManager: message and progress dialogs opened over a MetroWindow.
using System.Windows;

namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// Both may be called from any thread; the dialogs open on the window's own thread.
    /// </summary>
    public static class DialogManager
    {
        /// <summary>
        /// Shows the message in a message box, owned by the window while it is on screen; the task
        /// ends when the box is closed.
        /// </summary>
        public static Task ShowMessageAsync(this MetroWindow window, string title, string message)
        {
            return window.Dispatcher.InvokeAsync(() =>
            {
                if (window.IsVisible)
                {
                    MessageBox.Show(window, message, title);
                }
                else
                {
                    MessageBox.Show(message, title);
                }
            }).Task;
        }

        /// <summary>
        /// Opens the progress dialog. On the window's thread it is open when this returns, so a close
        /// request that follows at once finds the controller.
        /// </summary>
        public static Task<ProgressDialogController> ShowProgressAsync(this MetroWindow window, string title, string message)
        {
            if (window.Dispatcher.CheckAccess())
            {
                return Task.FromResult(new ProgressDialogController(window, title, message));
            }

            return window.Dispatcher.InvokeAsync(() => new ProgressDialogController(window, title, message)).Task;
        }
    }
}
