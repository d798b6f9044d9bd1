/*
 * Shades a single assigned Brep in translucent pink, labels it Envelope and outlines its bounding
 * box; nothing is drawn while Brep is null.
 */
using GarroVan.PlugIn.RhinoHelpers;
using Rhino.Display;
using Rhino.Geometry;
using System.Drawing;

namespace GarroVan.PlugIn.DisplayConduits
{
    public class DrawShadedBrepConduit : DisplayConduit
    {
        private BoundingBox? bBox;
        private Brep brep;
        /// <summary>
        /// Any assignment, even of the same Brep, clears the cached box so BBox recomputes it on
        /// the next read.
        /// </summary>
        public Brep Brep { get => brep; set { brep = value; bBox = null; } }
        /// <summary>
        /// Computed once per Brep and cached; assigning a new Brep drops the cached box.
        /// </summary>
        public BoundingBox BBox { get => bBox ?? (BoundingBox)(bBox = Brep.GetBoundingBox(true)); }
        protected override void PostDrawObjects(DrawEventArgs e)
        {
            if (Brep == null) return;
            var material = new DisplayMaterial();
            material.Diffuse = Color.Pink;
            material.Transparency = 0.4;
            e.Display.DrawBrepShaded(Brep, material);
            TextEntity brepName = new TextEntity();
            brepName.PlainText = "Envelope";
            e.Display.DrawText(brepName, Color.Black);
            // Reached only with a non-null Brep, which BBox needs in order to compute the box.
            e.Display.DrawBox(BBox, Color.Black, 2);
        }
    }
}
