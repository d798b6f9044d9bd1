/*
 * Unit tests for the load-station project model. They cover unit conversion of a project and its
 * ship data, frame positions built from a frame table, a JSON round trip of a saved project, and
 * mapping drawing ids back to model objects. Each test builds its own objects, so the tests share
 * no state.
 */
using GarroVan.Core.Data;
using GarroVan.Core.Data.Spec;
using GarroVan.Core.Data.Surfaces;
using Newtonsoft.Json;
using Rhino;
using Xunit;
using MgPoint3D = MgLoadCore.Geometry.Point3D;

namespace GarroVan.Tests
{
    public class ProjectTests
    {
        /// <summary>
        /// Three fixed points whose third has X = 4, so a test can tell whether a unit change
        /// scaled a mesh.
        /// </summary>
        static List<MgPoint3D> Positions() => new List<MgPoint3D> { new MgPoint3D(0, 0, 0), new MgPoint3D(1, 2, 3), new MgPoint3D(4, 5, 6) };

        [Fact]
        public void ChangingUnitsScalesLengthsVolumesAndFrameSpacings()
        {
            var project = new LoadStationProject(UnitSystem.Meters);
            project.Envelope = new Envelope(Guid.NewGuid()) { Positions = Positions() };
            var section = new Section("FR10", 5, new List<Guid> { Guid.NewGuid() });
            var compartment = new Compartment("Tank 1", new List<Guid> { Guid.NewGuid() }, null, null, null, null, null, null) { Volume = 2, Positions = Positions() };
            project.Add(section);
            project.Add(compartment);
            project.Ship.Dimensions.Beam = 10;
            project.Ship.FrameTableDefinition.FrameSpacing.Add(new FrameSpacing { FrameNo = 0, Spacing = 0.7 });

            // The first call reports a change. The second asks for the unit already set and
            // returns false.
            Assert.True(project.ChangeUnitSystem(UnitSystem.Millimeters));
            Assert.False(project.ChangeUnitSystem(UnitSystem.Millimeters));

            Assert.Equal(UnitSystem.Millimeters, project.Unit);
            // Lengths scale by 1000, so the section at 5 m ends up at 5000 mm.
            Assert.Equal(5000, section.Position.Value, 6);
            // Volumes scale by the cube, 1000³ = 1e9, so 2 becomes 2e9.
            Assert.Equal(2e9, compartment.Volume, 0);
            // Meshes are kept in metres.
            Assert.Equal(4, compartment.Positions[2].X, 6);
            Assert.Equal(4, project.Envelope.Positions[2].X, 6);
            // Ship dimensions and frame spacings count as lengths too: beam 10 becomes 10000,
            // spacing 0.7 becomes 700.
            Assert.Equal(10000, project.Ship.Dimensions.Beam, 6);
            Assert.Equal(700, project.Ship.FrameTableDefinition.FrameSpacing[0].Spacing, 6);

            // A project without an envelope (after Delete project) follows the document too.
            var withoutEnvelope = new LoadStationProject(UnitSystem.Meters);
            Assert.True(withoutEnvelope.ChangeUnitSystem(UnitSystem.Millimeters));
            Assert.Equal(UnitSystem.Millimeters, withoutEnvelope.Unit);
        }

        [Fact]
        public void FramePositionsFollowTheSpacingThatChangesAtAFrameNumber()
        {
            // OriginToZero puts frame 0 at X = 2. The rows give spacings both forward from frame 0
            // and aft of it.
            var table = new FrameTableDefinition { OriginToZero = 2 };
            table.FrameSpacing.Add(new FrameSpacing { FrameNo = 0, Spacing = 0.7 });
            table.FrameSpacing.Add(new FrameSpacing { FrameNo = 10, Spacing = 0.8 });
            table.FrameSpacing.Add(new FrameSpacing { FrameNo = -2, Spacing = 0.5 });
            table.FrameSpacing.Add(new FrameSpacing { FrameNo = -4, Spacing = 0.6 });

            // The hull's Max.X and Min.X, as ProjectManager passes them: X 0..10, then X -7..0.
            var aftToFore = table.GenerateFramePositions(10, 0);
            table.Direction = FrameTableDirection.ForeToAft;
            var foreToAft = table.GenerateFramePositions(0, -7);

            // Frames 0 to 10 use the 0.7 row, so frame 10 is at 2 + 10 × 0.7 = 9.0. Frame 11 takes
            // the 0.8 row and lands at 9.8.
            Assert.Equal(9.0, aftToFore[10], 6);
            Assert.Equal(9.8, aftToFore[11], 6);
            // Frame 12 lands at 10.6, the first frame beyond Max.X 10, and it is the last one
            // generated.
            Assert.Equal(12, aftToFore.Keys.Max());
            // Going aft, frame -2 is at 2 − 2 × 0.5 = 1.0 and frame -4 is at 1.0 − 2 × 0.6 = -0.2.
            Assert.Equal(1.0, aftToFore[-2], 6);
            Assert.Equal(-0.2, aftToFore[-4], 6);
            // ForeToAft flips the sign of the spacing but keeps frame 0 at 2. Frame 10 is at 2 − 7
            // = -5.0, and frame 13 at -7.4 is the first frame past Min.X -7.
            Assert.Equal(-5.0, foreToAft[10], 6);
            Assert.Equal(-5.8, foreToAft[11], 6);
            Assert.Equal(13, foreToAft.Keys.Max());
            // Negative frames now run forward: 2 + 2 × 0.5 = 3.0.
            Assert.Equal(3.0, foreToAft[-2], 6);

            // A row just added in the frame table (frame 0, spacing 0) gives frame 0 alone, both ways.
            var unset = new FrameTableDefinition();
            unset.FrameSpacing.Add(new FrameSpacing());
            // With zero spacing no frame moves past the hull bounds, yet generation still yields
            // just one entry.
            Assert.Equal(0, Assert.Single(unset.GenerateFramePositions(10, 0)).Key);
            unset.Direction = FrameTableDirection.ForeToAft;
            Assert.Equal(0, Assert.Single(unset.GenerateFramePositions(0, -7)).Key);
        }

        [Fact]
        public void SavedProjectReadsBackEachObjectOnce()
        {
            var project = new LoadStationProject(UnitSystem.Meters);
            project.Envelope = new Envelope(Guid.NewGuid());
            var section = new Section("FR10", 5, new List<Guid> { Guid.NewGuid() });
            section.Contours.Add(new Contour { Position = 1, Details = new List<OffsetPoint> { new OffsetPoint { Position = 2, Offset = 0.5 } } });
            project.Add(section);
            project.Add(new Deck("Tank top", 1.5, new List<Guid> { Guid.NewGuid() }));
            project.Add(new Longitudinal("CL", 0, new List<Guid> { Guid.NewGuid() }));
            project.Add(new Compartment("Tank 1", new List<Guid> { Guid.NewGuid() }, section.Id, null, null, null, null, null));

            // As LoadStationRhinoPlugIn.WriteDocument and ReadDocument do.
            var json = JsonConvert.SerializeObject(project);
            // ObjectCreationHandling.Replace makes the deserializer replace any list an object
            // already holds instead of appending to it. The Single checks below depend on that.
            var read = JsonConvert.DeserializeObject<LoadStationProject>(json, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });

            Assert.Equal(project.Envelope.RhinoIds, read.Envelope.RhinoIds);
            var readSection = Assert.Single(read.Sections);
            var contour = Assert.Single(readSection.Contours);
            var point = Assert.Single(contour.Details);
            Assert.Equal(0.5, point.Offset);
            Assert.Single(read.Decks);
            Assert.Single(read.Longitudinals);
            // The compartment's third constructor argument is read back as Aft and carries the
            // section id.
            Assert.Equal(section.Id, Assert.Single(read.Compartments).Aft);
            // GetObject must return the deserialized section instance itself.
            Assert.Same(readSection, read.GetObject(section.Id));
        }

        [Fact]
        public void ConvertToIdMapsADrawingBackToItsObject()
        {
            var project = new LoadStationProject(UnitSystem.Meters);
            var drawing = Guid.NewGuid();
            var deck = new Deck("Tank top", 1.5, new List<Guid> { Guid.NewGuid(), drawing });
            project.Add(deck);

            // Any of an object's Rhino ids maps to that object's Id, not only its first id. An id
            // no object holds gives null.
            Assert.Equal(deck.Id, project.ConvertToId(drawing));
            Assert.Null(project.ConvertToId(Guid.NewGuid()));
        }
    }
}
