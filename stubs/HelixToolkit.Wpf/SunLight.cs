// Stand-in for HelixToolkit.Wpf's SunLight: ambient light plus a directional light from the sun, Z up.
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// The sun stands 60 degrees above the XY plane at an azimuth of 130 degrees from +X.
    /// </summary>
    public class SunLight : ModelVisual3D
    {
        public SunLight()
        {
            var altitude = 60 * Math.PI / 180;
            var azimuth = 130 * Math.PI / 180;
            var towardsSun = new Vector3D(Math.Cos(altitude) * Math.Cos(azimuth), Math.Cos(altitude) * Math.Sin(azimuth), Math.Sin(altitude));

            var lights = new Model3DGroup();
            lights.Children.Add(new AmbientLight(Color.FromRgb(0x66, 0x66, 0x66)));
            lights.Children.Add(new DirectionalLight(Color.FromRgb(0xCC, 0xCC, 0xCC), -towardsSun));
            Content = lights;
        }
    }
}
