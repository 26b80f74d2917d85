namespace TalteVan.Framework.Configuration
{
    /// <summary>
    /// Provides options for the rated section area
    /// </summary>
    public enum DischargeReference
    {
        /// <summary>
        /// Measured section area reference
        /// </summary>
        Measured,
        /// <summary>
        /// Rated section area reference
        /// </summary>
        Rated
    }
}
