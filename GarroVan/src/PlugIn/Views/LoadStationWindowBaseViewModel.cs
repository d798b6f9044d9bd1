/*
 * Base view model for the plug-in's windows. Subclasses call the protected Raise methods, and the
 * owning window subscribes to the four events to close itself, show errors and drive a progress
 * dialog. Each Raise method does nothing when no handler is attached. A CancellationTokenSource
 * passed with ShowProgress lets the window offer a cancel button that cancels it.
 * HideProgress(true) also closes the window.
 */
using Rhino.FileIO;
using Rhino.UI;
using System;
using System.Threading;

namespace GarroVan.PlugIn.Views
{
    public class LoadStationWindowBaseViewModel : ViewModel
    {
        public event EventHandler OnClose;
        protected void RaiseOnClose()
        {
            OnClose?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<string> ShowErrorMessage;
        protected void RaiseShowErrorMessage(string error)
        {
            ShowErrorMessage?.Invoke(this, error);
        }

        public event EventHandler<ShowProgressEventArgs> ShowProgress;
        protected void RaiseShowProgress(string message, CancellationTokenSource? cancellationTokenSource = null)
        {
            ShowProgress?.Invoke(this, new ShowProgressEventArgs() { Message = message, CancellationTokenSource = cancellationTokenSource });
        }

        public event EventHandler<bool> HideProgress;
        protected void RaiseHideProgress(bool andClose = false)
        {
            HideProgress?.Invoke(this, andClose);
        }


        protected virtual bool Validate()
        {
            return true;
        }
    }

    public class ShowProgressEventArgs : EventArgs
    {
        public string Message { get; set; }
        public CancellationTokenSource? CancellationTokenSource { get; set; }
    }
}
