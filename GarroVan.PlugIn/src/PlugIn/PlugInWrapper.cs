/*
 * Concrete subclass of LoadStationRhinoPlugIn whose constructor only calls the base constructor.
 */
namespace GarroVan.PlugIn;

public class PlugInWrapper : LoadStationRhinoPlugIn
{
    public PlugInWrapper() : base()
    {

    }
}
