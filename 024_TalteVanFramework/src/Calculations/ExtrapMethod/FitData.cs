using TalteVan.Framework.Data;
using System.Collections.Generic;

namespace TalteVan.Framework.Calculations.ExtrapMethod
{
    /// <summary>
    /// This class defines the output values resulting from the data fit.
    /// </summary>
    public class FitData
    {
        /// <summary>
        /// Top extrapolation method for velocity profile.
        /// </summary>
        public ExtrapolationMethod TopMethod { get; set; }

        /// <summary>
        /// Bottom extrapolation method for velocity profile.
        /// </summary>
        public ExtrapolationMethod BottomMethod { get; set; }

        /// <summary>
        /// Multiplicative coefficient for the power fit.
        /// </summary>
        public double Coefficient { get; set; }

        /// <summary>
        /// Exponent of the power fit.
        /// </summary>
        public double Exponent { get; set; }

        /// <summary>
        /// List of U values obtained from the data fit.
        /// </summary>
        public List<double> U { get; set; }

        /// <summary>
        /// List of Z values obtained from the data fit.
        /// </summary>
        public List<double> Z { get; set; }

        /// <summary>
        /// The exponent method used to estimate the velocity profile.
        /// </summary>
        public ExponentMethod ExpMethod { get; set; }

        /// <summary>
        /// The 95% confidence interval of the exponent used to estimate the velocity profile.
        /// </summary>
        public double[] Exponent95ConfidenceInterval { get; set; }

        /// <summary>
        /// Vertical distance between the actual data and the computed fit data.
        /// </summary>
        public List<double> Residuals { get; set; }

        /// <summary>
        /// Data fit statistic.  Larger R squared values (up to 1) represent better fits.
        /// </summary>
        public double RSquared { get; set; }

        /// <summary>
        /// The default constructor initializes the top and bottom extrapolation methods to power fit,
        /// sets the exponent method to optimize, sets all the numeric fit values to NaN and
        /// initializes the list that will hold the U and Z values that define the extrapolation data.
        /// </summary>
        public FitData()
        {
            // Both ends start as power fit, matching the exponent method set below, so a fresh
            // instance describes one consistent power profile.
            TopMethod = ExtrapolationMethod.PowerFit;
            BottomMethod = ExtrapolationMethod.PowerFit;
            // NaN here means no fit has been run yet, rather than a zero coefficient or exponent.
            Coefficient = double.NaN;
            Exponent = double.NaN;
            U = new List<double>();
            Z = new List<double>();
            ExpMethod = ExponentMethod.Optimize;
            // Two slots hold the lower and upper bounds; being a new double array, both start at 0
            // rather than NaN, so check that a fit was run before reading them.
            Exponent95ConfidenceInterval = new double[2];
            Residuals = new List<double>();
            // NaN means no fit statistic has been computed yet, which keeps it apart from a real
            // fit scoring 0.
            RSquared = double.NaN;
        }
    }
}
