/*
 * Describes a surface bounded at port and starboard by longitudinals and at aft and fore by
 * sections, with bound ids resolved through an object repository. GetBoundries turns those ids
 * into boundary entries, GetDependencyIds lists them for the project's dependency scan, and
 * FindDependency searches the resolved boundaries for a Rhino id.
 */
using GarroVan.Core.Data.Base;
using GarroVan.Core.Data.Surfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarroVan.Core.Data.Surfaces
{
    [Serializable()]
    public class Deck : OpenSurface
    {
        /// <summary>
        /// Position starts at 0 here, whereas the OpenSurface parameterless constructor leaves it
        /// null.
        /// </summary>
        public Deck() : this("", 0, null) { }

        public Deck(string title, double? position, List<Guid> rhinoIds) :
            this(title, position, rhinoIds, null, null, null, null, null, null) { }

        public Deck(string title, double? position, List<Guid> rhinoIds, Guid? AftBound, Guid? ForeBound, Guid? TopBound, Guid? BottomBound, Guid? PortBound, Guid? StarboardBound) : base(title, position, rhinoIds, AftBound, ForeBound, TopBound, BottomBound, PortBound, StarboardBound)
        {
        }

        public override List<GeometryBoundry> GetBoundries(IObjectRepo objectRepo)
        {
            return new List<GeometryBoundry>
            {
                new GeometryBoundry(GeometryBoundrySide.Port, objectRepo.GetObject<Longitudinal>(Port)),
                new GeometryBoundry(GeometryBoundrySide.Starboard, objectRepo.GetObject<Longitudinal>(Starboard)),
                new GeometryBoundry(GeometryBoundrySide.Aft, objectRepo.GetObject<Section>(Aft)),
                new GeometryBoundry(GeometryBoundrySide.Fore, objectRepo.GetObject<Section>(Fore)),
            };
        }

        /// <summary>
        /// Always four entries in Port, Starboard, Aft, Fore order, an unset bound given as
        /// default(Guid); Top and Bottom, though the full constructor accepts them, appear neither
        /// here nor in GetBoundries.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<Guid> GetDependencyIds()
        {
            return new List<Guid>
            {
                Port.GetValueOrDefault(),
                Starboard.GetValueOrDefault(),
                Aft.GetValueOrDefault(),
                Fore.GetValueOrDefault()
            };
        }

        /// <summary>
        /// Skips unset boundaries and returns the first surface, in Port, Starboard, Aft, Fore
        /// order, that lists the Rhino id, or null when none does.
        /// </summary>
        public override RhinoMappedObject FindDependency(Guid rhinoId, IObjectRepo objectRepo) => GetBoundries(objectRepo).Where(b => b.IsSet).FirstOrDefault(b => b.Surface.RhinoIds.Contains(rhinoId))?.Surface;
    }
}
