namespace TalteVan.Framework.Calculations.ExtrapMethod
{
    /// <summary>
    /// Contains Exponent Methods to be used for extrapolation of Power Fit method.
    /// The available options are Manual, Default and Optimize.
    /// </summary>
    public enum ExponentMethod
    { Manual, Default, Optimize }

    /// <summary>
    /// Contains Fit Methods to be used for extrapolation of Power Fit method.
    /// The available options are Manual and Automatic.
    /// </summary>
    public enum FitMethod
    { Manual, Automatic }

    /// <summary>
    /// Pairs of plain and Optimized values differ only in whether the fit exponent is optimized.
    /// </summary>
    public enum ReferenceMeanVelocitySensitivityMethod
    { PowerPower, PowerPowerOptimized, ConstantNoSlip, ConstantNoSlipOptimized, ThreePointNoSlip, ThreePointNoSlipOptimized, Manual }

    /// <summary>
    /// Has the same members as ReferenceMeanVelocitySensitivityMethod, but it is a separate type,
    /// so converting between the two requires an explicit mapping.
    /// </summary>
    public enum ReferenceQSensitivityMethod
    { PowerPower, PowerPowerOptimized, ConstantNoSlip, ConstantNoSlipOptimized, ThreePointNoSlip, ThreePointNoSlipOptimized, Manual }
}
