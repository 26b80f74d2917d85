namespace TalteVan.Framework.Configuration
{
    /// <summary>
    /// Enum for equations for calculation
    /// </summary>
    public enum DischargeEquation
    {
        /// <summary>
        /// Mid-Section Method equation
        /// </summary>
        MidSection,
        /// <summary>
        /// Mean-Section Method equation
        /// </summary>
        MeanSection,
        /// <summary>
        /// Japanese Method equation
        /// </summary>
        Japanese,
        None,
        DoubleIndex,
        RadarFpa,
        ShenNorthwestern,
        ShenTraditional,
        ISO748,
        Velocity_Area
    }
}
