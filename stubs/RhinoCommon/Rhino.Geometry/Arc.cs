// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Geometry.Arc.
namespace Rhino.Geometry
{
    /// <summary>
    /// Only Curve.CreateFillet makes arcs here, and fillets need the NURBS kernel this stand-in does
    /// not have, so every arc is the unset arc Rhino returns when no fillet is found.
    /// </summary>
    public struct Arc
    {
        /// <summary>The arc length (not an array length): zero for the unset arc.</summary>
        public double Length => 0.0;

        /// <summary>Null for an arc that is not valid, as in Rhino.</summary>
        public NurbsCurve ToNurbsCurve() => null;
    }
}
