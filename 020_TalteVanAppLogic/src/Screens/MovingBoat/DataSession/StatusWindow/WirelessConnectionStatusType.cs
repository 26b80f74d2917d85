/*
 * Five connection states valued 0 to 4; NotAvailable is the default.
 */
namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.StatusWindow
{
    public enum WirelessConnectionStatusType
    {
        NotAvailable,
        Unknown,
        Connect,
        Disconnect,
        ConnectInternalBle
    }
}
