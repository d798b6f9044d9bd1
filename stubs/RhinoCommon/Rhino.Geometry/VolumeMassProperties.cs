// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Geometry.VolumeMassProperties.
namespace Rhino.Geometry
{
    /// <summary>The volume of a solid brep (moments are not computed here).</summary>
    public class VolumeMassProperties
    {
        VolumeMassProperties(double volume)
        {
            Volume = volume;
        }

        public double Volume { get; private set; }

        /// <summary>Null when the brep is missing or not a solid, as in Rhino.</summary>
        public static VolumeMassProperties Compute(Brep brep, bool volume, bool firstMoments, bool secondMoments, bool productMoments)
        {
            if (brep == null || !brep.IsSolid)
                return null;
            return new VolumeMassProperties(brep.GetVolume());
        }

        /// <summary>Adds the summand's volume to this one; true on success, as in Rhino.</summary>
        public bool Sum(VolumeMassProperties summand)
        {
            if (summand == null)
                return false;
            Volume += summand.Volume;
            return true;
        }
    }
}
