/*
 * Holds a position and offset pair that can be copied with a shifted or replaced position and
 * scaled in place.
 */
using GarroVan.Core.Data.Base;
using System;

namespace GarroVan.Core.Data
{
    [Serializable]
    public class OffsetPoint : IScalable
    {
        public double Position { get; set; }
        public double Offset { get; set; }

        public OffsetPoint()
        {
        }

        /// <summary>
        /// Adds v to the position and keeps the offset, e.g. position 4 with v 1.5 gives 5.5.
        /// </summary>
        public OffsetPoint GetCopy(double v)
        {
            return new OffsetPoint()
            {
                Position = this.Position + v,
                Offset = this.Offset
            };
        }

        /// <summary>
        /// Sets the position to v outright instead of adding it.
        /// </summary>
        public OffsetPoint GetCopyWithPosition(double v)
        {
            return new OffsetPoint()
            {
                Position = v,
                Offset = this.Offset
            };
        }

        public void Scale(double scaleFactor)
        {
            this.Position *= scaleFactor;
            this.Offset *= scaleFactor;
        }
    }
}
