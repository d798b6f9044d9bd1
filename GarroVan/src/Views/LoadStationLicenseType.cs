/*
 * Names two license kinds with fixed numbers: Trial 1, Subscription 2.
 */
using GarroVan.Core;
using Newtonsoft.Json;
using Rhino.UI;


namespace GarroVan.Views
{
    public enum LoadStationLicenseType
    {
        Trial = 1,


        Subscription= 2
    }
}
