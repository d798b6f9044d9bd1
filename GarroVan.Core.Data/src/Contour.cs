using GarroVan.Core.Data.Base;
using GarroVan.Core.Data.Surfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarroVan.Core.Data
{
    /// <summary>
    /// Model for describung a parameterised cuve on a shell. Using additional points and point settings to get a spline-curve eventually.
    /// </summary>
    [Serializable]
    public class Contour : IScalable
    {
        /// <summary>
        /// Represents the position of the contour on the section (dependening on the section number).
        /// </summary>
        public double Position { get; set; }

        /// <summary>
        /// Represents the vertical offset between points of a defined section and the curve points calculated.
        /// </summary>
        public double Offset { get; set; }

        /// <summary>
        /// List of details being the main properties defining the curve on the section.
        /// </summary>
        public List<OffsetPoint> Details { get; set; } = new List<OffsetPoint>();

        /// <summary>
        /// Simple constructor.
        /// </summary>
        public Contour()
        {
            // A new contour always starts with one default point; object initializers that replace
            // Details drop it.
            Details.Add(new OffsetPoint());
        }

        /// <summary>
        /// Creates a copy the the contour at a new position.
        /// </summary>
        /// <param name="offsetPosition">Position where contour should be injected</param>
        /// <returns></returns>
        public Contour GetCopy(double offsetPosition)
        {
            return new Contour()
            {
                Position = this.Position + offsetPosition,
                Offset = Offset,
                Details = Details.Select(d => d.GetCopy(0)).ToList()
            };
        }

        /// <summary>
        /// Creates a copy of the contour with a given position.
        /// </summary>
        /// <param name="position">Position for copied object</param>
        /// <returns></returns>
        public Contour GetCopyWithPosition(double position)
        {
            return new Contour()
            {
                Position = position,
                Offset = Offset,
                Details = Details.Select(d => d.GetCopy(0)).ToList()
            };
        }

        /// <summary>
        /// Generates a list of absolute 3D position given a definition og all points.
        /// </summary>
        /// <param name="surface"> The surface the curve should be applied upon.</param>
        /// <returns></returns>
        public IEnumerable<Point3D> GetPoint3dList(OpenSurface surface)
        {
            return Details.Select(d => GetPoint3d(surface, d));
        }

        /// <exception cref="Exception"></exception>
        public Point3D GetPoint3d(OpenSurface surface, OffsetPoint p)
        {
            if (surface is Section)
                return new Point3D(surface.Position.GetValueOrDefault() + this.Offset + p.Offset, this.Position, p.Position);

            if (surface is Longitudinal)
                return new Point3D(this.Position, surface.Position.GetValueOrDefault() + this.Offset + p.Offset, p.Position);

            if (surface is Deck)
                return new Point3D(this.Position, p.Position, surface.Position.GetValueOrDefault() + this.Offset + p.Offset);

            // Any OpenSurface other than Section, Longitudinal or Deck throws here.
            throw new Exception("Wrong type of surface");
        }

        public void Scale(double scaleFactor)
        {
            Position *= scaleFactor;
            Offset *= scaleFactor;
            Details?.ForEach(d => d.Scale(scaleFactor));
        }


    }
}
