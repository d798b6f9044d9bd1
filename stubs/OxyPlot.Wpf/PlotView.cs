// Stand-in for OxyPlot.Wpf's PlotView: draws its OxyPlot.Core PlotModel with WPF drawing calls.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace OxyPlot.Wpf
{
    /// <summary>
    /// The model is updated and drawn whenever the view renders: when Model is set, on resize and
    /// after ResetAllAxes. The view is not attached to the model, so PlotModel.InvalidatePlot does not
    /// reach it; set a new model to redraw. No mouse zoom, pan or tracker.
    /// </summary>
    public class PlotView : Control
    {
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register(nameof(Model), typeof(PlotModel), typeof(PlotView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public PlotModel Model
        {
            get => (PlotModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        /// <summary>
        /// Returns every axis to the range the model sets, dropping any zoom or pan.
        /// </summary>
        public void ResetAllAxes()
        {
            Model?.ResetAllAxes();
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            var bounds = new Rect(0, 0, ActualWidth, ActualHeight);
            if (Background != null)
            {
                drawingContext.DrawRectangle(Background, null, bounds);
            }

            IPlotModel model = Model;
            if (model == null || bounds.IsEmpty || bounds.Width <= 0 || bounds.Height <= 0)
            {
                return;
            }

            model.Update(true);
            model.Render(new DrawingContextRenderContext(drawingContext, VisualTreeHelper.GetDpi(this).PixelsPerDip), new OxyRect(0, 0, bounds.Width, bounds.Height));
        }
    }
}
