/*
 * Groups the main length, breadth, depth, overhang, vertical-limit and thickness measurements as
 * doubles so they can be rescaled together through IScalable.
 */
using GarroVan.Core.Data.Base;
using System;

namespace GarroVan.Core.Data
{
    [Serializable]
    public class Dimensions : IScalable
    {
        #region Public Properties

        public double LengthOverAll { get; set; }
        public double LengthBetweenPerpendiculars { get; set; }
        public double Beam { get; set; }
        public double Draught { get; set; }
        public double Depth { get; set; }
        public double SternOverhang { get; set; }
        public double StemOverhang { get; set; }
        public double MaximumZ { get; set; }

        public double MinimumZ { get; set; }
        public double ShellThickness { get; set; }

        public double KeelThickness { get; set; }

        #endregion Public Properties

        /// <summary>
        /// Multiplies all eleven measurements in place, e.g. factor 1000 turns a beam of 32.2 into
        /// 32200; applying it twice scales twice, and factor 0 zeroes every value.
        /// </summary>
        public void Scale(double scaleFactor)
        {
            LengthOverAll *= scaleFactor;
            LengthBetweenPerpendiculars *= scaleFactor;
            Beam *= scaleFactor;
            Draught *= scaleFactor;
            Depth *= scaleFactor;
            SternOverhang *= scaleFactor;
            StemOverhang *= scaleFactor;
            MaximumZ *= scaleFactor;
            MinimumZ *= scaleFactor;
            ShellThickness *= scaleFactor;
            KeelThickness *= scaleFactor;
        }
    }
}
