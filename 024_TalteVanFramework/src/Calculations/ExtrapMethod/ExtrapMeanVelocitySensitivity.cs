namespace TalteVan.Framework.Calculations.ExtrapMethod
{
    /// <summary>
    /// This class defines each extrapolation method as a sensitivity to the unit mean velocity.
    /// </summary>
    public class ExtrapMeanVelocitySensitivity
    {
        /// <summary>
        /// unit mean velocity for power/power extrapolation method
        /// </summary>
        public double MeanVelocityPowerPower { get; set; }

        /// <summary>
        /// unit mean velocity for power/power optimized extrapolation method
        /// </summary>
        public double MeanVelocityPowerPowerOptimize { get; set; }

        /// <summary>
        /// unit mean velocity for constant/no-slip extrapolation method
        /// </summary>
        public double MeanVelocityConstantNoSlip { get; set; }

        /// <summary>
        /// unit mean velocity for constant/no-slip optimized extrapolation method
        /// </summary>
        public double MeanVelocityConstantNoSlipOptimize { get; set; }

        /// <summary>
        /// unit mean velocity for 3 point slope/no-slip extrapolation method
        /// </summary>
        public double MeanVelocity3PointSlopeNoSlip { get; set; }

        /// <summary>
        /// unit mean velocity for 3 point slope/no-slip optimized extrapolation method
        /// </summary>
        public double MeanVelocity3PointSlopeNoSlipOptimize { get; set; }

        /// <summary>
        /// unit mean velocity percent difference for power/power extrapolation method
        /// </summary>
        public double MeanVelocityPowerPowerPercentDifference { get; set; }

        /// <summary>
        /// unit mean velocity percent difference for power/power optimized extrapolation method
        /// </summary>
        public double MeanVelocityPowerPowerOptimizePercentDifference { get; set; }

        /// <summary>
        /// unit mean velocity percent difference for constant/no-slip extrapolation method
        /// </summary>
        public double MeanVelocityConstantNoSlipPercentDifference { get; set; }

        /// <summary>
        /// unit mean velocity percent difference for constant/no-slip optimized extrapolation method
        /// </summary>
        public double MeanVelocityConstantNoSlipOptimizePercentDifference { get; set; }

        /// <summary>
        /// unit mean velocity percent difference for 3 point slope/no-slip extrapolation method
        /// </summary>
        public double MeanVelocity3PointSlopeNoSlipPercentDifference { get; set; }

        /// <summary>
        /// unit mean velocity percent difference for 3 point slope/no-slip optimized extrapolation method
        /// </summary>
        public double MeanVelocity3PointSlopeNoSlipOptimizePercentDifference { get; set; }

        /// <summary>
        /// unit mean velocity sample
        /// </summary>
        public double MeanVelocityManual { get; set; }

        /// <summary>
        /// unit mean velocity percent difference for the manual sample
        /// </summary>
        public double MeanVelocityManualPercentDifference { get; set; }
        

        /// <summary>
        /// The reference mean velocity sensitivity method (must be set in order to provide a reference baseline for percent differences).
        /// </summary>
        public ReferenceMeanVelocitySensitivityMethod ReferenceMeanVelocitySensitivityMethod { get; set; }
        
        /// <summary>
        /// Default constructor: sets all values to NaN.
        /// </summary>
        public ExtrapMeanVelocitySensitivity()
        {
            // NaN marks a method not yet computed, so a value left unset is not mistaken for a
            // real zero velocity; any arithmetic with it also yields NaN instead of a plausible
            // number.
            MeanVelocityPowerPower = double.NaN;
            MeanVelocityPowerPowerOptimize = double.NaN;
            MeanVelocityConstantNoSlip = double.NaN;
            MeanVelocityConstantNoSlipOptimize = double.NaN;
            MeanVelocity3PointSlopeNoSlip = double.NaN;
            MeanVelocity3PointSlopeNoSlipOptimize = double.NaN;

            // Percent differences start as NaN as well, since they only mean something once both
            // this method's mean velocity and the reference method's mean velocity are filled in.
            MeanVelocityPowerPowerPercentDifference = double.NaN;
            MeanVelocityPowerPowerOptimizePercentDifference = double.NaN;
            MeanVelocityConstantNoSlipPercentDifference = double.NaN;
            MeanVelocityConstantNoSlipOptimizePercentDifference = double.NaN;
            MeanVelocity3PointSlopeNoSlipPercentDifference = double.NaN;
            MeanVelocity3PointSlopeNoSlipOptimizePercentDifference = double.NaN;
            // The manual sample has no optimized variant, so it is the only method stored as a
            // single value plus its percent difference.
            MeanVelocityManual = double.NaN;
            MeanVelocityManualPercentDifference = double.NaN;

            // The reference is the only field given a real value; power/power is the baseline
            // unless a caller picks another, so percent differences always have a method to
            // compare against even when none was chosen.
            ReferenceMeanVelocitySensitivityMethod = ReferenceMeanVelocitySensitivityMethod.PowerPower;
        }
    }
}
