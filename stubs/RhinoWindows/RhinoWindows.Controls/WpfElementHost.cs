// Stand-in for RhinoWindows (the Windows UI part of the Rhino 3D SDK, not served by any registry):
// RhinoWindows.Controls.WpfElementHost.
using System.Windows;
using System.Windows.Forms.Integration;

namespace RhinoWindows.Controls
{
    /// <summary>A Windows Forms control (a Rhino panel) that shows a WPF element.</summary>
    public class WpfElementHost : ElementHost
    {
        public WpfElementHost(FrameworkElement wpfElement)
        {
            Child = wpfElement;
        }
    }
}
