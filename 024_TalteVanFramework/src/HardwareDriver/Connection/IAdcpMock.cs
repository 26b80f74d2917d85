namespace TalteVan.Framework.HardwareDriver.Connection
{
    /// <summary>
    /// Formats for raw data recordings.
    /// </summary>
    public enum AdcpSessionRawDataFormat
    {
        RiverSurveyor, // legacy RS SessionData.json format
        Rs2 // JSON object header + .bin format for C4 packets of data
    }

    /// <summary>
    /// Health of the connection to an Instrument, based on the number of data messages seen in the last
    /// five seconds.
    /// </summary>
    public enum ConnectionHealth
    {
        /// <summary>
        /// Unable to compute the Instrument connection health
        /// </summary>
        NotAvailable,
        /// <summary>
        /// Ranks health by message rate; the thresholds between the levels are set where health is
        /// computed.
        /// </summary>
        Poor,
        Good,
        Excellent
    }

    /// <summary>
    /// Connection status represents what state the IAdcpMock is in.
    /// </summary>
    public enum ConnectionState
    {
        /// <summary>
        /// System is disconnected to an Instrument.
        /// </summary>
        Disconnected,
        /// <summary>
        /// System is attempting to connect to an Instrument.
        /// </summary>
        Connecting,
        /// <summary>
        /// System is attempting to reconnect to an Instrument.
        /// </summary>
        Reconnecting,
        /// <summary>
        /// System is connected to an Instrument.
        /// </summary>
        Connected
    }
}
