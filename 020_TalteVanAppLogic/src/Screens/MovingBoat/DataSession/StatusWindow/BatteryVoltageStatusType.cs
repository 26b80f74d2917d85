/*
 * Seven battery states valued 0 to 6, rising with the named percentage; NotAvailable is 0.
 */
namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.StatusWindow
{
    public enum BatteryVoltageStatusType
    {
        NotAvailable,
        Percent10,
        Percent20,
        Percent40,
        Percent60,
        Percent80,
        Percent100
    }
}
