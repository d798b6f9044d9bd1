// Stand-in for OxyPlot.Wpf's render context: OxyPlot.Core's drawing calls made on a WPF DrawingContext.
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace OxyPlot.Wpf
{
    /// <summary>
    /// Lines, polygons, text and clipping; everything is drawn anti-aliased. Images are not drawn.
    /// </summary>
    internal class DrawingContextRenderContext : RenderContextBase
    {
        private const string DefaultFontFamily = "Segoe UI";

        private readonly DrawingContext drawingContext;
        private readonly double pixelsPerDip;
        private int clipCount;

        public DrawingContextRenderContext(DrawingContext drawingContext, double pixelsPerDip)
        {
            this.drawingContext = drawingContext;
            this.pixelsPerDip = pixelsPerDip;
            RendersToScreen = true;
        }

        public override int ClipCount => clipCount;

        /// <summary>
        /// edgeRenderingMode is not used, so lines stay anti-aliased even where the mode asks for
        /// sharp edges, unlike OxyPlot.Wpf, which draws such lines aliased.
        /// </summary>
        public override void DrawLine(IList<ScreenPoint> points, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode, double[] dashArray, LineJoin lineJoin)
        {
            var pen = CreatePen(stroke, thickness, dashArray, lineJoin);
            if (pen != null && points.Count > 1)
            {
                drawingContext.DrawGeometry(null, pen, CreateGeometry(points, false));
            }
        }

        public override void DrawPolygon(IList<ScreenPoint> points, OxyColor fill, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode, double[] dashArray, LineJoin lineJoin)
        {
            var brush = CreateBrush(fill);
            var pen = CreatePen(stroke, thickness, dashArray, lineJoin);
            if ((brush != null || pen != null) && points.Count > 1)
            {
                drawingContext.DrawGeometry(brush, pen, CreateGeometry(points, true));
            }
        }

        public override void DrawText(ScreenPoint p, string text, OxyColor fill, string fontFamily, double fontSize, double fontWeight, double rotate, HorizontalAlignment halign, VerticalAlignment valign, OxySize? maxSize)
        {
            var brush = CreateBrush(fill);
            if (brush == null || string.IsNullOrEmpty(text))
            {
                return;
            }

            var formatted = CreateText(text, fontFamily, fontSize, fontWeight, brush);
            if (maxSize.HasValue && maxSize.Value.Width > 0 && maxSize.Value.Height > 0)
            {
                formatted.MaxTextWidth = maxSize.Value.Width;
                formatted.MaxTextHeight = maxSize.Value.Height;
            }

            // OxyPlot aligns Left/Top at -1, Center/Middle at 0 and Right/Bottom at 1.
            var x = p.X - formatted.Width * ((int)halign + 1) / 2;
            var y = p.Y - formatted.Height * ((int)valign + 1) / 2;

            drawingContext.PushTransform(new RotateTransform(rotate, p.X, p.Y));
            drawingContext.DrawText(formatted, new Point(x, y));
            drawingContext.Pop();
        }

        public override OxySize MeasureText(string text, string fontFamily, double fontSize, double fontWeight)
        {
            if (string.IsNullOrEmpty(text))
            {
                return OxySize.Empty;
            }

            var formatted = CreateText(text, fontFamily, fontSize, fontWeight, Brushes.Black);
            return new OxySize(formatted.Width, formatted.Height);
        }

        public override void PushClip(OxyRect clippingRectangle)
        {
            drawingContext.PushClip(new RectangleGeometry(new Rect(clippingRectangle.Left, clippingRectangle.Top, clippingRectangle.Width, clippingRectangle.Height)));
            clipCount++;
        }

        public override void PopClip()
        {
            drawingContext.Pop();
            clipCount--;
        }

        private FormattedText CreateText(string text, string fontFamily, double fontSize, double fontWeight, Brush brush)
        {
            var weight = FontWeight.FromOpenTypeWeight(Math.Max(1, Math.Min(999, (int)fontWeight)));
            var typeface = new Typeface(new FontFamily(fontFamily ?? DefaultFontFamily), FontStyles.Normal, weight, FontStretches.Normal);
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSize, brush, pixelsPerDip);
        }

        private static StreamGeometry CreateGeometry(IList<ScreenPoint> points, bool closed)
        {
            var geometry = new StreamGeometry();
            using (var context = geometry.Open())
            {
                context.BeginFigure(new Point(points[0].X, points[0].Y), closed, closed);
                for (var i = 1; i < points.Count; i++)
                {
                    context.LineTo(new Point(points[i].X, points[i].Y), true, false);
                }
            }

            geometry.Freeze();
            return geometry;
        }

        private static Brush CreateBrush(OxyColor color)
        {
            return color.IsVisible() ? new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B)) : null;
        }

        /// <summary>
        /// WPF measures dashes in multiples of the thickness.
        /// </summary>
        private static Pen CreatePen(OxyColor color, double thickness, double[] dashArray, LineJoin lineJoin)
        {
            var brush = CreateBrush(color);
            if (brush == null || thickness <= 0)
            {
                return null;
            }

            var pen = new Pen(brush, thickness)
            {
                LineJoin = lineJoin == LineJoin.Round ? PenLineJoin.Round : lineJoin == LineJoin.Bevel ? PenLineJoin.Bevel : PenLineJoin.Miter,
            };
            if (dashArray != null && dashArray.Length > 0)
            {
                pen.DashStyle = new DashStyle(dashArray, 0);
            }

            return pen;
        }
    }
}
