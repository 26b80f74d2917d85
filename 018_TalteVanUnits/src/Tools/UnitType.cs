namespace TalteVan.Units.Tools
{
    /// <summary>
    /// The different system type for the unit profile
    /// </summary>
    public enum UnitType
    {
        /// <summary>
        /// Metric unit of system
        /// </summary>
        Metric,

        /// <summary>
        /// English unit of system
        /// </summary>
        English,

        /// <summary>
        /// Custom profile
        /// </summary>
        Custom
    }
}
