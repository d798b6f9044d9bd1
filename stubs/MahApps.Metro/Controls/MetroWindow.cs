// Stand-in for MahApps.Metro's MetroWindow: a plain WPF window; the dialogs in DialogManager open over it.
using System.Windows;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }
}
