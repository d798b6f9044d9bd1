using GarroVan.Core.Data;
using LoadStation.Core.NetStandard.ProjectModels;
using MgLoadCore.DataModels;
using MgLoadCore.ProjectModels;
using Xunit;
using Compartment = MgLoadCore.DataModels.Compartment;
using MgPoint3D = MgLoadCore.Geometry.Point3D;

namespace GarroVan.Tests
{
    public class HydrostaticTableTests
    {
        [Fact]
        public void ABoxHullDisplacesLengthTimesBeamTimesDraughtTimesDensity()
        {
            // A 10 x 4 x 6 box, X 0..10, Y -2..2, Z 0..6, as the envelope's stored mesh.
            var envelope = new Envelope(Guid.NewGuid())
            {
                Positions = new List<MgPoint3D>
                {
                    new MgPoint3D(0, -2, 0), new MgPoint3D(10, -2, 0), new MgPoint3D(10, 2, 0), new MgPoint3D(0, 2, 0),
                    new MgPoint3D(0, -2, 6), new MgPoint3D(10, -2, 6), new MgPoint3D(10, 2, 6), new MgPoint3D(0, 2, 6)
                },
                Indices = new List<int> { 0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7, 0, 1, 5, 0, 5, 4, 3, 7, 6, 3, 6, 2, 0, 4, 7, 0, 7, 3, 1, 2, 6, 1, 6, 5 }
            };
            // Built as EnvelopeInfoViewViewModel.CalculateCalibration builds it.
            var project = new MgProject();
            project.SetShip(new Ship
            {
                LBP = envelope.Geometry.Bounds.SizeX,
                Envelop = new Compartment { ID = "tempComp", Indices = envelope.Indices, Positions = envelope.Positions, Perm = 100 }
            });
            var table = new HydrostaticTable { DraughtFrom = 1, DraughtTo = 3, DraughtStep = 1, WaterDensity = 1.025 };

            Assert.Empty(table.Validate());
            table.Calculate(project);

            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, table.Rows.Select(r => r.Draught));
            foreach (var row in table.Rows)
            {
                Assert.Equal(10 * 4 * row.Draught, row.Volume, 9);
                Assert.Equal(row.Volume * 1.025, row.Displacement, 9);
                Assert.Equal(row.Draught / 2, row.VCB, 9);
            }
        }

        [Fact]
        public void AZeroDraughtStepIsNamedByValidate()
        {
            var table = new HydrostaticTable { DraughtFrom = 0, DraughtTo = 5, DraughtStep = 0, WaterDensity = 1.025 };

            Assert.Equal(new[] { "Draught step must be greater than zero." }, table.Validate());
        }
    }
}
