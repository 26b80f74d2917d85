namespace TalteVan.AppLogic.Screens.Shared.HardwareUtilities
{
    /// <summary>
    /// GPS receiver type the instrument reports as "gpsType" in its info.
    /// </summary>
    public enum GpsMode
    {
        None = 0,
        Nmea = 1,
        TalteVanRtk = 2
    }
}
