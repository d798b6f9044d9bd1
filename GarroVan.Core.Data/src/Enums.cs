/*
 * Shared enums for boolean operation kind, boundary sides and corrugation direction.
 */
namespace GarroVan.Core.Data
{
    public enum BooleanOperations
    {
        Union,
        Substract
    }

    public enum GeometryBoundrySide
    {
        Aft,
        Fore,
        Port,
        Starboard,
        Top,
        Bottom
    }

    public enum CorrugateDirection
    {
        Normal,
        Reversed,
        CenterLine
    }
}
