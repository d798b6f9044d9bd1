// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.DocObjects.ObjectAttributes.
using System.Drawing;
using Rhino.Display;

namespace Rhino.DocObjects
{
    /// <summary>An object's colour and display-mode override.</summary>
    public class ObjectAttributes
    {
        internal ObjectAttributes()
        {
        }

        public Color ObjectColor { get; set; } = Color.Black;

        public ObjectColorSource ColorSource { get; set; } = ObjectColorSource.ColorFromLayer;

        internal DisplayModeDescription DisplayModeOverride { get; private set; }

        /// <summary>Shows the object in the given display mode; false for a missing mode.</summary>
        public bool SetDisplayModeOverride(DisplayModeDescription mode)
        {
            if (mode == null)
                return false;
            DisplayModeOverride = mode;
            return true;
        }
    }
}
