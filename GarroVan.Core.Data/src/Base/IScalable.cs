/*
 * Contract for objects that can be rescaled by a single factor.
 */
namespace GarroVan.Core.Data.Base
{
    public interface IScalable
    {
        void Scale(double scaleFactor);
    }

}
