using TalteVan.Framework.FlowCalculations;
using System;

namespace TalteVan.Framework.QualityControl
{
    public class SmartQCConstants
    {
        /// <summary>
        /// From pg 291 of QRev_TM.pdf, notification level 2 of 3 includes: "Low SNR in some beams"
        /// </summary>
        public const double LowSnrThreshold = 4.0; // dB
        /// <summary>
        /// From MMT_TM.pdf, CORR classifications p. 114: "Suspect if the SNR differs by more than 3 dB between the beams
        /// where SNR is greater than 1 dB"
        /// However, this is too relaxed for high flow measurements and creates significant false positives.
        /// </summary>
        public const double ApproachingLowSnrThreshold = 7; // dB
        /// <summary>
        /// In dB, the same as the other SNR limits.
        /// </summary>
        public const double MaxSnrStdDeviation = 5; // dB

        /// <summary>
        /// The number of available stations required to compute SmartQC warning stats
        /// </summary>
        public const int MinStationsQCStats = 3; // stations

        /// <summary>
        /// Bounds and default for the user's SNR threshold. The same value serves as the
        /// average-SNR floor, the limit on differences between beams, and the limit on differences
        /// between a point and the whole section.
        /// </summary>
        public const double SnrDefaultThreshold = 10;
        public const double SnrMinimumThreshold = 0;
        public const double SnrMaximumThreshold = 50;

        /// <summary>
        /// Maximum valid standard error in percentage
        /// </summary>
        public const double MaxStdErrorPercent = 5.0;

        public const double VelocityStandardErrorDefaultThreshold = 0.01; // m/s
        public const double VelocityStandardErrorMinimumThreshold = 0.0; // m/s
        /// <summary>
        /// The user's velocity standard error threshold is bounded to this range in m/s.
        /// </summary>
        public const double VelocityStandardErrorMaximumThreshold = 0.25; // m/s
        
        public const double PercentOfSpikesDefaultThreshold = 10; // %
        public const double PercentOfSpikesMinimumThreshold = 0.0; // %
        public const double PercentOfSpikesMaximumThreshold = 50; // %

        /// <summary>
        /// Minimum number of valid points to enable spike filtering
        /// </summary>
        public const int MinPointsToEnableSpikeFiltering = 10;

        /// <summary>
        /// The minimum velocity allowed for a velocity angle to be computed and checked
        /// </summary>
        public const double MinVelocityAngleCheck = 0.02; // m/s
        /// <summary>
        /// The range bounds and default for the user's velocity angle threshold, in degrees.
        /// </summary>
        public const double VelocityAngleDefaultThreshold = 20; // degrees
        public const double VelocityAngleMinimumThreshold = 0; // degrees
        public const double VelocityAngleMaximumThreshold = 90; // degrees

        /// <summary>
        /// Used when there are at least three prior stations and when it is proposed to add a new station.  The proposed new station
        /// location must differ from the prior station spacing pattern by at least this threshold.  Example, the user has
        /// three stations with equal spacing of 10 m. The user then adds a new station 20 m after the last station.
        /// The SmartQC algorithm will find this to change the spacing pattern by 100%.  If that exceeds this threshold
        /// the new station will have a warning to warn the user about the new spacing change.
        /// </summary>
        public const double PercentLocationChangeDefaultThreshold = 100; // %
        /// <summary>
        /// With the minimum of 0, any change in spacing at all warns.
        /// </summary>
        public const double PercentLocationChangeMinimumThreshold = 0; // %
        public const double PercentLocationChangeMaximumThreshold = 200; // %

        /// <summary>
        /// If the change in effective depth is less than or equal to this threshold a warning for 
        /// the percent change in the effective depth will never be triggered, e.g. the user's default must
        /// also exceed this threshold for a warning.
        /// Example, if user enters a depth 2 cm deeper than current station and selects a 50% threshold,
        /// and prior station is 1 cm the above threshold will never be exceeded (2 cm is less than 50% change).
        /// Whereas a station previously at 10 cm but now 30 cm would have been exceed the 50% threshold and exceed
        /// the this absolute threshold as well.
        /// </summary>
        public const double AbsoluteDepthChangeAlwaysOk = 0.2; // cm
        /// <summary>
        /// Chosen to represent large changes in effective depth between two stations.
        /// </summary>
        public const double PercentDepthChangeDefaultThreshold = 50; // %
        public const double PercentDepthChangeMinimumThreshold = 0.0; // %
        public const double PercentDepthChangeMaximumThreshold = 200; // %

        /// <summary>
        /// Chosen to trigger the warning when the station to section discharge ratio exceeds a good level
        /// </summary>
        public const double PercentOfSectionDischargeDefaultThreshold = 10; // %
        public const double PercentOfSectionDischargeMinimumThreshold = 0; // %
        public const double PercentOfSectionDischargeMaximumThreshold = 100; // %

        /// <summary>
        /// Range for the fractional depth allowed to compute non-boundary discharge
        /// </summary>
        public const double FractionalDepthMinimumThreshold = 0.0; // %
        public const double FractionalDepthMaximumThreshold = 1.0; // %

        /// <summary>
        /// Set to 5 since wading rod is likely not too far from vertical up to 5 degrees.
        /// </summary>
        public const double WadingRodAngleDefaultThreshold = 5; // degrees
        public const double WadingRodAngleMinimumThreshold = 0; // degrees
        public const double WadingRodAngleMaximumThreshold = 5; // degrees
    }
}
