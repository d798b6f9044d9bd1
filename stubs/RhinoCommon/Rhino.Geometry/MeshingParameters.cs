// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry): Rhino.Geometry.MeshingParameters.
namespace Rhino.Geometry
{
    /// <summary>
    /// Settings for Mesh.CreateFromBrep. Breps here are planar-faced, and each face is meshed as its
    /// own polygon, so the settings are kept but do not change the result.
    /// </summary>
    public class MeshingParameters
    {
        public MeshingParameters(double density)
        {
            Density = density;
        }

        /// <summary>A new instance on each call: callers change the one they get.</summary>
        public static MeshingParameters Default => new MeshingParameters(0);

        /// <summary>A new instance on each call: callers change the one they get.</summary>
        public static MeshingParameters FastRenderMesh => new MeshingParameters(0);

        internal double Density { get; }

        public double MaximumEdgeLength { get; set; }
        public double MinimumEdgeLength { get; set; }
        public double GridAspectRatio { get; set; }
        public double Tolerance { get; set; }
        public bool JaggedSeams { get; set; }
        public bool RefineGrid { get; set; }
        public bool SimplePlanes { get; set; }
        public bool ClosedObjectPostProcess { get; set; }
    }
}
