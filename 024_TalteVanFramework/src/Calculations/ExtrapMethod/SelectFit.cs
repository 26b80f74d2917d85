using TalteVan.Framework.Data;
using System.Collections.Generic;

namespace TalteVan.Framework.Calculations.ExtrapMethod
{
    /// <summary>
    /// This class contains the variables used to set the fit parameters
    /// </summary>
    public class SelectFit
    {

        /// <summary>
        /// Fit method used
        /// </summary>
        public FitMethod FitMethod { get; set; }

        /// <summary>
        /// Extrapolation method for top of profile
        /// </summary>
        public ExtrapolationMethod TopMethodAuto { get; set; }

        /// <summary>
        /// Extrapolation method for bottom of profile
        /// </summary>
        public ExtrapolationMethod BottomMethodAuto { get; set; }

        /// <summary>
        /// Exponent used in power fit
        /// </summary>
        public double ExponentAuto { get; set; }

        /// <summary>
        /// R squared value used for top fit
        /// </summary>
        public double TopFitR2 { get; set; }

        /// <summary>
        /// Max difference value used with top fit
        /// </summary>
        public double TopMaxDiff { get; set; }

        /// <summary>
        /// Bottom fit profile diff
        /// </summary>  
        public double BottomDiff { get; set; }

        /// <summary>
        /// Bottom fit profile r squared
        /// </summary>
        public double BottomRSquared { get; set; }

        /// <summary>
        /// Profile fit R squared
        /// </summary>
        public double FitRSquared { get; set; }

        /// <summary>
        /// Power Power Fit Exponent
        /// </summary>
        public double PpExponent { get; set; }

        /// <summary>
        /// No Slip power fit exponent
        /// </summary>
        public double NsExponent { get; set; }

        /// <summary>
        /// Top fit profile r squared
        /// </summary>
        public double TopRSquared { get; set; }

        /// <summary>
        /// Normalized automatic velocity values
        /// </summary>
        public List<double> UAuto { get; set; }

        /// <summary>
        /// Normalized automatic Z Values
        /// </summary>
        public List<double> ZAuto { get; set; }

        /// <summary>
        /// Selected Fit data used for estimating discharge
        /// </summary>
        public FitData SelectedFitData { get; set; }

        /// <summary>
        /// This is the selected fit constructor.
        /// </summary>
        public SelectFit()
        {
            // Defaults to automatic fitting with power fits for both top and bottom, which is the
            // state assumed before a user overrides the choice.
            FitMethod = FitMethod.Automatic;
            TopMethodAuto = ExtrapolationMethod.PowerFit;
            BottomMethodAuto = ExtrapolationMethod.PowerFit;
            // Starts at 0.1667, roughly one sixth, the usual power-law exponent, so a fit exists
            // before any automatic selection runs.
            ExponentAuto = 0.1667;
            // Fit statistics start as NaN, not zero, so a value never computed can be told apart
            // from a real result of zero; any arithmetic on them yields NaN until they are set.
            TopFitR2 = double.NaN;
            TopMaxDiff = double.NaN;
            BottomDiff = double.NaN;
            BottomRSquared = double.NaN;
            FitRSquared = double.NaN;
            PpExponent = double.NaN;
            NsExponent = double.NaN;
            TopRSquared = double.NaN;
            // The automatic profile lists start empty and are filled in pairs, so UAuto and ZAuto
            // are expected to keep the same count.
            UAuto = new List<double>();
            ZAuto = new List<double>();
            // A FitData instance is created up front so SelectedFitData is not null on a new
            // SelectFit.
            SelectedFitData = new FitData();
        }
    }
}
