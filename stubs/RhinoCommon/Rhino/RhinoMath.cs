// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.RhinoMath.
using System.Collections.Generic;

namespace Rhino
{
    public static class RhinoMath
    {
        // Rhino's marker for an unset coordinate (Point3d.Unset, Vector3d.Unset).
        internal const double UnsetValue = -1.23432101234321e+308;

        // Distances up to this count as zero (closed-curve test).
        internal const double ZeroTolerance = 2.3283064365386963e-10;

        // Length of one unit in metres.
        static readonly Dictionary<UnitSystem, double> metres = new Dictionary<UnitSystem, double>
        {
            [UnitSystem.None] = 1.0,
            [UnitSystem.Microns] = 1.0e-6,
            [UnitSystem.Millimeters] = 1.0e-3,
            [UnitSystem.Centimeters] = 1.0e-2,
            [UnitSystem.Meters] = 1.0,
            [UnitSystem.Kilometers] = 1.0e3,
            [UnitSystem.Microinches] = 2.54e-8,
            [UnitSystem.Mils] = 2.54e-5,
            [UnitSystem.Inches] = 0.0254,
            [UnitSystem.Feet] = 0.3048,
            [UnitSystem.Miles] = 1609.344,
            [UnitSystem.CustomUnits] = 1.0,
            [UnitSystem.Angstroms] = 1.0e-10,
            [UnitSystem.Nanometers] = 1.0e-9,
            [UnitSystem.Decimeters] = 1.0e-1,
            [UnitSystem.Dekameters] = 1.0e1,
            [UnitSystem.Hectometers] = 1.0e2,
            [UnitSystem.Megameters] = 1.0e6,
            [UnitSystem.Gigameters] = 1.0e9,
            [UnitSystem.Yards] = 0.9144,
            [UnitSystem.PrinterPoints] = 0.0254 / 72.0,
            [UnitSystem.PrinterPicas] = 0.0254 / 6.0,
            [UnitSystem.NauticalMiles] = 1852.0,
            [UnitSystem.AstronomicalUnits] = 1.495978707e11,
            [UnitSystem.LightYears] = 9.4607304725808e15,
            [UnitSystem.Parsecs] = 3.08567758149137e16,
        };

        /// <summary>
        /// The factor that converts a length in <paramref name="from"/> to <paramref name="to"/>,
        /// e.g. metres to millimetres gives 1000. Unset gives 0, as in Rhino.
        /// </summary>
        public static double UnitScale(UnitSystem from, UnitSystem to)
        {
            if (!metres.TryGetValue(from, out double f) || !metres.TryGetValue(to, out double t))
                return 0.0;
            return f / t;
        }
    }
}
