/*
 * Turns a list of per-frame spacing entries into a table of frame numbers and positions, with
 * frame 0 placed at OriginToZero. GenerateFramePositions walks outward from zero one frame at a
 * time and asks GetStep for the spacing in force at each frame. Positive frames run up to the
 * given extent; negative frames run down to the lowest listed frame number. Whichever getter runs
 * first caches the table in FramePositions, and it is reused until ClearFramePositions or Scale
 * discards it, so later calls with other extents get the cached table.
 */
using System.Collections.Generic;
using System.Linq;

namespace GarroVan.Core.Data.Spec
{
    using System;

    [Serializable]
    public class FrameTableDefinition
    {
        /// <summary>
        /// With no spacing entries, GenerateFramePositions returns an empty table and the min and
        /// max frame getters return null.
        /// </summary>
        public FrameTableDefinition()
        {
            OriginToZero = 0;
            Direction = FrameTableDirection.AftToFore;
            FrameSpacing = new List<FrameSpacing>();
        }

        public FrameTableDirection Direction { get; set; }

        public List<FrameSpacing> FrameSpacing { get; set; }

        /// <summary>
        /// Position of frame 0, the starting point for both walks.
        /// </summary>
        public double OriginToZero;

        public Dictionary<int, double> GenerateFramePositions(double foreExtend, double aftExtend)
        {
            if (!FrameSpacing.Any())
            {
                return new Dictionary<int, double>();
            }

            var framepositions = new Dictionary<int, double>();
            // Positive frames run from OriginToZero until the position passes foreExtend; the last
            // frame added is the first one beyond it, or the last before a spacing of zero that no
            // later entry changes.
            if (Direction == FrameTableDirection.AftToFore)
            {
                var position = OriginToZero;
                var extend = foreExtend;
                // Negative frames are produced only when some entry has a negative number, and the
                // walk stops exactly at that lowest number.
                var minFrame = FrameSpacing.Min(x => x.FrameNo);

                // Example: OriginToZero 0, one entry at frame 0 with spacing 0.6 and foreExtend
                // 2.0 give frames 0 to 4 at 0, 0.6, 1.2, 1.8 and 2.4.
                var frameNo = 1;
                var step = 0.0;
                framepositions.Add(0, position);
                while (position <= extend)
                {
                    step = GetStep(frameNo);
                    // A spacing of zero or less in force beyond the last entry never advances the position.
                    if (step <= 0 && !FrameSpacing.Any(x => x.FrameNo >= frameNo))
                        break;
                    position += step;
                    framepositions.Add(frameNo, position);

                    frameNo++;
                }

                frameNo = -1;
                position = OriginToZero;
                while (frameNo >= minFrame)
                {
                    step = GetStep(frameNo);
                    position -= step;
                    framepositions.Add(frameNo, position);

                    frameNo--;
                }
            }
            else
            {
                var position = OriginToZero;
                // In ForeToAft the positions decrease as frame numbers rise, and the loop runs
                // until they pass aftExtend.
                var extend = aftExtend;
                var minFrame = FrameSpacing.Min(x => x.FrameNo);

                var frameNo = 1;
                var step = 0.0;
                framepositions.Add(0, position);
                while (position >= extend)
                {
                    step = GetStep(frameNo);
                    if (step <= 0 && !FrameSpacing.Any(x => x.FrameNo >= frameNo))
                        break;
                    position -= step;
                    framepositions.Add(frameNo, position);

                    frameNo++;
                }

                frameNo = -1;
                position = OriginToZero;
                while (frameNo >= minFrame)
                {
                    step = GetStep(frameNo);
                    position += step;
                    framepositions.Add(frameNo, position);

                    frameNo--;
                }
            }

            // Entries are put in ascending frame order while the returned dictionary is built.
            return framepositions.OrderBy(f => f.Key).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        private double GetStep(int frameNo)
        {
            if (frameNo > 0)
            {
                // A positive frame takes the spacing of the highest entry below it. With entries 0
                // and 10, frames 1 to 10 use entry 0 and frame 11 uses entry 10. If no entry lies
                // below the frame, Max throws, so an entry at frame 0 or below is required.
                var lowerAvailableFrameNo = FrameSpacing.Where(x => x.FrameNo < frameNo).Max(x => x.FrameNo);

                return FrameSpacing.FirstOrDefault(x => x.FrameNo.Equals(lowerAvailableFrameNo)).Spacing;
            }
            else
            {
                // Negative frames use the nearest negative entry at or beyond them, so a frame of
                // -3 with entries -2, -5 and -10 takes the spacing of -5.
                var lowerAvailableFrameNo = -FrameSpacing.Where(x => x.FrameNo < 0 && Math.Abs(x.FrameNo) >= Math.Abs(frameNo)).Min(x => Math.Abs(x.FrameNo));
                return FrameSpacing.FirstOrDefault(x => x.FrameNo.Equals(lowerAvailableFrameNo)).Spacing;
            }
        }

        private Dictionary<int, double> FramePositions { get; set; }

        /// <summary>
        /// maxX is passed as foreExtend and minX as aftExtend. A frame missing from the table
        /// yields 0 rather than an error.
        /// </summary>
        public double GetFramePosition(int frameNo, double maxX, double minX)
        {
            if (FramePositions == null)
            {
                FramePositions = GenerateFramePositions(maxX, minX);
            }

            if (FramePositions.ContainsKey(frameNo))
            {
                return FramePositions[frameNo];
            }

            return 0;
        }

        public int? GetMinFrame(double maxX, double minX)
        {
            if (FramePositions == null)
            {
                FramePositions = GenerateFramePositions(maxX, minX);
            }

            if (!FramePositions.Any())
            {
                return null;
            }

            // A non-empty table always contains frame 0, so the minimum is at most 0 and the
            // maximum at least 0.
            return FramePositions.Keys.Min();

        }

        public int? GetMaxFrame(double maxX, double minX)
        {
            if (FramePositions == null)
            {
                FramePositions = GenerateFramePositions(maxX, minX);
            }

            if (!FramePositions.Any())
            {
                return null;
            }

            return FramePositions.Keys.Max();
        }

        public void ClearFramePositions()
        {
            FramePositions = null;
        }

        public IReadOnlyDictionary<int, double> GetFramePositions(double maxX, double minX)
        {
            if (FramePositions == null)
            {
                FramePositions = GenerateFramePositions(maxX, minX);
            }
            // Returns the cached dictionary itself, not a copy.
            return FramePositions;
        }

        /// <summary>
        /// Only OriginToZero and the spacings are scaled. Dropping the cache makes the next getter
        /// regenerate positions with the new values and the extents passed at that time.
        /// </summary>
        internal void Scale(double scaleFactor)
        {
            OriginToZero *= scaleFactor;

            foreach (var item in FrameSpacing)
            {
                item.Spacing *= scaleFactor;
            }

            FramePositions = null;
        }
    }
}
