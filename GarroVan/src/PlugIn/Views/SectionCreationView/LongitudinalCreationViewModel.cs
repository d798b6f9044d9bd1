/*
 * Sets up the shared editor for longitudinal surfaces. It hides the port and starboard choices,
 * takes its position limits from the envelope's Y extents and offers only a distance position
 * type, so frame input stays hidden. It labels the contour columns X and dY and the offset point
 * columns Z and dY. Its callback passes the clone, cast to Longitudinal, to CreateLongitudinal and
 * wraps the result in a finished task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GarroVan.Core.Data.Surfaces;
using GarroVan.PlugIn.Views.BoundryCreationView.Base;

namespace GarroVan.PlugIn.Views.SectionCreationView
{
    public class LongitudinalCreationViewModel : CreationBaseViewModel
    {
        public LongitudinalCreationViewModel(Longitudinal longitudinal, ProjectManager projectManager) : base(projectManager, longitudinal)
        {
            this.BoundrySelectionViewModel.ShowPort = false;
            this.BoundrySelectionViewModel.ShowStarboard = false;

            // Item1 is taken as the maximum and Item2 as the minimum.
            var extents = this.projectManager.GetEnvelopExtentsY();
            this.MaxPosition = extents.Item1;
            this.MinPosition = extents.Item2;

            this.PositionTypes = new List<string>() { this.DistanceUnitName };
            this.PositionType = this.DistanceUnitName;
        }

        public override string SurfaceType => "Longitudinal";

        public override string TitleLabelText => "Title";

        public override string PositionAxisText => "(y-Axis)";

        public override string ContourPositionColumHeader => "X (" + this.DistanceUnitName + ")";

        public override string ContourOffsetColumnHeader => "dY (" + this.DistanceUnitName + ")";

        public override string OffsetPointPositionColumnHeader => "Z";

        public override string OffsetPointOffsetColumnHeader => "dY (" + this.DistanceUnitName + ")";

        public override Task<OperationResult<List<Guid>>> CreateOrUpdateCallback()
        {
            return Task.FromResult(projectManager.CreateLongitudinal(boundrySurface as Longitudinal, false));
        }
    }
}
