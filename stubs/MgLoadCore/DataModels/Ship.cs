// Stand-in for MgLoadCore (the hydrostatics and mesh library, not served by any registry): the ship of the calculation model.
using System;
using System.Collections.Generic;

namespace MgLoadCore.DataModels
{
    /// <summary>
    /// Length between perpendiculars (the aft perpendicular at X = 0), the hull envelope and the
    /// compartments.
    /// </summary>
    [Serializable]
    public class Ship
    {
        public double LBP { get; set; }
        public Compartment Envelop { get; set; }
        public List<Compartment> CompartmentList { get; set; } = new List<Compartment>();
    }
}
