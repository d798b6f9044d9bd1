// Stand-in for HelixToolkit.Wpf's HelixViewport3D: a WPF Viewport3D showing Children through its camera.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// The camera starts as a copy of DefaultCamera and is moved only by ZoomExtents; there is no
    /// mouse navigation. ShowFrameRate shows the frames drawn per second in the top left corner.
    /// </summary>
    [ContentProperty("Children")]
    public class HelixViewport3D : FrameworkElement
    {
        public static readonly DependencyProperty DefaultCameraProperty =
            DependencyProperty.Register(nameof(DefaultCamera), typeof(ProjectionCamera), typeof(HelixViewport3D), new PropertyMetadata(null, (d, e) => ((HelixViewport3D)d).ResetCamera()));

        public static readonly DependencyProperty ShowFrameRateProperty =
            DependencyProperty.Register(nameof(ShowFrameRate), typeof(bool), typeof(HelixViewport3D), new PropertyMetadata(false, (d, e) => ((HelixViewport3D)d).UpdateFrameRateCounter()));

        /// <summary>
        /// HelixToolkit's HelixViewport3D exposes its Viewport and Camera as properties. Here both
        /// stay private, so only DefaultCamera and ZoomExtents reach the camera.
        /// </summary>
        private readonly Viewport3D viewport = new Viewport3D();
        private readonly TextBlock frameRateText = new TextBlock { Margin = new Thickness(4), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top, Visibility = Visibility.Collapsed };
        private readonly Grid root = new Grid();
        private int frames;
        private DateTime frameCountStart;

        public HelixViewport3D()
        {
            root.Children.Add(viewport);
            root.Children.Add(frameRateText);
            AddVisualChild(root);
            ResetCamera();

            Loaded += (s, e) => UpdateFrameRateCounter();
            Unloaded += (s, e) => UpdateFrameRateCounter();
        }

        public Visual3DCollection Children => viewport.Children;

        public ProjectionCamera DefaultCamera
        {
            get => (ProjectionCamera)GetValue(DefaultCameraProperty);
            set => SetValue(DefaultCameraProperty, value);
        }

        public bool ShowFrameRate
        {
            get => (bool)GetValue(ShowFrameRateProperty);
            set => SetValue(ShowFrameRateProperty, value);
        }

        /// <summary>
        /// Moves the camera along its look direction so the sphere around bounds fills the view. The
        /// move is made at once; animationTime (milliseconds) is not animated.
        /// </summary>
        public void ZoomExtents(Rect3D bounds, double animationTime = 0)
        {
            if (bounds.IsEmpty)
            {
                return;
            }

            var center = new Point3D(bounds.X + bounds.SizeX / 2, bounds.Y + bounds.SizeY / 2, bounds.Z + bounds.SizeZ / 2);
            var radius = new Vector3D(bounds.SizeX, bounds.SizeY, bounds.SizeZ).Length / 2;
            var aspect = ActualWidth > 0 && ActualHeight > 0 ? ActualWidth / ActualHeight : 1;

            double distance;
            switch (viewport.Camera)
            {
                case OrthographicCamera orthographic:
                    // Width is horizontal; a wide view needs more of it for the sphere to fit in height.
                    orthographic.Width = 2 * radius * Math.Max(1, aspect);
                    distance = 2 * radius;
                    break;
                case PerspectiveCamera perspective:
                    var horizontal = perspective.FieldOfView * Math.PI / 180;
                    var vertical = 2 * Math.Atan(Math.Tan(horizontal / 2) / aspect);
                    distance = radius / Math.Sin(Math.Min(horizontal, vertical) / 2);
                    break;
                default:
                    return;
            }

            var camera = (ProjectionCamera)viewport.Camera;
            var direction = camera.LookDirection;
            direction.Normalize();
            camera.LookDirection = direction * distance;
            camera.Position = center - camera.LookDirection;
        }

        private void ResetCamera()
        {
            viewport.Camera = DefaultCamera?.Clone() ?? new PerspectiveCamera(new Point3D(0, 0, 10), new Vector3D(0, 0, -10), new Vector3D(0, 1, 0), 45);
        }

        private void UpdateFrameRateCounter()
        {
            CompositionTarget.Rendering -= CountFrame;
            var show = ShowFrameRate && IsLoaded;
            frameRateText.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            if (show)
            {
                frames = 0;
                frameCountStart = DateTime.Now;
                CompositionTarget.Rendering += CountFrame;
            }
        }

        private void CountFrame(object sender, EventArgs e)
        {
            frames++;
            var elapsed = (DateTime.Now - frameCountStart).TotalSeconds;
            if (elapsed >= 1)
            {
                frameRateText.Text = $"{frames / elapsed:0} FPS";
                frames = 0;
                frameCountStart = DateTime.Now;
            }
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => root;

        protected override Size MeasureOverride(Size availableSize)
        {
            root.Measure(availableSize);
            return root.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            root.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
