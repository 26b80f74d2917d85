/*
 * Callback signatures for reporting a failing modem address and a found connection.
 */
namespace CALDAREX.Connect.Scanners
{
    public delegate void ModemFailureHandler(ConnectionAddress modemAddress);
    public delegate void ScanConnectionHandler(ConnectionInfo connectionInfo);
}
