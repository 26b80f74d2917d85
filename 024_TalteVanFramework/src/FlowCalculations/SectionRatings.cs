namespace TalteVan.Framework.FlowCalculations {
    /// <summary>
    /// Ratings portion of the Section.
    /// </summary>
    public class SectionRatings {
        public double Discharge;
        // time and discharge weighted gage height values
        public double GaugeHeightTimeWeighted;
        public double GaugeHeightDischargeWeighted;

        public SectionRatings() : this(double.NaN, double.NaN, double.NaN) {
        }

        /// <summary>
        /// Default construction sets every value to NaN.
        /// </summary>
        public SectionRatings(double discharge, double gaugeHeightTimeWeighted, double gaugeHeightDischargeWeighted) {
            Discharge = discharge;
            GaugeHeightTimeWeighted = gaugeHeightTimeWeighted;
            GaugeHeightDischargeWeighted = gaugeHeightDischargeWeighted;
        }

        /// <summary>
        /// Average of the discharge weighted and time weighted gage height readings
        /// </summary>
        public double GaugeHeight {
            get {
                // Simple mean of the two readings. A NaN in either one makes GaugeHeight NaN.
                return (GaugeHeightDischargeWeighted + GaugeHeightTimeWeighted)/2.0;
            }
        }
    }
}
