/*
 * Draws a reference grid around the envelope's bounding box: a floor grid in the XY plane at the
 * box's lowest Z, a YZ grid on the box's minimum-X face, and an XZ grid on whichever Y face is
 * farther from the camera. PostDrawObjects refreshes the shared _bbox from the project on each
 * draw and derives the zoom state, font size and unit text. It then passes these to the three Draw
 * methods, which step outward from zero in one-meter increments. They call per-line helpers that
 * draw the line and, depending on zoom and view direction, a length label.
 */
using GarroVan.PlugIn.RhinoHelpers;
using Rhino.Display;
using Rhino.Geometry;
using System.Drawing;

namespace GarroVan.PlugIn.DisplayConduits
{
    public class BoundingBoxGridDisplayConduit : DisplayConduit
    {
        /// <summary>
        /// Shared by all drawing helpers and reassigned at the start of every PostDrawObjects, so
        /// CalculateBoundingBox reports the box fetched during the most recent draw.
        /// </summary>
        private BoundingBox _bbox;

        public BoundingBoxGridDisplayConduit()
        {

        }

        /// <summary>
        /// Adds the grid's extent to the scene bounds so the viewport's near and far clipping
        /// planes take the grid into account.
        /// </summary>
        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            e.IncludeBoundingBox(_bbox);
        }

        protected override void PostDrawObjects(DrawEventArgs e)
        {
            // Read here rather than cached, so every Draw method below sees the envelope as it is
            // at this frame.
            _bbox = LoadStationRhinoPlugIn.Instance.ProjectManager.GetEnvelopeBoundingBox();
            var cameraDirection = e.Viewport.CameraDirection;
            // Normalized so the exact equality tests below match only when the camera looks
            // precisely along a world axis; any slight rotation leaves all three flags false.
            cameraDirection /= cameraDirection.Length;
            bool XAxisView = cameraDirection==-Vector3d.XAxis || cameraDirection == Vector3d.XAxis;
            bool YAxisView = cameraDirection == -Vector3d.YAxis || cameraDirection == Vector3d.YAxis;
            bool ZAxisView = cameraDirection == -Vector3d.ZAxis || cameraDirection == Vector3d.ZAxis;

            // Used only as the zoom threshold in world units per pixel; the grid step itself is
            // oneMeter. Example: if one meter is 1000 units, the threshold is 15 units per pixel.
            var _interval = 0.015 * LoadStationRhinoPlugIn.GetOneMeterInUnit();
            var gridColor = Color.LightGray;
            var textColor = Color.Black;
            // Zoomed out selects the smaller font and makes the helpers thin out their labels.
            bool isZoomedIn = GetZoomStatus(e.Viewport, _interval);
            int fontSize = 12;
            if (!isZoomedIn)
            {
                fontSize = 9;
            }
            var unitText = LoadStationRhinoPlugIn.GetUnitName();
            var oneMeter = LoadStationRhinoPlugIn.GetOneMeterInUnit();

            var cameraPosition = e.Viewport.CameraLocation;

            var middleY = (_bbox.Min.Y + _bbox.Max.Y) * 0.5;
            // Picks the Y face opposite the camera so the XZ grid sits behind the model. Example:
            // with the box spanning Y from -5 to 5 and the camera at Y = -20, -20 < 0, so the grid
            // goes on Y = 5.
            var xzY = cameraPosition.Y < middleY ? _bbox.Max.Y : _bbox.Min.Y;
            // Draw XY
            DrawXY(e, XAxisView, YAxisView, ZAxisView, gridColor, textColor, fontSize, isZoomedIn, unitText, oneMeter);
            // Draw YZ 
            DrawYZ(e, XAxisView, YAxisView, ZAxisView, gridColor, oneMeter, unitText, textColor, fontSize, isZoomedIn);
            // Draw XZ
            DrawXZ(e, XAxisView, YAxisView, ZAxisView, gridColor, oneMeter, xzY, unitText, textColor, fontSize, isZoomedIn);

        }

        /// <summary>
        /// Covers the XZ plane at Y = xzY with waterlines from zero up to Max.Z and from zero down
        /// to Min.Z, then vertical section lines across X, then two thick red sections. Each loop
        /// starts at zero so lines fall on whole multiples of the step, and the explicit call after
        /// each loop adds the box edge, which usually falls between steps. Zero itself is drawn by
        /// both loops of a pair. The step must be positive or the loops never end.
        /// </summary>
        private void DrawXZ(DrawEventArgs e, bool XAxisView, bool YAxisView, bool ZAxisView, Color gridColor, double _interval, double xzY, string unitText, Color textColor, int fontSize, bool zoomedIn)
        {
            for (var z = 0d; z <= _bbox.Max.Z; z += _interval)
                 XZWaterline(e, gridColor, xzY, unitText, textColor, fontSize, z, zoomedIn);
            // Closes the grid at the top edge even when Max.Z is not a multiple of the step or
            // lies below zero, in which case the loop above does not run.
            XZWaterline(e, gridColor, xzY, unitText, textColor, fontSize, _bbox.Max.Z, zoomedIn);
            for (double z = 0d; z >= _bbox.Min.Z; z -= _interval)
                 XZWaterline(e, gridColor, xzY, unitText, textColor, fontSize, z, zoomedIn);
            XZWaterline(e, gridColor, xzY, unitText, textColor, fontSize, _bbox.Min.Z, zoomedIn);
            // Section Lines
            for (double x = 0d; x <= _bbox.Max.X; x += _interval)
                 YZSection(e, gridColor, xzY, unitText, textColor, fontSize, x);
            YZSection(e, gridColor, xzY, unitText, textColor, fontSize, _bbox.Max.X);

            for (double x = 0d; x >= _bbox.Min.X; x -= _interval)
                 YZSection(e, gridColor, xzY, unitText, textColor, fontSize, x);
            YZSection(e, gridColor, xzY, unitText, textColor, fontSize, _bbox.Min.X);

            // The red, thickness-3 lines at the perpendicular length and the frame table's zero
            // origin are drawn last, so they lie over the grey grid lines.
            YZSection(e, Color.Red, xzY, unitText, textColor, fontSize, LoadStationRhinoPlugIn.Instance.Project.Ship.Dimensions.LengthBetweenPerpendiculars, 3);
            YZSection(e, Color.Red, xzY, unitText, textColor, fontSize, LoadStationRhinoPlugIn.Instance.Project.Ship.FrameTableDefinition.OriginToZero, 3);

        }

        /// <summary>
        /// Draws one line across the box's X range at height z and labels its left end with z
        /// rounded to a whole number. The zero line is never labeled. When zoomed out only
        /// even-meter heights are labeled: with 1000 units per meter, z = 3000 gives 3 % 2 = 1 and
        /// is skipped, while z = 4000 is labeled. Box-edge heights between whole meters therefore
        /// stay unlabeled when zoomed out.
        /// </summary>
        private void XZWaterline(DrawEventArgs e, Color gridColor, double xzY, string unitText, Color textColor, int fontSize, double z,bool zoomedIn)
        {
            Point3d sectionStart = new Point3d(_bbox.Min.X, xzY, z);
            Point3d sectionEnd = new Point3d(_bbox.Max.X, xzY, z);
            e.Display.DrawLine(sectionStart, sectionEnd, gridColor);

            var _x_start = e.Viewport.WorldToClient(sectionStart);
            if (z == 0 || ((!zoomedIn) && (z/LoadStationRhinoPlugIn.GetOneMeterInUnit())%2 != 0)) return;

            e.Display.Draw2dText($"{z:0} {unitText}", textColor, _x_start, false, fontSize);
        }

        /// <summary>
        /// Draws one vertical line from Min.Z to Max.Z at position x on the XZ plane, using the
        /// given thickness when one is passed and the pipeline's default width otherwise.
        /// </summary>
        private void YZSection(DrawEventArgs e, Color gridColor, double xzY, string unitText, Color textColor, int fontSize, double x, int? thickness = null)
        {
            Point3d sectionStart = new Point3d(x, xzY, _bbox.Min.Z);
            Point3d sectionEnd = new Point3d(x, xzY, _bbox.Max.Z);

            if (thickness.HasValue)
                e.Display.DrawLine(sectionStart, sectionEnd, gridColor, thickness.Value);
            else
                e.Display.DrawLine(sectionStart, sectionEnd, gridColor);

            var _x_start = e.Viewport.WorldToClient(sectionStart);
            _x_start.X -= 15;
        }

        /// <summary>
        /// Covers the box's minimum-X face with vertical buttock lines stepped outward from Y = 0
        /// in both directions and horizontal waterlines stepped from Z = 0. Each loop is followed
        /// by the box edge, so the face is framed even when its size is not a multiple of the step.
        /// </summary>
        private void DrawYZ(DrawEventArgs e, bool XAxisView, bool YAxisView, bool ZAxisView, Color gridColor, double _interval, string unitText, Color textColor, int fontSize, bool zoomedIn)
        {
            // Draw YZ 
            // -Y
            for (var y = 0d; y <= _bbox.Max.Y; y += _interval)
                 YZButtock(e, gridColor, unitText, textColor, fontSize, y, YAxisView, zoomedIn);
            YZButtock(e, gridColor, unitText, textColor, fontSize, _bbox.Max.Y, YAxisView, zoomedIn);
            // Y
            for (var y = 0d; y >= _bbox.Min.Y; y -= _interval)
                YZButtock(e, gridColor, unitText, textColor, fontSize, y, YAxisView, zoomedIn);
            YZButtock(e, gridColor, unitText, textColor, fontSize, _bbox.Min.Y, YAxisView, zoomedIn);
            // Waterlines
            for (var z = 0d; z <= _bbox.Max.Z; z += _interval)
                 YZWaterline(e, gridColor, unitText, textColor, fontSize, z);
            YZWaterline(e, gridColor, unitText, textColor, fontSize, _bbox.Max.Z);
            for (var z = 0d; z >= _bbox.Min.Z; z -= _interval)
                 YZWaterline(e, gridColor, unitText, textColor, fontSize, z);
            YZWaterline(e, gridColor, unitText, textColor, fontSize, _bbox.Min.Z);
        }

        /// <summary>
        /// Draws a line across the full Y width of the minimum-X face at height z; heights are
        /// labeled only by the XZ waterlines.
        /// </summary>
        private void YZWaterline(DrawEventArgs e, Color gridColor, string unitText, Color textColor, int fontSize, double z)
        {
            Point3d sectionStart = new Point3d(_bbox.Min.X, _bbox.Min.Y, z);
            Point3d sectionEnd = new Point3d(_bbox.Min.X, _bbox.Max.Y, z);
            e.Display.DrawLine(sectionStart, sectionEnd, gridColor);

            var _x_start = e.Viewport.WorldToClient(sectionStart);
        }

        /// <summary>
        /// Draws a vertical line on the minimum-X face at width y and labels its bottom end.
        /// Looking straight along Y the face is seen edge-on and no label is drawn; when zoomed out
        /// only even-meter widths are labeled. Unlike the waterlines, y = 0 does get a label.
        /// </summary>
        private void YZButtock(DrawEventArgs e, Color gridColor, string unitText, Color textColor, int fontSize, double y, bool yAxisView, bool zoomedIn)
        {
            Point3d sectionStart = new Point3d(_bbox.Min.X, y, _bbox.Min.Z);
            Point3d sectionEnd = new Point3d(_bbox.Min.X, y, _bbox.Max.Z);
            e.Display.DrawLine(sectionStart, sectionEnd, gridColor);

            var _x_start = e.Viewport.WorldToClient(sectionStart);
            if (yAxisView)
            {
                return;
            }
            if (!zoomedIn && (y / LoadStationRhinoPlugIn.GetOneMeterInUnit()) % 2 != 0)  return;

            e.Display.Draw2dText($"{y:0} {unitText}", textColor, _x_start, false,fontSize);
        }

        /// <summary>
        /// Draws the floor grid at Min.Z: section lines across Y at stepped X positions, lines
        /// along X at stepped Y positions and the box's Y edges. The thick red lines at the
        /// perpendicular length and frame origin come last so they cover the grey grid.
        /// </summary>
        private void DrawXY(DrawEventArgs e, bool XAxisView, bool YAxisView, bool ZAxisView, Color gridColor, Color textColor, int fontSize, bool isZoomedIn, string unitText, double _interval)
        {
            // Section Lines
            for (var x = 0d; x <= _bbox.Max.X; x += _interval)
                 XYSectionLines(e, XAxisView, gridColor, textColor, fontSize, isZoomedIn, unitText, x);
            XYSectionLines(e, XAxisView, gridColor, textColor, fontSize, isZoomedIn, unitText, _bbox.Max.X);

            for (var x = 0d; x >= _bbox.Min.X; x -= _interval)
                XYSectionLines(e, XAxisView, gridColor, textColor, fontSize, isZoomedIn, unitText, x);
            XYSectionLines(e, XAxisView, gridColor, textColor, fontSize, isZoomedIn, unitText, _bbox.Min.X);

            // Horizontal lines
            for (var y = 0d; y < _bbox.Max.Y; y += _interval)
            {
                Point3d sectionStart = new Point3d(_bbox.Min.X, y, _bbox.Min.Z);
                Point3d sectionEnd = new Point3d(_bbox.Max.X, y, _bbox.Min.Z);
                e.Display.DrawLine(sectionStart, sectionEnd, gridColor);
                var _y_start = e.Viewport.WorldToClient(sectionStart);
            }
            Point3d sectionStart1 = new Point3d(_bbox.Min.X, _bbox.Max.Y, _bbox.Min.Z);
            Point3d sectionEnd1 = new Point3d(_bbox.Max.X, _bbox.Max.Y, _bbox.Min.Z);
            e.Display.DrawLine(sectionStart1, sectionEnd1, gridColor);

            for (double y = 0d; y >= _bbox.Min.Y; y -= _interval)
            {
                Point3d sectionStart = new Point3d(_bbox.Min.X, y, _bbox.Min.Z);
                Point3d sectionEnd = new Point3d(_bbox.Max.X, y, _bbox.Min.Z);
                e.Display.DrawLine(sectionStart, sectionEnd, gridColor);
                var _y_start = e.Viewport.WorldToClient(sectionStart);
            }
            Point3d sectionStart2 = new Point3d(_bbox.Min.X, _bbox.Min.Y, _bbox.Min.Z);
            Point3d sectionEnd2 = new Point3d(_bbox.Max.X, _bbox.Min.Y, _bbox.Min.Z);
            e.Display.DrawLine(sectionStart2, sectionEnd2, gridColor);

            // AP
            XYSectionLines(e, XAxisView, Color.Red, textColor, fontSize, isZoomedIn, unitText, LoadStationRhinoPlugIn.Instance.Project.Ship.Dimensions.LengthBetweenPerpendiculars, 3);
            // SECTION 0
            XYSectionLines(e, XAxisView, Color.Red, textColor, fontSize, isZoomedIn, unitText, LoadStationRhinoPlugIn.Instance.Project.Ship.FrameTableDefinition.OriginToZero, 3);
        }

        /// <summary>
        /// Draws one floor line across the box's Y range at position x and labels it at the Min.Y
        /// end. When zoomed out only x = 0, the Max.X edge and multiples of five meters get labels:
        /// with 1000 units per meter, x = 10000 is labeled and x = 7000 is not. In an exact X-axis
        /// view no label is drawn.
        /// </summary>
        private void XYSectionLines(DrawEventArgs e, bool XAxisView, Color gridColor, Color textColor, int fontSize, bool isZoomedIn, string unitText, double x, int? thickness = null)
        {
            Point3d sectionStart = new Point3d(x, _bbox.Min.Y, _bbox.Min.Z);
            Point3d sectionEnd = new Point3d(x, _bbox.Max.Y, _bbox.Min.Z);
            if (thickness.HasValue)
                e.Display.DrawLine(sectionStart, sectionEnd, gridColor, thickness.Value);
            else
                e.Display.DrawLine(sectionStart, sectionEnd, gridColor);

            var _x_start = e.Viewport.WorldToClient(sectionStart);
            if (!isZoomedIn && x != 0 && x != _bbox.Max.X && ((x % (5*LoadStationRhinoPlugIn.GetOneMeterInUnit())) != 0)) return;
            if (XAxisView) return;

            e.Display.Draw2dText($"{x:0} {unitText}", textColor, _x_start, false, fontSize);
        }

        /// <summary>
        /// Measures world units per screen pixel as the frustum's top-to-bottom extent divided by
        /// the viewport's pixel height; a smaller value means a closer view. Example: a 10000-unit
        /// frustum in an 800-pixel viewport gives 12.5, which is below a threshold of 15 and counts
        /// as zoomed in.
        /// </summary>
        private static bool GetZoomStatus(RhinoViewport vp, double zoomThreshold)
        {
            vp.GetFrustum(out _, out _, out var frustumBottom, out var frustumTop, out var nearClipSize, out _);
            var currentZoomLevel = (frustumTop - frustumBottom) / vp.Size.Height;
            return currentZoomLevel < zoomThreshold;
        }
    }
}
