/*
 * Sets up the shared editor for section surfaces along the x axis. Position limits come from the
 * envelope's X extents, and the frame range comes from the project. The contour columns are
 * labelled Y and dX, and the offset point columns Z and dX. Its callback passes the clone, cast to
 * Section, to CreateSection and wraps the result in a finished task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarroVan.Core.Data.Surfaces;
using GarroVan.PlugIn.Views.BoundryCreationView.Base;

namespace GarroVan.PlugIn.Views.SectionCreationView
{
    public class SectionCreationViewModel : CreationBaseViewModel
    {
        public SectionCreationViewModel(Section section, ProjectManager projectManager) : base(projectManager, section)
        {
            var extents = this.projectManager.GetEnvelopExtentsX();
            this.MaxPosition = extents.Item1;
            this.MinPosition = extents.Item2;
            this.MinFrame = this.projectManager.GetMinFrame();
            this.MaxFrame = this.projectManager.GetMaxFrame();
            this.PositionTypes = new List<string>() { this.DistanceUnitName, "Frame" };
            // Frame mode is offered as the default only when the project has frames. Selecting the
            // section's frame goes through the Frame setter, which moves Position and may retitle.
            // A section with no frame looks up frame 0, and if no frame matches, SelectedFrame
            // stays null and Frame is unchanged.
            if (this.MaxFrame > 0)
            {
                this.PositionType = "Frame";
                SelectedFrame = Frames.FirstOrDefault(f => f.FrameNo == section.Frame.GetValueOrDefault());
            }
            else
            {
                this.PositionType = this.DistanceUnitName;
            }
        }

        public override string SurfaceType => "Section";

        public override string TitleLabelText => "Title";

        public override string PositionAxisText => "(x-Axis)";

        public override string ContourPositionColumHeader => "Y (" + this.DistanceUnitName + ")";

        public override string ContourOffsetColumnHeader => "dX (" + this.DistanceUnitName + ")";

        public override string OffsetPointPositionColumnHeader => "Z";

        public override string OffsetPointOffsetColumnHeader => "dX (" + this.DistanceUnitName + ")";

        public int? MaxFrame { get; set; }

        public int? MinFrame { get; set; }

        public override Task<OperationResult<List<Guid>>> CreateOrUpdateCallback()
        {
            return Task.FromResult(projectManager.CreateSection(boundrySurface as Section, false));
        }
    }
}
