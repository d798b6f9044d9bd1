// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry):
// Rhino.Display.CalculateBoundingBoxEventArgs.
using Rhino.Geometry;

namespace Rhino.Display
{
    public class CalculateBoundingBoxEventArgs : DrawEventArgs
    {
        internal CalculateBoundingBoxEventArgs(DisplayPipeline display) : base(display)
        {
        }

        internal BoundingBox BoundingBox { get; private set; } = BoundingBox.Empty;

        /// <summary>Grows the box the view must show so that it holds box.</summary>
        public void IncludeBoundingBox(BoundingBox box) => BoundingBox = BoundingBox.Union(BoundingBox, box);
    }
}
