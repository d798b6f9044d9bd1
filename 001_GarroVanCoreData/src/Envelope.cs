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

        public HydrostaticTable HydrostaticTable { get; set; }

        public override void Scale(double scaleFactor)
        {
            // The base scales volume and mesh positions; the draught range and trim are lengths
            // and scale linearly.
            base.Scale(scaleFactor);

            if (HydrostaticTable != null)
            {
                HydrostaticTable.DraughtFrom *= scaleFactor;
                HydrostaticTable.DraughtTo *= scaleFactor;
                HydrostaticTable.DraughtStep *= scaleFactor;
                HydrostaticTable.Trim *= scaleFactor;
            }


        }
    }
}
