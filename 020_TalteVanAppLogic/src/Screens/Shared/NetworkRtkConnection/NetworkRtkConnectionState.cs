/*
 * Five connection states valued 0 to 4; Disconnected is the default.
 */
namespace TalteVan.AppLogic.Screens.Shared.NetworkRtkConnection
{
    public enum NetworkRtkConnectionState
    {
        Disconnected,
        Connecting,
        Reconnecting,
        Connected,
        Disconnecting,
    }
}
