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
    }
}
