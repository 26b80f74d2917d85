/*
 * Holds the settings for one measurement station as plain settable properties: edge step,
 * locations, sensor and ice depths, surface condition, gauge heights, averaging and sample counts,
 * and GPS and compass flags. Nothing here checks the values or ties them to each other; the only
 * logic is the constructor creating the extrapolation setup.
 */
using System;

namespace TalteVan.Framework.Calculations
{
    /// <summary>
    /// Contains the definitions required to initialize a given measurement station
    /// </summary>
    public class LegacyStationSetup
    {
        #region Enumerations

        /// <summary>
        /// StartEdge is the first member, so a new instance's Step is StartEdge until it is set.
        /// </summary>
        public enum StepType
        {
            StartEdge, EndEdge
        }

        /// <summary>
        /// OpenWater is the first member, so a new instance's SurfaceType is OpenWater until it is
        /// set.
        /// </summary>
        public enum SurfaceConditionType
        {
            OpenWater, Ice, IceAndSlush
        }
        
        #endregion

        #region Properties
        
        public bool Active { get; set; }

        public bool IsEdge { get; set; }

        public StepType Step { get; set; }

        public double MidLocation { get; set; }

        public double SensorDepth { get; set; }

        public SurfaceConditionType SurfaceType { get; set; }

        public double IceDepth { get; set; }

        public double SlushDepth { get; set; }

        public double IceThickness { get; set; }

        public double UserWaterDepth { get; set; }

        public double VelocityCorrectionFactor { get; set; }

        public int StationAveragingInterval { get; set; }

        public double StartLocation { get; set; }

        public double EndLocation { get; set; }

        public double GaugeHeight { get; set; }

        public double AuxiliaryGaugeHeight { get; set; }

        /// <summary>
        /// Stays DateTime.MinValue unless it is assigned.
        /// </summary>
        public DateTime GaugeHeightObservationTime { get; set; }

        public bool EnableCompass { get; set; }

        public bool IsIslandEdge { get; set; }

        public double ScreeningDistance { get; set; }

        public int StationSampleCount { get; set; }

        public int StationId { get; set; }

        public int StationNumber { get; set; }

        public bool IsStationMeasurement { get; set; }

        public int StationInvalidSamples { get; set; }

        public bool UseGps { get; set; }

        public bool IsMagnitudeVelocityMethodEnabled { get; set; }

        public double FlowAngleCorrection { get; set; }

        public RiverExtrapolationSetup RiverExtrapolationSetup { get; set; }

        #endregion

        #region Constructors

        public LegacyStationSetup()
        {
            // Gives a new instance a non-null extrapolation setup, though the public setter can
            // later replace it with any value, null included.
            RiverExtrapolationSetup = new RiverExtrapolationSetup();
        }

        #endregion
    }
}
