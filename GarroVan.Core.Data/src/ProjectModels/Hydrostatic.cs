using System;

namespace LoadStation.Core.NetStandard.ProjectModels
{
    /// <summary>
    /// One row of the hydrostatic table: the draught, the volume below that waterline, its
    /// displacement (volume times water density) and the centre of buoyancy (LCB, TCB, VCB in
    /// ship coordinates).
    /// </summary>
    [Serializable]
    public class Hydrostatic
    {
        public double Draught { get; set; }
        public double Volume { get; set; }
        public double Displacement { get; set; }
        public double LCB { get; set; }
        public double TCB { get; set; }
        public double VCB { get; set; }
    }
}
