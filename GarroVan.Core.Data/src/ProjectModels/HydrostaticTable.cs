using System;
using System.Collections.Generic;
using System.Linq;
using MgLoadCore;
using MgLoadCore.Geometry;
using MgLoadCore.MeshOp;
using MgLoadCore.ProjectModels;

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

        /// <summary>
        /// What is wrong with the inputs, one message each; empty when the table can be calculated.
        /// </summary>
        public IEnumerable<string> Validate()
        {
            var errors = new List<string>();
            if (DraughtStep <= 0)
                errors.Add("Draught step must be greater than zero.");
            if (DraughtTo < DraughtFrom)
                errors.Add("Draught to must not be less than draught from.");
            if (WaterDensity <= 0)
                errors.Add("Water density must be greater than zero.");
            if (Math.Abs(Heel) >= 90)
                errors.Add("Heel must be between -90 and 90 degrees.");
            return errors;
        }

        /// <summary>
        /// Fills Rows from the project's ship envelope. Each draught is measured at midship
        /// (half the LBP from X = 0) on the centre line, from Z = 0, or from the lowest point of
        /// the hull when DraughtsAreExtreme. Trim is the aft draught less the fore draught over
        /// the LBP; Heel is in degrees with the starboard side (smaller Y) down. Inputs that
        /// Validate rejects throw.
        /// </summary>
        public void Calculate(MgProject project)
        {
            var errors = Validate().ToList();
            if (errors.Any())
                throw new InvalidOperationException(string.Join(Environment.NewLine, errors));

            var ship = project.Ship;
            var envelope = ship.Envelop;
            var geometry = new Geometry3D { Positions = envelope.Positions, TriangleIndices = envelope.Indices };
            var baseZ = DraughtsAreExtreme ? geometry.Bounds.Location.Z : 0;
            var slope = ship.LBP > 0 ? Trim / ship.LBP : 0;
            // Points below the waterline lie on the side this normal points to.
            var normal = new Vector3D(-slope, -Math.Tan(Heel * Math.PI / 180), -1);

            Rows = new List<Hydrostatic>();
            int count = (int)Math.Floor((DraughtTo - DraughtFrom) / DraughtStep + 1e-9) + 1;
            for (int i = 0; i < count; i++)
            {
                var draught = DraughtFrom + i * DraughtStep;
                var waterline = new Point3D(ship.LBP / 2, 0, baseZ + draught);
                var submerged = MeshHelper.GetSubMeshNoAABBTetrahedron(geometry, waterline, normal, false, false);
                var properties = new BaseCalcOp.HydrostaticPropertiesTetrahedron(envelope, submerged, waterline, normal, default(Point3D), Heel, Trim, WaterDensity, envelope.Perm);
                var buoyancy = properties.CenterOfBuoyancy.GetValueOrDefault();
                Rows.Add(new Hydrostatic
                {
                    Draught = draught,
                    Volume = properties.Volume ?? 0,
                    Displacement = properties.Displacement ?? 0,
                    LCB = buoyancy.X,
                    TCB = buoyancy.Y,
                    VCB = buoyancy.Z
                });
            }
        }
    }
}
