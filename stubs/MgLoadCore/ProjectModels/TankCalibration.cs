// Stand-in for MgLoadCore (the hydrostatics and mesh library, not served by any registry): a tank calibration table.
using System;
using System.Collections.Generic;

namespace MgLoadCore.ProjectModels
{
    [Serializable]
    public class TankCalibration
    {
        public string CompartmentId { get; set; }
        public double Heel { get; set; }
        public double Trim { get; set; }
        public double SoundingStart { get; set; }
        public double SoundingEnd { get; set; }
        public double SoundingStep { get; set; }
        public List<TankCalibrationRow> Rows { get; set; } = new List<TankCalibrationRow>();
    }
}
