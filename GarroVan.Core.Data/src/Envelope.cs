using System;
using System.Collections.Generic;
using LoadStation.Core.NetStandard.ProjectModels;
using MgLoadCore.Geometry;
using Newtonsoft.Json;
using Rhino.Geometry;

namespace GarroVan.Core.Data
{
    [Serializable]
    public class Envelope : Compartment
    {
        /// <summary>
        /// An envelope is a compartment with a single Rhino id and no bounding surfaces.
        /// </summary>
        public Envelope(Guid rhinoId) : base("Envelope", new List<Guid>() { rhinoId }, null, null, null, null, null, null)
        {
        }

        /// <summary>
        /// Kept in metres, so a unit change leaves it as it is.
        /// </summary>
        public HydrostaticTable HydrostaticTable { get; set; }
    }
}
