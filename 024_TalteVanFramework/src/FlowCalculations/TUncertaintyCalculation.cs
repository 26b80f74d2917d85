namespace TalteVan.Framework.FlowCalculations
{
    /// <summary>
    /// Enum to identify parts of the uncertainty estimation calculation
    /// </summary>
    public enum TUncertaintyCalculation
    {
        /// <summary>
        /// Combined uncertainty estimation
        /// </summary>
        Overall,
        /// <summary>
        /// Uncertainty estimation as a result of system bias term
        /// </summary>
        DueToSystematicBias,
        /// <summary>
        /// Uncertainty estimation as a result of the depth measurement error
        /// </summary>
        DueToDepth,
        /// <summary>
        /// Uncertainty estimation as a result of the chosen measurement method instead of a more ideal method
        /// </summary>
        DueToMeasurementMethod,
        /// <summary>
        /// Uncertainty estimation as a result of not having more velocity verticals
        /// </summary>
        DueToNumberVelocityVerticals,
        /// <summary>
        /// Uncertainty estimation as a result of the velocity measurement error
        /// </summary>
        DueToVelocity,
        /// <summary>
        /// Uncertainty estimation as a result of incorrect width input measurements
        /// </summary>
        DueToWidth
    }
}
