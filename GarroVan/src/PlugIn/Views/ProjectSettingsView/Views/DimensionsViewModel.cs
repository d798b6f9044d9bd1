/*
 * Exposes the ship's Dimensions for binding. Each property reads and writes the wrapped object
 * directly, with no change notification or range check, so values typed in the UI take effect at
 * once on that object. The unit name and a three-decimal format string come from static plugin
 * helpers.
 */
using GarroVan.Core.Data;
using Rhino.UI;

namespace GarroVan.PlugIn.Views.ProjectSettingsView.Views
{
    public class DimensionsViewModel : ViewModel
    {
        private Dimensions dimensions;

        public DimensionsViewModel(Dimensions dimensions)
        {
            this.dimensions = dimensions;
        }

        /// <summary>
        /// No check here; the export validation refuses to run while Loa, Lbp, Beam or Depth is
        /// zero or negative.
        /// </summary>
        public double LengthOverAll { get => dimensions.LengthOverAll; set => dimensions.LengthOverAll = value; }
        public double LengthBetweenPerpendiculars { get => dimensions.LengthBetweenPerpendiculars; set => dimensions.LengthBetweenPerpendiculars = value; }
        public double Beam { get => dimensions.Beam; set => dimensions.Beam = value; }
        public double Draught { get => dimensions.Draught; set => dimensions.Draught = value; }
        public double Depth { get => dimensions.Depth; set => dimensions.Depth = value; }
        public double SternOverhang { get => dimensions.SternOverhang; set => dimensions.SternOverhang = value; }
        public double StemOverhang { get => dimensions.StemOverhang; set => dimensions.StemOverhang = value; }
        public double MaximumZ { get => dimensions.MaximumZ; set => dimensions.MaximumZ = value; }
        public double MinimumZ { get => dimensions.MinimumZ; set => dimensions.MinimumZ = value; }
        public double ShellThickness { get => dimensions.ShellThickness; set => dimensions.ShellThickness = value; }
        public double KeelThickness { get => dimensions.KeelThickness; set => dimensions.KeelThickness = value; }

        /// <summary>
        /// Read from the plugin on each access, so it follows the current unit without a
        /// notification only when the binding re-reads.
        /// </summary>
        public string UnitText => LoadStationRhinoPlugIn.GetUnitName();

        /// <summary>
        /// "F3" is the .NET fixed-point format with three decimals; the helper builds the
        /// unit-aware format string from it.
        /// </summary>
        public string UnitStringFormat => LoadStationRhinoPlugIn.GetFormatStringForUnit("F3");
    }
}
