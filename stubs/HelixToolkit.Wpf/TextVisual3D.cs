// Stand-in for HelixToolkit.Wpf's TextVisual3D: text on a flat rectangle in 3D, centred on Position.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// The text runs along +X and stands up along +Z. Height is its height in world units; the
    /// width follows from the text's proportions at FontSize.
    /// </summary>
    public class TextVisual3D : ModelVisual3D
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(nameof(Text), typeof(string), typeof(TextVisual3D), new PropertyMetadata(null, Changed));

        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register(nameof(Position), typeof(Point3D), typeof(TextVisual3D), new PropertyMetadata(new Point3D(), Changed));

        public static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register(nameof(Foreground), typeof(Brush), typeof(TextVisual3D), new PropertyMetadata(Brushes.Black, Changed));

        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.Register(nameof(Background), typeof(Brush), typeof(TextVisual3D), new PropertyMetadata(null, Changed));

        public static readonly DependencyProperty FontSizeProperty =
            DependencyProperty.Register(nameof(FontSize), typeof(double), typeof(TextVisual3D), new PropertyMetadata(12.0, Changed));

        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register(nameof(Height), typeof(double), typeof(TextVisual3D), new PropertyMetadata(11.0, Changed));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Point3D Position
        {
            get => (Point3D)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public Brush Foreground
        {
            get => (Brush)GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }

        public Brush Background
        {
            get => (Brush)GetValue(BackgroundProperty);
            set => SetValue(BackgroundProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public double Height
        {
            get => (double)GetValue(HeightProperty);
            set => SetValue(HeightProperty, value);
        }

        private static void Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TextVisual3D)d).Rebuild();
        }

        private void Rebuild()
        {
            if (string.IsNullOrEmpty(Text))
            {
                Content = null;
                return;
            }

            var textBlock = new TextBlock { Text = Text, Foreground = Foreground, Background = Background, FontSize = FontSize };
            textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var size = textBlock.DesiredSize;
            textBlock.Arrange(new Rect(size));

            var up = new Vector3D(0, 0, Height / 2);
            var along = new Vector3D(Height * size.Width / size.Height / 2, 0, 0);

            var mesh = new MeshGeometry3D();
            mesh.Positions.Add(Position - along - up);
            mesh.Positions.Add(Position + along - up);
            mesh.Positions.Add(Position + along + up);
            mesh.Positions.Add(Position - along + up);
            mesh.TextureCoordinates.Add(new Point(0, 1));
            mesh.TextureCoordinates.Add(new Point(1, 1));
            mesh.TextureCoordinates.Add(new Point(1, 0));
            mesh.TextureCoordinates.Add(new Point(0, 0));
            foreach (var index in new[] { 0, 1, 2, 0, 2, 3 })
            {
                mesh.TriangleIndices.Add(index);
            }

            var material = new DiffuseMaterial(new VisualBrush(textBlock));
            Content = new GeometryModel3D(mesh, material) { BackMaterial = material };
        }
    }
}
