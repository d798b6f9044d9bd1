// Stand-in for MgLoadCore (the hydrostatics and mesh library, not served by any registry): number helpers.
using System;

namespace MgLoadCore
{
    public static class DoubleExtensions
    {
        public static double Abs(this double value)
        {
            return Math.Abs(value);
        }

        /// <summary>
        /// The value rounded to the given number of decimals, e.g. 2.34567 to 3 gives 2.346.
        /// </summary>
        public static double RoundTo(this double value, int decimals)
        {
            return Math.Round(value, decimals);
        }
    }
}
