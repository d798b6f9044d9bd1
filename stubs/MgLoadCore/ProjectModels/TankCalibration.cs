// Stand-in for MgLoadCore (the hydrostatics and mesh library, not served by any registry): a tank calibration table.
using System;
using System.Collections.Generic;
using System.Linq;
using MgLoadCore.Geometry;
using MgLoadCore.MeshOp;

namespace MgLoadCore.ProjectModels
{
    /// <summary>
    /// Sounding table of one compartment of the project: the volume below each liquid level from
    /// SoundingStart to SoundingEnd by SoundingStep. Soundings are heights above the bottom of the
    /// compartment, taken at the middle of its extents; Trim is the aft draught less the fore
    /// draught over the ship's LBP, Heel is in degrees with the starboard side (smaller Y) down.
    /// </summary>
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

        /// <summary>
        /// Fills Rows for the compartment whose ID is CompartmentId. A step that is not positive
        /// cannot advance and throws.
        /// </summary>
        public void Calculate(MgProject project)
        {
            if (SoundingStep <= 0)
                throw new InvalidOperationException("Sounding step must be greater than zero.");

            var compartment = project.Ship.CompartmentList.First(c => c.ID == CompartmentId);
            var geometry = new Geometry3D { Positions = compartment.Positions, TriangleIndices = compartment.Indices };
            var bounds = geometry.Bounds;
            var x = (bounds.MinX + bounds.MaxX) / 2;
            var y = (bounds.MinY + bounds.MaxY) / 2;
            var slope = project.Ship.LBP > 0 ? Trim / project.Ship.LBP : 0;
            // Points below the level lie on the side this normal points to.
            var normal = new Vector3D(-slope, -Math.Tan(Heel * Math.PI / 180), -1);

            Rows = new List<TankCalibrationRow>();
            int count = (int)Math.Floor((SoundingEnd - SoundingStart) / SoundingStep + 1e-9) + 1;
            for (int i = 0; i < count; i++)
            {
                var sounding = SoundingStart + i * SoundingStep;
                var level = new Point3D(x, y, bounds.Location.Z + sounding);
                var below = MeshHelper.GetSubMeshNoAABBTetrahedron(geometry, level, normal, false, false);
                var properties = new BaseCalcOp.HydrostaticPropertiesTetrahedron(compartment, below, level, normal, default(Point3D), Heel, Trim, 1, compartment.Perm);
                Rows.Add(new TankCalibrationRow { Sounding = sounding, Volume = properties.Volume ?? 0 });
            }
        }
    }
}
