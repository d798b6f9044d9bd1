/*
 * Describes a surface bounded at aft and fore by sections and at top and bottom by decks, with
 * bound ids resolved through an object repository.
 */
using GarroVan.Core.Data.Base;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarroVan.Core.Data.Surfaces
{
    [Serializable()]
    public class Longitudinal : OpenSurface
    {
        public Longitudinal() : this("", 0, null) { }

        /// <summary>
        /// Uses the three-argument base constructor, so all bounds start unset.
        /// </summary>
        public Longitudinal(string title, double? position, List<Guid> rhinoIds) : base(title, position, rhinoIds)
        {
        }

        public override List<GeometryBoundry> GetBoundries(IObjectRepo objectRepo)
        {
            return new List<GeometryBoundry>
            {
                new GeometryBoundry(GeometryBoundrySide.Aft, objectRepo.GetObject<Section>(Aft)),
                new GeometryBoundry(GeometryBoundrySide.Fore, objectRepo.GetObject<Section>(Fore)),
                new GeometryBoundry(GeometryBoundrySide.Top, objectRepo.GetObject<Deck>(Top)),
                new GeometryBoundry(GeometryBoundrySide.Bottom, objectRepo.GetObject<Deck>(Bottom)),
            };
        }

        /// <summary>
        /// Lists Top, Bottom, Aft, Fore, an order unlike GetBoundries; an unset bound is given as
        /// default(Guid), and Port and Starboard are ignored.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<Guid> GetDependencyIds()
        {
            return new List<Guid>()
            {
                Top.GetValueOrDefault(), Bottom.GetValueOrDefault(), Aft.GetValueOrDefault(), Fore.GetValueOrDefault()
            };
        }

        /// <summary>
        /// Returns the first set boundary, in Aft, Fore, Top, Bottom order, whose surface lists the
        /// Rhino id, or null.
        /// </summary>
        public override RhinoMappedObject FindDependency(Guid rhinoId, IObjectRepo objectRepo) => GetBoundries(objectRepo).Where(b => b.IsSet).FirstOrDefault(b => b.Surface.RhinoIds.Contains(rhinoId))?.Surface;
    }
}
