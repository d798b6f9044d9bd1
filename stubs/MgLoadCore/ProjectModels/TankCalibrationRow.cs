// Stand-in for MgLoadCore (the hydrostatics and mesh library, not served by any registry): one row of a tank calibration table.
using System;

namespace MgLoadCore.ProjectModels
{
    [Serializable]
    public class TankCalibrationRow
    {
        public double Sounding { get; set; }
        public double Volume { get; set; }
    }
}
