namespace TalteVan.Framework.Configuration
{
    /// <summary>
    /// Enum that specifies the mode of the current data collection session
    /// </summary>
    public enum DataCollectionMode
    {
        /// <summary>
        /// Discharge mode
        /// </summary>
        Discharge,
        /// <summary>
        /// General mode
        /// </summary>
        General
    }
}
