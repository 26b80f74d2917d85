/*
 * Holds eight numeric quality-control thresholds (SNR, velocity standard error, spike percentage,
 * velocity angle, location change, depth change, section discharge and wading rod angle) as a
 * mutable value object. Instances come from built-in defaults, explicit values, a copy of another
 * instance, or a data collection configuration in which fractional settings are turned into
 * percentages. Equality compares all eight thresholds field by field. No method checks ranges, so
 * every setter and constructor stores whatever double it is given.
 */
using TalteVan.Framework.Configuration;

namespace TalteVan.Framework.QualityControl
{
    /// <summary>
    /// Smart QC class
    /// </summary>
    public class SmartQCUserSettings
    {
        #region Private Member Variables
        /// <summary>
        /// SNR threshold
        /// </summary>
        private double _snrThreshold;

        /// <summary>
        /// Velocity standard error threshold
        /// </summary>
        private double _velocityStandardErrorThreshold;

        /// <summary>
        /// Percent of spikes threshold
        /// </summary>
        private double _percentOfSpikesThreshold;

        /// <summary>
        /// Velocity angle threshold
        /// </summary>
        private double _velocityAngleThreshold;

        /// <summary>
        /// Percent location change threshold
        /// </summary>
        private double _percentLocationChangeThreshold;

        /// <summary>
        /// Percent depth change threshold
        /// </summary>
        private double _percentDepthChangeThreshold;

        /// <summary>
        /// Percent of section discharge threshold
        /// </summary>
        private double _percentOfSectionDischargeThreshold;

        /// <summary>
        /// Wading rod angle threshold
        /// </summary>
        private double _wadingRodAngleThreshold;

        #endregion

        #region Default Values
        /// <summary>
        /// Chains to the explicit constructor with the SmartQCConstants defaults, so all eight
        /// properties are set in one place.
        /// </summary>
        public SmartQCUserSettings()
            : this(SmartQCConstants.SnrDefaultThreshold, SmartQCConstants.VelocityStandardErrorDefaultThreshold, SmartQCConstants.PercentOfSpikesDefaultThreshold, SmartQCConstants.VelocityAngleDefaultThreshold, SmartQCConstants.PercentLocationChangeDefaultThreshold, SmartQCConstants.PercentDepthChangeDefaultThreshold, SmartQCConstants.PercentOfSectionDischargeDefaultThreshold, SmartQCConstants.WadingRodAngleDefaultThreshold)
        {
        }

        /// <summary>
        /// Stores each argument through its property setter as given; no argument is validated or
        /// rescaled, so percentages must already be on a 0–100 scale.
        /// </summary>
        public SmartQCUserSettings(double snrThreshold, double velocityStandardErrorThreshold, double percentOfSpikesThreshold, double velocityAngleThreshold, double percentLocationChangeThreshold, double percentDepthChangeThreshold, double percentOfSectionDischargeThreshold, double wadingRodAngleThreshold)
        {
            SnrThreshold = snrThreshold;
            VelocityStandardErrorThreshold = velocityStandardErrorThreshold;
            PercentOfSpikesThreshold = percentOfSpikesThreshold;
            VelocityAngleThreshold = velocityAngleThreshold;
            PercentLocationChangeThreshold = percentLocationChangeThreshold;
            PercentDepthChangeThreshold = percentDepthChangeThreshold;
            PercentOfSectionDischargeThreshold = percentOfSectionDischargeThreshold;
            WadingRodAngleThreshold = wadingRodAngleThreshold;
        }

        /// <summary>
        /// Copies the eight thresholds from another instance; when other is null, every field keeps
        /// the double default of 0.0 rather than the SmartQCConstants defaults.
        /// </summary>
        public SmartQCUserSettings(SmartQCUserSettings other)
        {
            if (other != null)
            {
                SnrThreshold = other.SnrThreshold;
                VelocityStandardErrorThreshold = other.VelocityStandardErrorThreshold;
                PercentOfSpikesThreshold = other.PercentOfSpikesThreshold;
                VelocityAngleThreshold = other.VelocityAngleThreshold;
                PercentLocationChangeThreshold = other.PercentLocationChangeThreshold;
                PercentDepthChangeThreshold = other.PercentDepthChangeThreshold;
                PercentOfSectionDischargeThreshold = other.PercentOfSectionDischargeThreshold;
                WadingRodAngleThreshold = other.WadingRodAngleThreshold;
            }
        }

        /// <summary>
        /// Builds thresholds from a configuration object, leaving NaN for any value whose section
        /// is missing.
        /// </summary>
        public SmartQCUserSettings(DataCollectionConfiguration dataCollectionConfiguration)
        {
            // Needed to fake defaults
            SnrThreshold = double.NaN;
            // NaN stays as the marker for "no configured value" whenever the configuration or one
            // of its sections is null.
            VelocityStandardErrorThreshold = double.NaN;
            PercentOfSpikesThreshold = double.NaN;
            VelocityAngleThreshold = double.NaN;
            PercentLocationChangeThreshold = double.NaN;
            PercentDepthChangeThreshold = double.NaN;
            PercentOfSectionDischargeThreshold = double.NaN;
            WadingRodAngleThreshold = double.NaN;

            if (dataCollectionConfiguration != null)
            {
                // The two sections are read independently, so one can be null while the other
                // still fills its own thresholds.
                QualityControlConfiguration qualityControl = dataCollectionConfiguration .QualityControl;
                DischargeConfiguration discharge = dataCollectionConfiguration.Discharge;

                // A null QualityControl section leaves SNR, standard error, spike, velocity angle
                // and wading rod angle at NaN.
                if (qualityControl != null)
                {
                    SnrThreshold = qualityControl.SnrThreshold;
                    VelocityStandardErrorThreshold = qualityControl.StdErrorThreshold;
                    // The configuration holds a fraction, so it is scaled to a percentage; for
                    // example SpikeThreshold 0.05 becomes 5.
                    PercentOfSpikesThreshold = qualityControl.SpikeThreshold * 100;
                    VelocityAngleThreshold = qualityControl.VelocityAngleForWarning;
                    // The wading rod angle is taken from the tilt-angle warning setting and copied
                    // without scaling, as is the velocity angle above.
                    WadingRodAngleThreshold = qualityControl.TiltAngleForWarning;
                }

                // A null Discharge section leaves the location-change, depth-change and
                // section-discharge thresholds at NaN.
                if (discharge != null)
                {
                    // Fractions become percentages here too; MaxSpacingChangeForWarning 0.2 gives
                    // a PercentLocationChangeThreshold of 20.
                    PercentLocationChangeThreshold = discharge.MaxSpacingChangeForWarning * 100;
                    PercentDepthChangeThreshold = discharge.MaxDepthChangeForWarning * 100;
                    PercentOfSectionDischargeThreshold = discharge.MaxStationDischargeForWarning * 100;
                }
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the SNR threshold.
        /// </summary>
        public double SnrThreshold
        {
            // The property accessors only read or write their backing fields, so NaN, negative or
            // out-of-range values are stored unchanged.
            get { return _snrThreshold; }
            set { _snrThreshold = value; }
        }

        /// <summary>
        /// Gets or sets the velocity standard error threshold.
        /// </summary>
        public double VelocityStandardErrorThreshold
        {
            get { return _velocityStandardErrorThreshold; }
            set { _velocityStandardErrorThreshold = value; }
        }

        /// <summary>
        /// Gets or sets the percentage of spikes threshold.
        /// </summary>
        public double PercentOfSpikesThreshold
        {
            get { return _percentOfSpikesThreshold; }
            set { _percentOfSpikesThreshold = value; }
        }

        /// <summary>
        /// Gets or sets the velocity angle threshold.
        /// </summary>
        public double VelocityAngleThreshold
        {
            get { return _velocityAngleThreshold; }
            set { _velocityAngleThreshold = value; }
        }

        /// <summary>
        /// Gets or sets the percent location change threshold.
        /// </summary>
        public double PercentLocationChangeThreshold
        {
            get { return _percentLocationChangeThreshold; }
            set { _percentLocationChangeThreshold = value; }
        }

        /// <summary>
        /// Gets or sets the percent depth change threshold.
        /// </summary>
        public double PercentDepthChangeThreshold
        {
            get { return _percentDepthChangeThreshold; }
            set { _percentDepthChangeThreshold = value; }
        }

        /// <summary>
        /// Gets or sets the percent of section discharge threshold.
        /// </summary>
        public double PercentOfSectionDischargeThreshold
        {
            get { return _percentOfSectionDischargeThreshold; }
            set { _percentOfSectionDischargeThreshold = value; }
        }

        /// <summary>
        /// Gets or sets the wading rod angle threshold.
        /// </summary>
        public double WadingRodAngleThreshold
        {
            get { return _wadingRodAngleThreshold; }
            set { _wadingRodAngleThreshold = value; }
        }
        #endregion

        #region Equality/Hashcode
        /// <summary>
        /// Two instances are equal when all eight thresholds match under double ==.
        /// </summary>
        public static bool operator ==(SmartQCUserSettings lhs, SmartQCUserSettings rhs)
        {
            // The same reference, including two nulls, counts as equal at once, before any
            // threshold is compared.
            if (object.ReferenceEquals(lhs, rhs))
            {
                return true;
            }

            // The casts to object make these null tests use reference comparison instead of
            // calling this operator again recursively.
            if (((object)lhs == null) || ((object)rhs == null))
            {
                return false;
            }

            bool bResult = true;

            // Under double ==, NaN never equals NaN, so two distinct instances built from a
            // configuration with a missing section compare unequal even when their other fields
            // match.
            bResult &= lhs.SnrThreshold == rhs.SnrThreshold;
            bResult &= lhs.VelocityStandardErrorThreshold == rhs.VelocityStandardErrorThreshold;
            bResult &= lhs.PercentOfSpikesThreshold == rhs.PercentOfSpikesThreshold;
            bResult &= lhs.VelocityAngleThreshold == rhs.VelocityAngleThreshold;
            bResult &= lhs.PercentLocationChangeThreshold == rhs.PercentLocationChangeThreshold;
            bResult &= lhs.PercentDepthChangeThreshold == rhs.PercentDepthChangeThreshold;
            bResult &= lhs.PercentOfSectionDischargeThreshold == rhs.PercentOfSectionDischargeThreshold;
            bResult &= lhs.WadingRodAngleThreshold == rhs.WadingRodAngleThreshold;

            return bResult;
        }

        /// <summary>
        /// Negates ==, so a null paired with a non-null instance gives true.
        /// </summary>
        public static bool operator !=(SmartQCUserSettings lhs, SmartQCUserSettings rhs)
        {
            return !(lhs == rhs);
        }

        /// <summary>
        /// A null or non-SmartQCUserSettings argument returns false; any other argument goes
        /// through the == operator.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is SmartQCUserSettings) && !(obj is SmartQCUserSettings))
            {
                return false;
            }

            return this == (SmartQCUserSettings)obj;
        }

        /// <summary>
        /// The hash comes from the base object implementation, based on object identity rather than
        /// on the eight threshold values.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion
    }
}
