/*
 * Base for bounded surfaces that adds an optional position, contour list, corrugation data and
 * margin width to the bounds kept by RhinoBoundedGeometry, derives IsPlanar from them and scales
 * the lengths among them.
 */
using GarroVan.Core.Data.Base;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarroVan.Core.Data.Surfaces
{
    [Serializable()]
    public abstract class OpenSurface : RhinoBoundedGeometry
    {
        #region Constructors

        /// <summary>
        /// Leaves Position null, unlike the Deck, Longitudinal and Section parameterless
        /// constructors, which pass 0.
        /// </summary>
        public OpenSurface() : this("", null, null)
        {
        }

        public OpenSurface(string title, double? position, List<Guid> rhinoIds) : this(title, position, rhinoIds, null, null, null, null, null, null)
        {
        }

        public OpenSurface(string title, double? position, List<Guid> rhinoIds, Guid? AftBound, Guid? ForeBound, Guid? TopBound, Guid? BottomBound, Guid? PortBound, Guid? StarboardBound) : base(title, rhinoIds, AftBound, ForeBound, TopBound, BottomBound, PortBound, StarboardBound)
        {
            Position = position;
            // Contours starts as an empty list, so a new surface counts as planar unless
            // corrugated or given a margin width.
            Contours = new List<Contour>();
        }

        #endregion Constructors

        #region Public Properties

        public double? Position { get; set; }

        public List<Contour> Contours { get; set; }

        public CorrugationDefinition CorrugationDefinition { get; set; }

        public bool IsCorrugated { get; set; }
        public string PositionType { get; set; }
        public int? Frame { get; set; }
        public double? MarginPlateWidth { get; set; }
        /// <summary>
        /// True only when not corrugated, with no contours and a null or zero margin width; e.g. a
        /// margin of 0.5 makes it false.
        /// </summary>
        public bool IsPlanar => !IsCorrugated && ((Contours == null || !Contours.Any()) && (MarginPlateWidth ?? 0) == 0);

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// A null Position or MarginPlateWidth stays null under lifted multiplication, and null
        /// Contours or CorrugationDefinition are skipped; Frame and the flags are left as they are.
        /// </summary>
        public override void Scale(double scaleFactor)
        {
            Position *= scaleFactor;
            MarginPlateWidth *= scaleFactor;
            Contours?.ForEach(c => c.Scale(scaleFactor));
            CorrugationDefinition?.Scale(scaleFactor);
        }

        #endregion Public Methods
    }
}
