/*
 * Draws a fixed frame scale in the XZ plane through the origin: twenty labels FR0, FR5 and so on
 * up to FR95, each with a short tick, spaced 0.6 units per frame number, so FR95 sits at X = 57.
 */
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Drawing;
using System.Windows;

namespace GarroVan.PlugIn.DisplayConduits
{
    public class DrawFrameScaleConduit : DisplayConduit
    {
        private Plane plane;

        public DrawFrameScaleConduit()
        {
            plane = new Plane(new Point3d(0, 0, 0), new Vector3d(1, 0, 0), new Vector3d(0, 0, 1));
        }

        protected override void PostDrawObjects(DrawEventArgs e)
        {
            
            for (int i = 0; i < 100; i += 5)
            {
                DrawText(e, $"FR{i}", i * 0.6);
                
            }
        }

        /// <summary>
        /// Centers the label on position by shifting it left by half its measured width, and places
        /// it below the axis at Z = -0.8, with the tick running from Z = 0 down to Z = -0.4.
        /// </summary>
        private void DrawText(DrawEventArgs e, string text, double position)
        {
            double textHeight = 0.4;
            using var textEntity = new Text3d(text, plane, textHeight);
            var box = textEntity.BoundingBox;
            double textWidth = Math.Abs(box.Max.X - box.Min.X) / 2;

            // Position the text above the timeline to the left of the frame number
            Point3d textPoint = new Point3d(position - textWidth, 0, -(textHeight + 0.4));
            Point3d linePoint = new Point3d(position, 0, -0.4);
            Point3d startPoint = new Point3d(position, 0, 0);

            e.Display.Draw3dText(textEntity, Color.Black, textPoint);
            e.Display.DrawLine(startPoint, linePoint , Color.Black);
        }
    }
}
