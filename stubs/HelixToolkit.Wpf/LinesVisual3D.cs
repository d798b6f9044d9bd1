// Stand-in for HelixToolkit.Wpf's LinesVisual3D (a renderer, not rebuilt): keeps the line segments
// and their style, and draws nothing.
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>Points holds pairs of segment ends.</summary>
    public class LinesVisual3D : ModelVisual3D
    {
        public Color Color { get; set; } = Colors.Black;

        public double Thickness { get; set; } = 1.0;

        public Point3DCollection Points { get; set; } = new Point3DCollection();
    }
}
