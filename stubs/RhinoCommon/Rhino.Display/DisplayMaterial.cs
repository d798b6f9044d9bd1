// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Display.DisplayMaterial.
using System.Drawing;

namespace Rhino.Display
{
    public class DisplayMaterial
    {
        public Color Diffuse { get; set; } = Color.White;

        public double Transparency { get; set; }
    }
}
