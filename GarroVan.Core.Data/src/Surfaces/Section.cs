/*
 * Describes a surface bounded at port and starboard by longitudinals and at top and bottom by
 * decks, with bound ids resolved through an object repository.
 */
using GarroVan.Core.Data.Base;
using GarroVan.Core.Data.Surfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarroVan.Core.Data.Surfaces
{
    [Serializable()]
    public class Section : OpenSurface
    {
        /// <summary>
        /// Position starts at 0 rather than null.
        /// </summary>
        public Section() : this("", 0, null) { }

        public Section(string title, double? position, List<Guid> rhinoIds) : base(title, position, rhinoIds)
        {
        }

        public override List<GeometryBoundry> GetBoundries(IObjectRepo objectRepo)
        {
            return new List<GeometryBoundry>
            {
                new GeometryBoundry(GeometryBoundrySide.Port, objectRepo.GetObject<Longitudinal>(Port)),
                new GeometryBoundry(GeometryBoundrySide.Starboard,objectRepo.GetObject<Longitudinal>(Starboard)),
                new GeometryBoundry(GeometryBoundrySide.Top, objectRepo.GetObject<Deck>(Top)),
                new GeometryBoundry(GeometryBoundrySide.Bottom, objectRepo.GetObject<Deck>(Bottom)),
            };
        }

        /// <summary>
        /// Four entries in Port, Starboard, Top, Bottom order, an unset bound given as
        /// default(Guid); Aft and Fore are ignored.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<Guid> GetDependencyIds()
        {
            return new List<Guid>()
            {
                Port.GetValueOrDefault(), Starboard.GetValueOrDefault(), Top.GetValueOrDefault(), Bottom.GetValueOrDefault()
            };
        }

        /// <summary>
        /// Despite its name, id is compared with each set boundary's RhinoIds, so it is a Rhino id;
        /// returns the first match in Port, Starboard, Top, Bottom order, or null.
        /// </summary>
        public override RhinoMappedObject FindDependency(Guid id, IObjectRepo objectRepo) => GetBoundries(objectRepo).Where(b => b.IsSet).FirstOrDefault(b => b.Surface.RhinoIds.Contains(id))?.Surface;
    }
}
