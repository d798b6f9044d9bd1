using System;
using System.Collections.Generic;

namespace LoadStation.Core.NetStandard.ProjectModels
{
    /// <summary>
    /// Hydrostatic table of the envelope: one row per draught from DraughtFrom to DraughtTo by
    /// DraughtStep, at the given trim and heel.
    /// </summary>
    [Serializable]
    public class HydrostaticTable
    {
        public double DraughtFrom { get; set; }
        public double DraughtTo { get; set; }
        public double DraughtStep { get; set; }
        public double Trim { get; set; }
        public double Heel { get; set; }
        public double WaterDensity { get; set; }
        public bool DraughtsAreExtreme { get; set; }

        public List<Hydrostatic> Rows { get; set; } = new List<Hydrostatic>();
    }
}
