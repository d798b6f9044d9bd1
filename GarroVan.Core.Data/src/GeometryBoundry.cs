/*
 * Pairs one side of a bounded region with the surface resolved for it; IsSet reports whether that
 * surface is non-null.
 */
using System;
using GarroVan.Core.Data.Surfaces;

namespace GarroVan.Core.Data
{
    [Serializable]
    public class GeometryBoundry
    {
        public OpenSurface Surface { get; set; }

        public GeometryBoundrySide Side { get; set; }

        public GeometryBoundry(GeometryBoundrySide side, OpenSurface surface)
        {
            Surface = surface;
            Side = side;
        }

        public bool IsSet
        {
            get
            {
                return Surface != null;
            }
        }
    }
}
