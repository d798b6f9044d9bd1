// Stand-in for MahApps.Metro's MetroTabControl: a plain WPF tab control.
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    public class MetroTabControl : TabControl
    {
    }
}
