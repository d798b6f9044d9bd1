// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Input.Custom.OptionInteger.
namespace Rhino.Input.Custom
{
    /// <summary>An integer command-line option with limits.</summary>
    public class OptionInteger
    {
        public OptionInteger(int initialValue, int lowerLimit, int upperLimit)
        {
            CurrentValue = initialValue;
            LowerLimit = lowerLimit;
            UpperLimit = upperLimit;
        }

        internal int CurrentValue { get; }
        internal int LowerLimit { get; }
        internal int UpperLimit { get; }
    }
}
