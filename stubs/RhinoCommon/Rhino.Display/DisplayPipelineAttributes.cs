// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Display.DisplayPipelineAttributes.
namespace Rhino.Display
{
    public class DisplayPipelineAttributes
    {
        internal DisplayPipelineAttributes()
        {
        }

        public int SurfaceEdgeThickness { get; set; } = 1;
    }
}
