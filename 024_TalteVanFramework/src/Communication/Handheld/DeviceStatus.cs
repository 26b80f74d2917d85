namespace TalteVan.Framework.Communication.Handheld
{
    /// <summary>
    /// Connection state of the handheld. The members are ordered from least to most available.
    /// </summary>
    public enum DeviceStatus
    {
        /// <summary>
        /// No command has completed yet, so the status is not known.
        /// </summary>
        None,
        /// <summary>
        /// Device not connected
        /// </summary>
        NotConnected,
        /// <summary>
        /// Device not responding
        /// </summary>
        NotResponding,
        /// <summary>
        /// Device is busy doing something but is responsive
        /// </summary>
        Busy,
        /// <summary>
        /// Device is connected but not busy and providing status
        /// </summary>
        Ready
    }
}
