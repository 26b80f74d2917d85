namespace TalteVan.Framework.Data
{
    /// <summary>
    /// Type of measurement being taken at a location
    /// </summary>
    public enum StationType
    {
        /// <summary>
        /// Measurement being taken from the left bank
        /// </summary>
        LeftBank,
        /// <summary>
        /// Measurement being taken from the right bank
        /// </summary>
        RightBank,
        /// <summary>
        /// Measurement being taken from a Island Edge
        /// </summary>
        IslandEdge,
        /// <summary>
        /// Open water transect
        /// </summary>
        OpenWater,
        /// <summary>
        /// Ice transect
        /// </summary>
        Ice
    }
}
