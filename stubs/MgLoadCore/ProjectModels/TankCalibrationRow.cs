// Stand-in for MgLoadCore (the hydrostatics and mesh library, not served by any registry): one row of a tank calibration table.
using System;

namespace MgLoadCore.ProjectModels
{
    /// <summary>
    /// The liquid height above the tank bottom and the volume below that level.
    /// </summary>
    [Serializable]
    public class TankCalibrationRow
    {
        public double Sounding { get; set; }
        public double Volume { get; set; }
    }
}
