// Stand-in for MgLoadCore (the hydrostatics and mesh library, not served by any registry): the plane a cut section is triangulated in.
namespace MgLoadCore
{
    /// <summary>
    /// The coordinate plane a section is projected on before it is triangulated.
    /// </summary>
    public enum TriangulationPlane
    {
        XY,
        XZ,
        YZ
    }
}
