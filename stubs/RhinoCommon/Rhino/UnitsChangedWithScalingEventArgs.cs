// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.UnitsChangedWithScalingEventArgs.
using System;

namespace Rhino
{
    public class UnitsChangedWithScalingEventArgs : EventArgs
    {
        internal UnitsChangedWithScalingEventArgs(RhinoDoc document, double scale)
        {
            Document = document;
            Scale = scale;
        }

        public RhinoDoc Document { get; }

        /// <summary>The factor the model was scaled by (old units to new units).</summary>
        public double Scale { get; }
    }
}
