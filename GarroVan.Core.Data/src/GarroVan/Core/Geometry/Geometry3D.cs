/*
 * Declares an internal, empty Geometry3D type with only a parameterless constructor.
 */
namespace GarroVan.Core.Geometry
{
    class Geometry3D
    {
        public Geometry3D()
        {
        }
    }
}
