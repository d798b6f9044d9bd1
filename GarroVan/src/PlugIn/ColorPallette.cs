/*
 * Defines four shared colors twice, once as System.Drawing colors and once as WPF brushes built
 * from the same ARGB values. This keeps the tree badges and any Drawing-based code in matching
 * hues.
 */
using System.Drawing;
using System.Windows.Media;

namespace GarroVan.PlugIn;

public class ColorPallette
{
    public static System.Drawing.Color Blue = System.Drawing.Color.FromArgb(255, 52, 152, 219);
    public static System.Drawing.Color Green = System.Drawing.Color.FromArgb(255, 46, 204, 113);
    public static System.Drawing.Color Red = System.Drawing.Color.FromArgb(255, 231, 76, 60);

    public static System.Drawing.Color Orange = System.Drawing.Color.FromArgb(255, 230, 126, 34);

    /// <summary>
    /// These brushes are static fields, so every badge that returns one shares the same brush
    /// instance, and changing its Color would recolor all of them.
    /// </summary>
    public static System.Windows.Media.SolidColorBrush BlueColorBrush = new(System.Windows.Media.Color.FromArgb(255, 52, 152, 219));
    public static System.Windows.Media.SolidColorBrush GreenColorBrush = new(System.Windows.Media.Color.FromArgb(255, 46, 204, 113));
    public static System.Windows.Media.SolidColorBrush RedColorBrush = new(System.Windows.Media.Color.FromArgb(255, 231, 76, 60));

    public static System.Windows.Media.SolidColorBrush OrangeColorBrush = new(System.Windows.Media.Color.FromArgb(255, 230, 126, 34));
}
