namespace TalteVan.Framework.Configuration
{
    /// <summary>
    /// Indicates what type of uncertainty to use
    /// </summary>
    public enum DischargeUncertainty
    {
        /// <summary>
        /// Use ISO uncertainty estimations
        /// </summary>
        Iso,
        /// <summary>
        /// Use IVE uncertainty estimations
        /// </summary>
        Ive,
        /// <summary>
        /// Do not calculate uncertainty
        /// </summary>
        None,
        Standard,
        ISO_Japanese,
        RadarAppendix,
        Other
    }
}
