/*
 * Names three creation choices, Boundry, Union and Custom, numbered 0 to 2 by default.
 */
using Eto.Forms;
using Rhino.Geometry;
using System.Windows.Forms;
using GarroVan.PlugIn.Views.CompartmentCreation;
using GarroVan.Core.Data;


namespace GarroVan.PlugIn.Views.CompartmentCreation
{
    public enum CreationMethod
    {
        Boundry, Union, Custom
    }
}
