// Stand-in for HelixToolkit.Wpf's LinesVisual3D: line segments drawn Thickness pixels wide, facing the camera.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// Points holds pairs of segment ends. Each segment is a flat strip turned towards the camera;
    /// the strips are rebuilt before a frame is drawn whenever the points, the camera or the view
    /// size have changed. Points are taken as world coordinates.
    /// </summary>
    public class LinesVisual3D : ModelVisual3D
    {
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register(nameof(Color), typeof(Color), typeof(LinesVisual3D), new PropertyMetadata(Colors.Black, (d, e) => ((LinesVisual3D)d).UpdateMaterial()));

        public static readonly DependencyProperty ThicknessProperty =
            DependencyProperty.Register(nameof(Thickness), typeof(double), typeof(LinesVisual3D), new PropertyMetadata(1.0, (d, e) => ((LinesVisual3D)d).dirty = true));

        public static readonly DependencyProperty PointsProperty =
            DependencyProperty.Register(nameof(Points), typeof(Point3DCollection), typeof(LinesVisual3D), new PropertyMetadata(null, PointsChanged));

        private readonly GeometryModel3D model = new GeometryModel3D();
        private bool dirty = true;
        private (Point3D, Vector3D, double, double, double) lastView;

        public LinesVisual3D()
        {
            Content = model;
            UpdateMaterial();
            Points = new Point3DCollection();
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public double Thickness
        {
            get => (double)GetValue(ThicknessProperty);
            set => SetValue(ThicknessProperty, value);
        }

        public Point3DCollection Points
        {
            get => (Point3DCollection)GetValue(PointsProperty);
            set => SetValue(PointsProperty, value);
        }

        private static void PointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var lines = (LinesVisual3D)d;
            if (e.OldValue is Point3DCollection oldPoints && !oldPoints.IsFrozen)
            {
                oldPoints.Changed -= lines.Points_Changed;
            }

            if (e.NewValue is Point3DCollection newPoints && !newPoints.IsFrozen)
            {
                newPoints.Changed += lines.Points_Changed;
            }

            lines.dirty = true;
        }

        private void Points_Changed(object sender, EventArgs e)
        {
            dirty = true;
        }

        /// <summary>
        /// Black diffuse plus the colour as emissive light shows the colour itself, unshaded.
        /// </summary>
        private void UpdateMaterial()
        {
            var material = new MaterialGroup();
            material.Children.Add(new DiffuseMaterial(Brushes.Black));
            material.Children.Add(new EmissiveMaterial(new SolidColorBrush(Color)));
            material.Freeze();
            model.Material = material;
            model.BackMaterial = material;
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            CompositionTarget.Rendering -= Rebuild;
            if (VisualTreeHelper.GetParent(this) != null)
            {
                dirty = true;
                CompositionTarget.Rendering += Rebuild;
            }
        }

        private void Rebuild(object sender, EventArgs e)
        {
            DependencyObject parent = this;
            while (parent != null && !(parent is Viewport3DVisual))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            if (!(parent is Viewport3DVisual view) || !(view.Camera is ProjectionCamera camera) || view.Viewport.Width <= 0)
            {
                return;
            }

            var orthographic = camera as OrthographicCamera;
            var perspective = camera as PerspectiveCamera;
            if (orthographic == null && perspective == null)
            {
                return;
            }

            var viewKey = (camera.Position, camera.LookDirection, orthographic?.Width ?? perspective.FieldOfView, view.Viewport.Width, Thickness);
            if (!dirty && viewKey.Equals(lastView))
            {
                return;
            }

            dirty = false;
            lastView = viewKey;

            var look = camera.LookDirection;
            look.Normalize();
            var tanHalfAngle = perspective != null ? Math.Tan(perspective.FieldOfView * Math.PI / 360) : 0;

            // World size of one pixel at a point: fixed for an orthographic camera, growing with the
            // depth for a perspective one.
            double PixelSize(Point3D p) => orthographic != null
                ? orthographic.Width / view.Viewport.Width
                : 2 * Vector3D.DotProduct(p - camera.Position, look) * tanHalfAngle / view.Viewport.Width;

            var mesh = new MeshGeometry3D();
            var points = Points;
            for (var i = 0; points != null && i + 1 < points.Count; i += 2)
            {
                var p0 = points[i];
                var p1 = points[i + 1];
                var sight = orthographic != null ? look : p0 + (p1 - p0) / 2 - camera.Position;
                var side = Vector3D.CrossProduct(p1 - p0, sight);
                if (side.Length == 0)
                {
                    continue;
                }

                side.Normalize();
                var half0 = side * (Thickness * PixelSize(p0) / 2);
                var half1 = side * (Thickness * PixelSize(p1) / 2);

                var first = mesh.Positions.Count;
                mesh.Positions.Add(p0 - half0);
                mesh.Positions.Add(p0 + half0);
                mesh.Positions.Add(p1 + half1);
                mesh.Positions.Add(p1 - half1);
                foreach (var index in new[] { 0, 1, 2, 0, 2, 3 })
                {
                    mesh.TriangleIndices.Add(first + index);
                }
            }

            mesh.Freeze();
            model.Geometry = mesh;
        }
    }
}
