/*
 * Sets up the creation view for a deck, a surface placed along z. The constructor takes the
 * allowed position range from the envelope's z extents and offers the distance unit as the only
 * position type. It submits the deck through the project manager.
 */
using GarroVan.Core.Data.Surfaces;
using GarroVan.PlugIn.Views.BoundryCreationView.Base;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GarroVan.PlugIn.Views.SectionCreationView
{
    public class DeckCreationViewModel : CreationBaseViewModel
    {
        public DeckCreationViewModel(Deck deck, ProjectManager projectManager) : base(projectManager, deck)
        {
            var extents = this.projectManager.GetEnvelopExtentsZ();
            // Item1 of the extents is used as the maximum and Item2 as the minimum.
            MaxPosition = extents.Item1;
            MinPosition = extents.Item2;

            PositionTypes = new() { DistanceUnitName };
            PositionType = DistanceUnitName;
        }

        public override string SurfaceType => "Deck";

        public override string TitleLabelText => "Title";
        public override string PositionAxisText => "(z-Axis)";

        public override string ContourPositionColumHeader => $"X ({DistanceUnitName})";

        public override string ContourOffsetColumnHeader => $"dZ ({DistanceUnitName})";

        public override string OffsetPointPositionColumnHeader => $"Y ({DistanceUnitName})";

        public override string OffsetPointOffsetColumnHeader => $"dZ ({DistanceUnitName})";

        public override Task<OperationResult<List<Guid>>?> CreateOrUpdateCallback()
        {
            // The work runs synchronously, and its result is wrapped in a completed task. If
            // boundrySurface is not a Deck, the cast gives null.
            var result = projectManager.CreateDeck(boundrySurface as Deck);

            return Task.FromResult(result);
        }

       
    }
}
