// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Display.DisplayConduit.
namespace Rhino.Display
{
    /// <summary>
    /// A drawing hook into Rhino's viewports. There are no viewports here, so the callbacks are
    /// never called and a conduit draws nothing; Enabled is kept.
    /// </summary>
    public abstract class DisplayConduit
    {
        public bool Enabled { get; set; }

        protected virtual void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
        }

        protected virtual void PostDrawObjects(DrawEventArgs e)
        {
        }

        protected virtual void DrawForeground(DrawEventArgs e)
        {
        }
    }
}
