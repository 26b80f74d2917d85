namespace TalteVan.Framework.Calculations.ExtrapMethod
{
    /// <summary>
    /// This class defines each extrapolation method as a sensitivity to total discharge.
    /// </summary>
    public class ExtrapQSensitivity
    {
        /// <summary>
        /// total discharge for power/power extrapolation method.
        /// </summary>
        public double QPowerPowerMean { get; set; }

        /// <summary>
        /// total discharge for power/power optimized extrapolation method.
        /// </summary>
        public double QPowerPowerOptimizeMean { get; set; }

        /// <summary>
        /// total discharge for constant/no-slip extrapolation method.
        /// </summary>
        public double QConstantNoSlipMean { get; set; }

        /// <summary>
        /// total discharge for constant/no-slip optimized extrapolation method.
        /// </summary>
        public double QConstantNoSlipOptimizeMean { get; set; }

        /// <summary>
        /// total discharge for 3 point slope/no-slip extrapolation method.
        /// </summary>
        public double Q3PointSlopeNoSlipMean { get; set; }

        /// <summary>
        /// total discharge for 3 point slope/no-slip optimized extrapolation method.
        /// </summary>
        public double Q3PointSlopeNoSlipOptimizeMean { get; set; }

        /// <summary>
        /// total discharge percent difference for power/power extrapolation method.
        /// </summary>
        public double QPowerPowerPercentDifference { get; set; }

        /// <summary>
        /// total discharge percent difference for power/power optimized extrapolation method.
        /// </summary>
        public double QPowerPowerOptimizePercentDifference { get; set; }

        /// <summary>
        /// total discharge percent difference for constant/no-slip extrapolation method.
        /// </summary>
        public double QConstantNoSlipPercentDifference { get; set; }

        /// <summary>
        /// total discharge percent difference for constant/no-slip optimized extrapolation method.
        /// </summary>
        public double QConstantNoSlipOptimizePercentDifference { get; set; }

        /// <summary>
        /// total discharge percent difference for 3 point slope/no-slip extrapolation method.
        /// </summary>
        public double Q3PointSlopeNoSlipPercentDifference { get; set; }

        /// <summary>
        /// total discharge percent difference for 3 point slope/no-slip optimized extrapolation method.
        /// </summary>
        public double Q3PointSlopeNoSlipOptimizePercentDifference { get; set; }

        /// <summary>
        /// total discharge for the manually sampled extrapolation method.
        /// </summary>
        public double QManualMean { get; set; }

        /// <summary>
        /// total discharge percent difference for the manually sampled extrapolation method.
        /// </summary>
        public double QManualMeanPercentDifference { get; set; }
        
        /// <summary>
        /// The reference Q sensitivity method (must be set in order to provide a reference baseline for percent differences).
        /// </summary>
        public ReferenceQSensitivityMethod ReferenceQSensitivityMethod { get; set; }

        /// <summary>
        /// Default constructor: sets all values to NaN.
        /// </summary>
        public ExtrapQSensitivity()
        {
            // Each discharge starts as NaN so a method that was never run stays distinguishable
            // from a measured zero flow, and any sum or ratio taken over it shows as NaN instead
            // of a silently wrong total.
            QPowerPowerMean = double.NaN;
            QPowerPowerOptimizeMean = double.NaN;
            QConstantNoSlipMean = double.NaN;
            QConstantNoSlipOptimizeMean = double.NaN;
            Q3PointSlopeNoSlipMean = double.NaN;
            Q3PointSlopeNoSlipOptimizeMean = double.NaN;

            // Percent differences stay NaN until both this discharge and the reference discharge
            // exist; computing one from an unset value would give NaN, not zero.
            QPowerPowerPercentDifference = double.NaN;
            QPowerPowerOptimizePercentDifference = double.NaN;
            QConstantNoSlipPercentDifference = double.NaN;
            QConstantNoSlipOptimizePercentDifference = double.NaN;
            Q3PointSlopeNoSlipPercentDifference = double.NaN;
            Q3PointSlopeNoSlipOptimizePercentDifference = double.NaN;
            // The manual discharge and its difference are the single unpaired entry, with no
            // optimized counterpart.
            QManualMean = double.NaN;
            QManualMeanPercentDifference = double.NaN;

            // Power/power is the default baseline, so the reference always names a method even if
            // the caller never sets it.
            ReferenceQSensitivityMethod = ReferenceQSensitivityMethod.PowerPower;
        }
    }
}
