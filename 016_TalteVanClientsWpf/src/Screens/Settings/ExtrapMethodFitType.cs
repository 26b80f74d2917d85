/*
 * Two choices, Measurement and Transect; Measurement is 0, the default.
 */
namespace TalteVan.Clients.Wpf.Screens.Settings
{
    public enum ExtrapMethodFitType
    {
        Measurement,
        Transect
    }
}
