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
        Custom,

        /// <summary>
        /// The English system under the name the settings screens use
        /// </summary>
        Imperial = English,

        /// <summary>
        /// The custom profile under the name the settings screens use
        /// </summary>
        UserSpecified = Custom
    }
}
