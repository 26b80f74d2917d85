/*
 * Five states valued 0 to 4; NotAvailable is the default, 0.
 */
namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.StatusWindow
{
    public enum GpsVtgStatusType
    {
        NotAvailable,
        Invalid,
        Autonomous,
        Estimated,
        Differential
    }
}
