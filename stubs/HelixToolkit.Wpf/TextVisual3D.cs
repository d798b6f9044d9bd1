// Stand-in for HelixToolkit.Wpf's TextVisual3D (a renderer, not rebuilt): keeps the text and its
// style, and draws nothing.
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    public class TextVisual3D : ModelVisual3D
    {
        public string Text { get; set; }

        public Point3D Position { get; set; }

        public Brush Foreground { get; set; } = Brushes.Black;

        public Brush Background { get; set; }

        public double FontSize { get; set; } = 12.0;

        public double Height { get; set; } = 11.0;
    }
}
