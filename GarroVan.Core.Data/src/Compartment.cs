/*
 * Models a compartment bounded by up to six surfaces, held as Guids and resolved through an
 * IObjectRepo into Section, Longitudinal and Deck boundaries, which FindDependency searches by
 * Rhino id. Its mesh is stored as Positions and Indices lists that are serialized, while the
 * Geometry3D built from them is excluded from serialization and rebuilt under a lock on first
 * read. SetGeometry fills both forms at once.
 */
using GarroVan.Core.Data.Base;
using GarroVan.Core.Data.Surfaces;
using MgLoadCore.Geometry;
using MgLoadCore.MeshOp;
using MgLoadCore.ProjectModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Geometry3D = MgLoadCore.Geometry.Geometry3D;

namespace GarroVan.Core.Data
{
    [Serializable]
    public class Compartment : RhinoBoundedGeometry
    {
        public string CompartmentId { get; set; }

        public double Volume { get; set; }

        [NonSerialized]
        [JsonIgnore]
        Geometry3D geometry;

        /// <summary>
        /// Chains to the full constructor with an empty title, no Rhino ids and every bound unset.
        /// </summary>
        public Compartment() : this("", null, null, null, null, null, null, null) { }

        public List<SubCompartment> SubCompartments { get; set; } = new List<SubCompartment>();

        /// <summary>
        /// Custom solid objects do complement the provided surface data.
        /// </summary>
        public List<RhinoMappedObject> CustomSolidObject { get; set; } = new List<RhinoMappedObject>();

        /// <summary>
        /// Marked NonSerialized, so after binary deserialization it is null because field
        /// initializers do not run; GetLockObject recreates it.
        /// </summary>
        [NonSerialized] [JsonIgnore] private object GeometryLock = new object();


        public Compartment(string title, List<Guid> rhinoIds, Guid? AftBound, Guid? ForeBound, Guid? TopBound, Guid? BottomBound, Guid? PortBound, Guid? StarboardBound) : base(title, rhinoIds, AftBound, ForeBound, TopBound, BottomBound, PortBound, StarboardBound)
        {

        }

        public Guid CategoryId { get; set; }

        public bool IsSub { get; set; }

        public override IEnumerable<Guid> GetDependencyIds()
        {
            // Always returns six ids in the order Port, Starboard, Top, Bottom, Aft, Fore; an
            // unset bound contributes Guid.Empty.
            return new List<Guid>() { Port.GetValueOrDefault(), Starboard.GetValueOrDefault(), Top.GetValueOrDefault(), Bottom.GetValueOrDefault(), Aft.GetValueOrDefault(), Fore.GetValueOrDefault() };
        }


        public override RhinoMappedObject FindDependency(Guid rhinoId, IObjectRepo objectRepo)
        {
            // Only boundaries whose surface was resolved are searched; the first whose RhinoIds
            // contain the id wins, otherwise null is returned.
            var boundry = GetBoundries(objectRepo).Where(b => b.IsSet).FirstOrDefault(b => b.Surface.RhinoIds.Contains(rhinoId));
            return boundry?.Surface;

        }

        public override List<GeometryBoundry> GetBoundries(IObjectRepo objectRepo)
        {
            // Sides are added only when their Guid has a value, in the order Aft, Fore, Port,
            // Starboard, Bottom, Top; a bound the repo resolves to null is still added, with IsSet
            // false.
            var boundries = new List<GeometryBoundry>();


            if (Aft.HasValue)
                boundries.Add(new GeometryBoundry(GeometryBoundrySide.Aft, objectRepo.GetObject<Section>(Aft)));

            if (Fore.HasValue)
                boundries.Add(new GeometryBoundry(GeometryBoundrySide.Fore, objectRepo.GetObject<Section>(Fore)));

            if (Port.HasValue)
                boundries.Add(new GeometryBoundry(GeometryBoundrySide.Port, objectRepo.GetObject<Longitudinal>(Port)));

            if (Starboard.HasValue)
                boundries.Add(new GeometryBoundry(GeometryBoundrySide.Starboard, objectRepo.GetObject<Longitudinal>(Starboard)));

            if (Bottom.HasValue)
                boundries.Add(new GeometryBoundry(GeometryBoundrySide.Bottom, objectRepo.GetObject<Deck>(Bottom)));

            if (Top.HasValue)
                boundries.Add(new GeometryBoundry(GeometryBoundrySide.Top, objectRepo.GetObject<Deck>(Top)));

            return boundries;
        }

        public override void Scale(double scaleFactor)
        {
            // Volume scales with the cube of length, e.g. a factor of 10 turns 2 into 2000. The
            // mesh positions are in metres whatever the model unit, so they stay.
            Volume *= Math.Pow(scaleFactor, 3);
        }

        /// <summary>
        /// Copies the mesh lists off the geometry so they are serialized with the compartment and
        /// the Geometry getter can rebuild it later.
        /// </summary>
        public void SetGeometry(Geometry3D geometry)
        {
            this.Geometry = geometry;
            this.Positions = geometry.Positions;
            this.Indices = geometry.TriangleIndices;
        }

        object GetLockObject()
        {
            if (GeometryLock == null)
                GeometryLock = new object();
            return GeometryLock;
        }

        public List<MgLoadCore.Geometry.Point3D> Positions { get; set; }

        public List<int> Indices { get; set; }

        [JsonIgnore]
        public Geometry3D Geometry
        {
            get
            {
                // Double-checked so the mesh is built at most once even when several threads read
                // at the same time; without Indices the getter returns null.
                if (geometry == null && Indices != null)
                {
                    lock (GetLockObject())
                    {
                        if (geometry == null && Indices != null)
                        {
                            geometry = CreateGeometry(Positions, Indices);
                        }
                    }

                }
                return geometry;
            }
            set { geometry = value; }
        }

        public TankCalibration TankCalibration { get; set; }

        Geometry3D CreateGeometry(List<MgLoadCore.Geometry.Point3D> positions, List<int> indices)
        {
            var geo = new Geometry3D();
            geo.Positions = positions;
            geo.TriangleIndices = indices;

            // Each step of three indices makes one triangle; a trailing group shorter than three
            // is skipped, e.g. 7 indices give triangles at 0 and 3 and ignore index 6.
            for (int i = 0; i < indices.Count - 2; i += 3)
            {
                geo.Triangles.Add(new TriangleClass(positions[indices[i]], positions[indices[i + 1]], positions[indices[i + 2]]));
            }
            return geo;
        }




    }
}
