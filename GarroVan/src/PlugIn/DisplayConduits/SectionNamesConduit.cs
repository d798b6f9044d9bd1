/*
 * Highlights the project's sections, decks, longitudinals and compartments. PostDrawObjects shades
 * each item's Brep in a color chosen by its type. DrawForeground, which Rhino runs later in the
 * pipeline, writes the title and draws white box corners for each item whose Rhino object is
 * selected. Both passes use only the first Rhino id of each item and rebuild the combined list on
 * every frame.
 */
using GarroVan.Core.Data;
using GarroVan.Core.Data.Base;
using GarroVan.Core.Data.Surfaces;
using GarroVan.PlugIn.RhinoHelpers;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GarroVan.PlugIn.DisplayConduits
{
    public class SectionNamesConduit : DisplayConduit
    {
        public RhinoService RhinoService { get => LoadStationRhinoPlugIn.Instance.RhinoService; }
        protected override void DrawForeground(DrawEventArgs e)
        {
            var sections = LoadStationRhinoPlugIn.Instance.Project.Sections;
            var decks = LoadStationRhinoPlugIn.Instance.Project.Decks;
            var longitudinals = LoadStationRhinoPlugIn.Instance.Project.Longitudinals;
            var compartments = LoadStationRhinoPlugIn.Instance.Project.Compartments;

            // The AddRange order sets the order in which items are visited, so titles drawn later
            // land on top of earlier ones.
            var objects = new List<RhinoMappedObject>();
            objects.AddRange(sections);
            objects.AddRange(decks);
            objects.AddRange(longitudinals);
            objects.AddRange(compartments);

            foreach (var obj in objects)
            {
                RhinoObject rhinoObject = RhinoService.GetObject(obj.RhinoIds.FirstOrDefault());
                Brep brep = rhinoObject.AsBrep(false);
                // Items whose object yields no Brep are skipped, as in the shading pass.
                if (brep == null) continue;
                // IsSelected(false) returns 0 for unselected objects, so only selected ones get a
                // title and corners.
                if (rhinoObject.IsSelected(false) < 1) continue;
                // The title is centered on the screen projection of the Brep's bounding-box
                // center.
                e.Display.Draw2dText(obj.Title, Color.Black, e.Viewport.WorldToClient(brep.GetBoundingBox(true).Center), true);
                e.Display.DisplayPipelineAttributes.SurfaceEdgeThickness = 2;
                e.Display.DrawBoxCorners(brep.GetBoundingBox(true), Color.White, 1, 2);
            }
        }
        protected override void PostDrawObjects(DrawEventArgs e)
        {
            var sections = LoadStationRhinoPlugIn.Instance.Project.Sections;
            var decks = LoadStationRhinoPlugIn.Instance.Project.Decks;
            var longitudinals = LoadStationRhinoPlugIn.Instance.Project.Longitudinals;
            var compartments = LoadStationRhinoPlugIn.Instance.Project.Compartments;

            var objects = new List<RhinoMappedObject>();

            objects.AddRange(sections);
            objects.AddRange(decks);
            objects.AddRange(longitudinals);
            objects.AddRange(compartments);

            var rhinoService = LoadStationRhinoPlugIn.Instance.RhinoService;
            foreach (var obj in objects)
            {
                Draw(e, rhinoService, obj);
            }
        }

        /// <summary>
        /// Types other than the four listed keep the default material; the type tests run in order,
        /// so an object matching more than one gets the first matching color.
        /// </summary>
        private static void Draw(DrawEventArgs e, RhinoService rhinoService, RhinoMappedObject obj)
        {
            var brep = rhinoService.GetObject(obj.RhinoIds.FirstOrDefault()).AsBrep(false);
            if (brep == null) return;

            var material = new DisplayMaterial();
            if (obj is Section) material.Diffuse = Color.Red;
            else if (obj is Deck) material.Diffuse = Color.Blue;
            else if (obj is Longitudinal) material.Diffuse = Color.Green;
            else if (obj is Compartment) material.Diffuse = Color.Gray;

            e.Display.DrawBrepShaded(brep, material);
        }
    }
}
