using GarroVan.Core.Data.Base;
using System;

namespace GarroVan.Core.Data
{
    [Serializable]
    public class CorrugationDefinition : IScalable
    {
        /// <summary>
        /// The width of each corrugation unit.
        /// </summary>
        public double CrossAxisDimension { get; set; }

        /// <summary>
        /// The length of each corrugation unit.
        /// </summary>
        public double MainAxisDimension { get; set; }

        /// <summary>
        /// Side angle of the corrugation units.
        /// </summary>
        public double Angle { get; set; }

        /// <summary>
        /// Corner radius of the corrugation units.
        /// </summary>
        public double CornerRadius { get; set; }

        /// <summary>
        /// Lonndtudinal offset a
        /// </summary>
        public double MainAxisOffset { get; set; }

        public double CrossAxisOffset { get; set; }

        /// <summary>
        /// Direction of the corrugation.
        /// </summary>
        public CorrugateDirection CorrugateDirection { get; set; }

        public CorrugationDefinition(double unitLength)
        {
            CrossAxisDimension = 0.5 * unitLength;
            MainAxisDimension = 0.5 * unitLength;
            // Angle is not a length, so Scale leaves it untouched.
            Angle = 60;
            // Always zero, for any unit length.
            CornerRadius = 0 * unitLength;
            CorrugateDirection = CorrugateDirection.Normal;
        }

        public void Scale(double scaleFactor)
        {
            CrossAxisDimension *= scaleFactor;
            MainAxisDimension *= scaleFactor;
            MainAxisOffset *= scaleFactor;
            // The offsets start at zero and only change through their setters or Scale.
            CrossAxisOffset *= scaleFactor;
            CornerRadius *= scaleFactor;
        }
    }
}
