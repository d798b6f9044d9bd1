// Stand-in for RhinoWindows (the Windows UI part of the Rhino 3D SDK, not served by any registry):
// the ShowSemiModal extension of WPF windows.
using System;
using System.Windows;
using System.Windows.Interop;

namespace RhinoWindows
{
    public static class WindowExtensions
    {
        /// <summary>
        /// Shows the window as a dialog owned by the parent window handle and waits until it is
        /// closed; returns the dialog result.
        /// </summary>
        public static bool? ShowSemiModal(this Window window, IntPtr parent)
        {
            if (parent != IntPtr.Zero)
                new WindowInteropHelper(window).Owner = parent;
            return window.ShowDialog();
        }
    }
}
