/*
 * Base for mapped geometry that may be limited by up to six side surfaces, each held only as a
 * nullable id, plus an optional custom object id. Subclasses turn these ids into boundaries by
 * resolving them through an IObjectRepo. BoundedBy compares a surface's id against the six side
 * ids directly, without any lookup.
 */
using GarroVan.Core.Data.Surfaces;
using System;
using System.Collections.Generic;

namespace GarroVan.Core.Data.Base
{
    [System.Serializable]
    public abstract class RhinoBoundedGeometry : RhinoMappedObject
    {
        public abstract List<GeometryBoundry> GetBoundries(IObjectRepo objectRepo);

        public RhinoBoundedGeometry(string title, List<Guid> rhinoIds, Guid? aftBound, Guid? foreBound, Guid? topBound, Guid? bottomBound, Guid? portBound, Guid? starboardBound) : base(title, rhinoIds)
        {
            Aft = aftBound;
            Fore = foreBound;
            Top = topBound;
            Bottom = bottomBound;
            Port = portBound;
            Starboard = starboardBound;
        }

        public Guid? Aft { get; set; }
        public Guid? Fore { get; set; }
        public Guid? Top { get; set; }
        public Guid? Bottom { get; set; }
        public Guid? Port { get; set; }
        public Guid? Starboard { get; set; }

        /// <summary>
        /// True when none of the six side ids is set and no custom object id is set either.
        /// </summary>
        public bool IsHullBoundOnly => !CustomObjectId.HasValue &&
            !Aft.HasValue &&
            !Fore.HasValue &&
            !Port.HasValue &&
            !Starboard.HasValue &&
            !Top.HasValue &&
            !Bottom.HasValue;

        public bool BoundedBy(OpenSurface surface)
        {
            if (IsHullBoundOnly)
            {
                return false;
            }

            // Guid.Equals receives a boxed nullable, so an unset side boxes to null and never
            // matches. CustomObjectId takes no part in this test.
            return surface.Id.Equals(Aft)
                || surface.Id.Equals(Fore)
                || surface.Id.Equals(Port)
                || surface.Id.Equals(Starboard)
                || surface.Id.Equals(Top)
                || surface.Id.Equals(Bottom);
        }

        public Guid? CustomObjectId
        {
            get;
            set;
        }
    }
}
