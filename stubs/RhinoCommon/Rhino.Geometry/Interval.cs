// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Geometry.Interval.
namespace Rhino.Geometry
{
    public struct Interval
    {
        public Interval(double t0, double t1)
        {
            T0 = t0;
            T1 = t1;
        }

        internal double T0 { get; }
        internal double T1 { get; }
    }
}
