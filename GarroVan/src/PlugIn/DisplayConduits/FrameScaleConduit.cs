/*
 * Draws a frame scale along the X axis at Y = Z = 0, re-reading the frame positions from the
 * project on every PostDrawObjects. When there are none, it falls back to a meter scale spanning
 * the envelope's X range, taken from the injected provider. Otherwise it draws a line from the
 * lowest-numbered to the highest-numbered frame, with a dot and an FR label at each frame. Zoom
 * state, measured as world units per pixel, decides the font size and whether every tick or only
 * selected ones get a label.
 */
using Rhino.Display;
using System;
using System.Drawing;
using System.Collections.Generic;
using Rhino;
using System.Linq;
using Rhino.Geometry;

namespace GarroVan.PlugIn.DisplayConduits
{
    public class FrameScaleConduit : DisplayConduit
    {
        private readonly IEnvelopBoundingBoxProvider boundingBoxProvider;

        /// <summary>
        /// Keyed by frame number, with the frame's X coordinate as value; replaced on each draw.
        /// </summary>
        private IReadOnlyDictionary<int, double> FramePositions { get; set; }

        /// <summary>
        /// Only triggers a redraw; the positions themselves are fetched inside PostDrawObjects.
        /// </summary>
        public void SetFramePositions()
        {
            RhinoDoc.ActiveDoc.Views.Redraw();
        }

        public FrameScaleConduit(IEnvelopBoundingBoxProvider boundingBoxProvider)
        {
            this.boundingBoxProvider = boundingBoxProvider;
        }

        protected override void PostDrawObjects(DrawEventArgs e)
        {
            FramePositions = LoadStationRhinoPlugIn.Instance.ProjectManager.GetFrames();
            var vp = e.Display.Viewport;
            // Zoom threshold in world units per pixel, set at two percent of a meter.
            var _interval = 0.02 * LoadStationRhinoPlugIn.GetOneMeterInUnit();
            bool _isZoomedIn = GetZoomStatus(vp, _interval);
            int fontSize = _isZoomedIn ? 12 : 10;

            double z = 0, y = 0;

            if (FramePositions.Count == 0)
            {
                // Get the bounding box of the envelope
                BoundingBox bboxEnvelope = boundingBoxProvider.GetEnvelopeBoundingBox();
                double env_x_start = bboxEnvelope.Min.X;
                double env_x_end = bboxEnvelope.Max.X;

                Point3d x_start = new Point3d(env_x_start, y, z);
                Point3d x_end = new Point3d(env_x_end, y, z);
                e.Display.DrawLine(x_start, x_end, Color.Black, 1);

                var _x_start = vp.WorldToClient(new Point3d(env_x_start, y, z));
                // Moves the unit label 50 pixels left of the scale's start so it sits before the
                // first tick label.
                _x_start.X -= 50;
                e.Display.Draw2dText($"{LoadStationRhinoPlugIn.GetUnitName()}", Color.Black, _x_start, false, fontSize);
                // The range is widened outward to whole numbers, and ticks step by one meter from
                // the rounded start. Example with one meter as one unit: an envelope from -3.2 to
                // 10.5 gives ticks -4 to 11, and when zoomed out only -4, 0, 5, 10 and 11 are
                // labeled. The end gets a label only if a tick lands exactly on it.
                int _env_x_start = (int)Math.Floor(env_x_start);
                int _env_x_end = (int)Math.Ceiling(env_x_end);
                double oneMeter = LoadStationRhinoPlugIn.GetOneMeterInUnit();
                // Determine significant values: always show start, end, and every 5 meters
                for (double i = _env_x_start; i <= _env_x_end; i += oneMeter)
                {
                    if (_isZoomedIn || i == _env_x_start || i == _env_x_end || i % (5 * oneMeter) == 0)
                    {
                        double current = i;
                        var _i = vp.WorldToClient(new Point3d(current, y, z));
                        // In this fallback the label shows the X coordinate rather than a frame
                        // number, and sits 15 pixels below the tick on screen.
                        e.Display.Draw2dText($"FR {i}", Color.Black, new Point2d(_i.X, _i.Y + 15), false, fontSize);
                        Point3d frameLine = new Point3d(current, y, z);
                        e.Display.DrawDot(frameLine, "", Color.Black, Color.White);
                    }
                }
                return;
            }

            // Lowest and highest frame numbers, found by key value rather than by the dictionary's
            // enumeration order.
            var firstIndex = FramePositions.Keys.Min();
            var lastIndex = FramePositions.Keys.Max();

            // Draw  a line between the first and last FramePosition
            if (FramePositions.TryGetValue(firstIndex, out double first_frame_x) && FramePositions.TryGetValue(lastIndex, out double last_frame_x))
            {
                Point3d x_start_first = new Point3d(first_frame_x, y, z);
                Point3d x_end_last = new Point3d(last_frame_x, y, z);
                e.Display.DrawLine(x_start_first, x_end_last, Color.Black, 1);
            }
            if (FramePositions.TryGetValue(firstIndex, out double _first_frame_x))
            {
                var _first_frame_x_1 = vp.WorldToClient(new Point3d(_first_frame_x, y, z));
                _first_frame_x_1.X -= 50;
                e.Display.Draw2dText("Frames", Color.Black, _first_frame_x_1, false, fontSize);
            }
            foreach(KeyValuePair<int,double> kvp in FramePositions)
            {
                int i = kvp.Key;
                double current = kvp.Value;
                // When zoomed out only the first and last frames and every fifth frame number are
                // labeled; when zoomed in, all of them are.
                if (_isZoomedIn || i == firstIndex || i == lastIndex || i % 5 == 0)
                {
                    var _i = vp.WorldToClient(new Point3d(current, y, z));
                    e.Display.Draw2dText($"FR {i}", Color.Black, new Point2d(_i.X, _i.Y + 15), false, fontSize);
                    Point3d frameLine = new Point3d(current, y, z);
                    e.Display.DrawDot(frameLine, "", Color.Black, Color.White);
                }
            }
        }

        /// <summary>
        /// Frustum height divided by the viewport's pixel height gives world units per pixel, which
        /// counts as zoomed in when below the threshold.
        /// </summary>
        private static bool GetZoomStatus(RhinoViewport vp, double zoomThreshold)
        {
            vp.GetFrustum(out _, out _, out var frustumBottom, out var frustumTop, out var nearClipSize, out _);
            var currentZoomLevel = (frustumTop - frustumBottom) / vp.Size.Height;
            return currentZoomLevel < zoomThreshold;
        }
    }
}
