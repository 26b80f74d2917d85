/*
 * Enumerations for a connection's detection state, its link kind and its modem kind.
 * ConnectionType and ModemType default to Invalid (0); ConnectionState has no zero member.
 */
namespace CALDAREX.Connect
{
    public enum ConnectionState
    {
        Detecting = 1,
        SensorFound = 2,
        ModemFound = 3,
        SensorNotFound = 4,
        Error = 5,
    }

    public enum ConnectionType
    {
        Invalid = 0,
        Serial = 1,
        Tcp = 2,
        Bluetooth = 3,
        Taltevan24 = 4,
        BluetoothLE = 5,
        Usb = 6,
        Gate = 7,
    }

    public enum ModemType
    {
        Invalid = 0,
        Taltevan24Dongle = 1,
        TaltevanBleDongle = 2,
        ParaniBtDongle = 3,
    }
}
