using System;

namespace LoadStation.Core.NetStandard.ProjectModels
{
    /// <summary>
    /// One row of the hydrostatic table.
    /// </summary>
    [Serializable]
    public class Hydrostatic
    {
        public double Draught { get; set; }
    }
}
