/*
 * Converts a legacy river stationary sample into the framework's stationary data model.
 * GenerateStation first rebuilds a LegacyStationSetup through GenerateLegacyStaStationSetup, which
 * rescales raw distances and turns nonzero flags into booleans. It then maps that setup, plus the
 * raw edge and surface fields, onto a Station with its extrapolation configuration.
 * GenerateStationarySetup works on its own, combining the sample's user and system fields with
 * session info and already built stations into a StationarySetup. All methods are static and share
 * no state.
 */
using System;
using System.Collections.Generic;
using TalteVan.Framework.Calculations;
using static TalteVan.Framework.Calculations.ProfileExtrapolation;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Framework.HardwareDriver.C4Lib;
using TalteVan.Framework.HardwareDriver.Data;
using TalteVan.Units;
using TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.Framework.Data.OldRiverSurveyorData.Stationary
{
    using Station = TalteVan.Framework.Data.Stationary.Station;
    using StationType = TalteVan.Framework.Data.Stationary.StationType;
    using VelocityMethod = TalteVan.Framework.Data.Stationary.VelocityMethod;

    public class StationParsingFromRiverStationarySample
    {
        public static Station GenerateStation(RiverStationarySample rawSample)
        {
            // Only samples whose isStationMeasurement flag is nonzero can become a Station;
            // anything else fails here before any parsing happens.
            if (rawSample.stationSetup.isStationMeasurement == 0) { throw new ArgumentException("Invalid sample type"); }
            // use legacy station setup to parse raw sample
            var legacyStationSetupUnderTest = GenerateLegacyStaStationSetup(rawSample);
            // The extrapolation values read below are the ones GenerateLegacyStaStationSetup
            // copied from the raw stationSetup; their percentages are still whole numbers at this
            // point.
            var legacyExtrapolationSetupUnderTest = legacyStationSetupUnderTest.RiverExtrapolationSetup;
            
            // generate station from legacy station setup
            var stationTypeFromStaFile = StationTypeFromStaFile(rawSample);
            // Bank and island edge stations get a null measurement id, while other stations get
            // the id of a new stationary storage info built from the station number and the
            // current UTC time. Percentages are divided by 100 into fractions, so a stored 20
            // becomes 0.2. The trailing arguments are fixed values and are not read from the
            // sample: undefined XY data, a manual velocity coefficient method, the default Chezy
            // coefficient, and a final 0.
            return new Station(
                stationTypeFromStaFile,
                legacyStationSetupUnderTest.StationNumber,
                stationTypeFromStaFile.IsBankOrIsland() ? null : new AdcpMeasurementStorageInfo(legacyStationSetupUnderTest.StationNumber, DateTime.UtcNow, AdcpMeasurementType.Stationary, null).MeasurementId,
                legacyStationSetupUnderTest.MidLocation,
                legacyStationSetupUnderTest.UseGps,
                legacyStationSetupUnderTest.Active,
                legacyStationSetupUnderTest.SensorDepth,
                legacyStationSetupUnderTest.IceThickness,
                legacyStationSetupUnderTest.IceDepth,
                legacyStationSetupUnderTest.SlushDepth,
                legacyStationSetupUnderTest.UserWaterDepth,
                legacyStationSetupUnderTest.ScreeningDistance,
                legacyStationSetupUnderTest.GaugeHeight,
                legacyStationSetupUnderTest.AuxiliaryGaugeHeight,
                legacyStationSetupUnderTest.EnableCompass,
                legacyStationSetupUnderTest.VelocityCorrectionFactor,
                legacyStationSetupUnderTest.StationAveragingInterval,
                legacyStationSetupUnderTest.GaugeHeightObservationTime,
                new ExtrapolationConfiguration(
                    new ProfilePart(ProfilePartTypeExtensions.FromDiscardCellType(legacyExtrapolationSetupUnderTest.DiscardType), legacyExtrapolationSetupUnderTest.DiscardPercent / 100.0, legacyExtrapolationSetupUnderTest.DiscardCells),
                    new ExtrapolationFit(ExtrapolationMethodExtensions.FromRivFile((byte)legacyExtrapolationSetupUnderTest.FitTypeTop), new ProfilePart(ProfilePartTypeExtensions.FromStaFile((byte)legacyExtrapolationSetupUnderTest.EntireProfileTop), legacyExtrapolationSetupUnderTest.PercentageTop / 100.0, legacyExtrapolationSetupUnderTest.CellsTop), legacyExtrapolationSetupUnderTest.ExponentTop),
                    new ExtrapolationFit(ExtrapolationMethodExtensions.FromDisFile((byte)legacyExtrapolationSetupUnderTest.FitTypeBottom), new ProfilePart(ProfilePartTypeExtensions.FromStaFile((byte)legacyExtrapolationSetupUnderTest.EntireProfileBottom), legacyExtrapolationSetupUnderTest.PercentageBottom / 100.0, legacyExtrapolationSetupUnderTest.CellsBottom), legacyExtrapolationSetupUnderTest.ExponentBottom)),
                XyData.UndefinedValue,
                VelocityCoefficientMethod.Manual,
                FrameworkConstants.DefaultChezysCoefficient,
                GetVelocityMethod(legacyStationSetupUnderTest.EnableCompass),
                0);

        }
        
        /// <summary>
        /// With the compass disabled the station uses FixedOrXyz; with it enabled it uses
        /// AzimuthOrEnu.
        /// </summary>
        private static VelocityMethod GetVelocityMethod(bool enableCompass) => enableCompass == false ? VelocityMethod.FixedOrXyz : VelocityMethod.AzimuthOrEnu;
        
        /// <summary>
        /// The checks run in a fixed order. The edge flag wins over the island edge flag, and both
        /// win over the surface type, so a sample flagged as both edge and island edge becomes a
        /// bank.
        /// </summary>
        private static StationType StationTypeFromStaFile(RiverStationarySample rawSample)
        {
            if (rawSample.stationSetup.isEdge != 0)
            {
                // Station number 1 is taken as the starting edge, so it lies on the bank named by
                // the user's startEdge setting.
                if (rawSample.stationSetup.stationNumber == 1)
                {
                    if (rawSample.userSetup.startEdge != 0) // Right
                    {
                        return StationType.RightBank;
                    }
                    else // Left
                    {
                        return StationType.LeftBank;
                    }
                }
                else
                {
                    // Any edge station other than number 1 is the opposite bank. For example, with
                    // startEdge 0 (left), an edge station numbered 5 becomes RightBank.
                    if (rawSample.userSetup.startEdge != 0) // Right
                    {
                        return StationType.LeftBank;
                    }
                    else // Left
                    {
                        return StationType.RightBank;
                    }
                }
            }
            else if (rawSample.stationSetup.isIslandEdge != 0)
            {
                return StationType.IslandEdge;
            }
            else
            {
                // Only surface type 0 counts as open water; every other value maps to Ice.
                if (rawSample.stationSetup.surfaceType == 0)
                {
                    return StationType.OpenWater;
                }
                else
                {
                    return StationType.Ice;
                }
            }
        }
        
        /// <summary>
        /// Copies the raw stationSetup into a LegacyStationSetup. Every byte flag becomes true when
        /// it is nonzero. Each distance-like field is multiplied by 0.0001, so a raw 12345 becomes
        /// 1.2345. The step and surface type are cast directly to the legacy enums without any
        /// range check. The magnitude velocity method and the flow angle correction are not taken
        /// from the sample; they are always set to false and 0.0.
        /// </summary>
        public static LegacyStationSetup GenerateLegacyStaStationSetup(RiverStationarySample riverStationarySample)
        {
            var legacyStationSetup = new LegacyStationSetup
                                     {
                                         Active = riverStationarySample.stationSetup.active != 0,
                                         IsEdge = riverStationarySample.stationSetup.isEdge != 0,
                                         Step = (LegacyStationSetup.StepType)riverStationarySample.step,
                                         MidLocation = riverStationarySample.stationSetup.midLocationInTnthMm * 0.0001,
                                         SensorDepth = riverStationarySample.stationSetup.sensorDepthInTnthMm * 0.0001,
                                         SurfaceType = (LegacyStationSetup.SurfaceConditionType)riverStationarySample.stationSetup.surfaceType,
                                         IceDepth = riverStationarySample.stationSetup.iceDepthInTnthMm * 0.0001,
                                         SlushDepth = riverStationarySample.stationSetup.slushDepthInTnthMm * 0.0001,
                                         IceThickness = riverStationarySample.stationSetup.iceThicknessInTnthMm * 0.0001,
                                         UserWaterDepth = riverStationarySample.stationSetup.userWaterDepthInThthMm * 0.0001,
                                         VelocityCorrectionFactor = riverStationarySample.stationSetup.velocityCorrectionFactor,
                                         StationAveragingInterval = riverStationarySample.stationSetup.stationAvgTime,
                                         StartLocation = riverStationarySample.stationSetup.startLocationInTnthMm * 0.0001,
                                         EndLocation = riverStationarySample.stationSetup.endLocationInTnthMm * 0.0001,
                                         GaugeHeight = riverStationarySample.stationSetup.gaugeHeightInTnthMm * 0.0001,
                                         AuxiliaryGaugeHeight = riverStationarySample.stationSetup.auxGaugeHeightInTnthMm * 0.0001,
                                         GaugeHeightObservationTime = riverStationarySample.stationSetup.gaugeHeightObservationTime,
                                         EnableCompass = riverStationarySample.stationSetup.enableCompass != 0,
                                         IsIslandEdge = riverStationarySample.stationSetup.isIslandEdge != 0,
                                         ScreeningDistance = riverStationarySample.stationSetup.screeningDistanceInTnthMm * 0.0001,
                                         StationSampleCount = riverStationarySample.stationSetup.stationSampleCount,
                                         StationId = riverStationarySample.stationSetup.stationId,
                                         StationNumber = riverStationarySample.stationSetup.stationNumber,
                                         IsStationMeasurement = riverStationarySample.stationSetup.isStationMeasurement != 0,
                                         StationInvalidSamples = riverStationarySample.stationSetup.stationInvalidSamples,
                                         UseGps = riverStationarySample.stationSetup.useGps != 0,
                                         IsMagnitudeVelocityMethodEnabled = false,
                                         FlowAngleCorrection = 0.0
                                     };

            // The extrapolation fields are copied without scaling. Percentages stay as stored, and
            // GenerateStation divides them by 100 later.
            var ex = legacyStationSetup.RiverExtrapolationSetup;
            // The top fit settings are cast straight to ExtrapolationType and ProfileRangeType, so
            // any value outside those enums passes through unchanged.
            ex.FitTypeTop = (ExtrapolationType)riverStationarySample.stationSetup.fitTypeTop;
            ex.EntireProfileTop = (ProfileRangeType)riverStationarySample.stationSetup.entireProfileTop;
            ex.PercentageTop = riverStationarySample.stationSetup.percentageTop;
            // The spare values are copied across, but GenerateStation never reads them back when
            // it builds the ExtrapolationConfiguration.
            ex.SpareTop = riverStationarySample.stationSetup.extraSpareTop;
            ex.ExponentTop = riverStationarySample.stationSetup.exponentTop;
            ex.CellsTop = riverStationarySample.stationSetup.cellsTop;

            // The bottom fit fields mirror the top ones, using the raw fields with the Bot suffix.
            ex.FitTypeBottom = (ExtrapolationType)riverStationarySample.stationSetup.fitTypeBot;
            ex.EntireProfileBottom = (ProfileRangeType)riverStationarySample.stationSetup.entireProfileBot;
            ex.PercentageBottom = riverStationarySample.stationSetup.percentageBot;
            ex.SpareBottom = riverStationarySample.stationSetup.extraSpareBot;
            ex.ExponentBottom = riverStationarySample.stationSetup.exponentBot;
            ex.CellsBottom = riverStationarySample.stationSetup.cellsBot;

            // The discard settings give the first ProfilePart in GenerateStation, through
            // ProfilePartTypeExtensions.FromDiscardCellType.
            ex.DiscardType = (DiscardCellType)riverStationarySample.stationSetup.discardType;
            ex.DiscardCells = riverStationarySample.stationSetup.discardCells;
            ex.DiscardPercent = riverStationarySample.stationSetup.discardPercent;
            
            return legacyStationSetup;
        }
        
        /// <summary>
        /// Builds the measurement-wide setup from the sample's user and system sections, the
        /// session's system info and raw data, and the caller's stations. The stations are passed
        /// through unchanged.
        /// </summary>
        public static StationarySetup GenerateStationarySetup(RiverStationarySample rivSample, AdcpSessionInfo adcpSessionInfo, IEnumerable<Station> stations)
        {
            // Software Information
            var softwareInformation = SoftwareInformation.Blank;
            
            // System Information
            var systemInformation = adcpSessionInfo.SystemInfo;
                    
            // Site Information
            var siteInformation =
                C4Helper.ParseSiteInformationFromRivFile(adcpSessionInfo.RawData, true);
                    
            // System Test
            var serialNumber = System.Text.Encoding.ASCII.GetString(rivSample.system.serialNumber);
            // The battery item passes only when the raw value is at least 120, and the raw value
            // is divided by 10 for the reported reading. So 125 passes and reads as 12.5, while
            // 119 fails and reads as 11.9. The temperature sensor, compass and digital items pass
            // only when their raw value is 0.
            var systemTest = new SystemTest(rivSample.userSetup.systemTest_Time, 
                serialNumber, 
                (rivSample.userSetup.systemTest_Battery >= 120 ? SystemTestItemResult.Passed : SystemTestItemResult.Failed),
                (rivSample.userSetup.systemTest_TemperatureSensor == 0 ? SystemTestItemResult.Passed : SystemTestItemResult.Failed),
                (rivSample.userSetup.systemTest_Compass == 0 ? SystemTestItemResult.Passed : SystemTestItemResult.Failed),
                (rivSample.userSetup.systemTest_Digital == 0 ? SystemTestItemResult.Passed : SystemTestItemResult.Failed),
                rivSample.userSetup.systemTest_Battery / 10.0);
            
            // Compass Calibration
            var compassCalibrationInfo = C4Helper.GetCompassCalibrationInfoFromAdcpSessionInfo(adcpSessionInfo, true) ?? CompassCalibrationInfo.Blank;

            // system configuration
            var fixedTrueTransectHeading =
                rivSample.userSetup.transectAzimuthInDeg;
            // Salinity and transect azimuth come straight from the user setup, while water
            // temperature and depth are left as NaN so that no fixed value applies.
            var fixedUserSalinity = rivSample.userSetup.userSalinityInPpt;
            var fixedWaterTemperature = double.NaN; // default -> not setting
            var fixedDepth = double.NaN; // default -> not setting
            var depthRefType = DepthReferenceExtensions.FromRivFile(rivSample.userSetup.depthReference);
            var gpsReferenceType = TrackReferenceExtensions.FromRivFile(rivSample.userSetup.trackReference);
            // A discharge method of 0 selects MeanSection; any other value selects MidSection.
            var dischargeMethod = rivSample.userSetup.stationaryDischargeMethod == 0 ? DischargeMethod.MeanSection : DischargeMethod.MidSection;
            // Heading source and GPS projection line are not read from the sample; they are always
            // the internal compass and a blank line.
            var headingSource = HeadingSource.InternalCompass;
            var gpsLine = GpsProjectionLine.Blank;

            // quality configuration
            var ratedDischargeInCms = rivSample.userSetup.ratedDischargeInCms == 0.0 ? double.NaN : rivSample.userSetup.ratedDischargeInCms;
            // A rated discharge of exactly 0.0 is turned into NaN before conversion to the base
            // flow unit, so a zero reaches QualityConfiguration as NaN rather than as a real flow
            // of zero.
            var ratedDischarge = ((IUnitOfMeasurement)FlowMeasurementType.CubicMetersPerSecondUnit).ConvertToBaseUnit(ratedDischargeInCms);
            var physicalLocationTemperature = rivSample.userSetup.waterTemperatureInC;
            // Measurement quality uses the StaFile mapping, while depth and track reference above
            // use the RivFile mappings.
            var measurementQualityType = MeasurementQualityTypeExtensions.FromStaFile(rivSample.userSetup.measurementQuality);

            // Software information and calculation thresholds are blank values, and the auxiliary
            // station list is always empty.
            return new StationarySetup(softwareInformation,
                systemInformation,
                siteInformation,
                systemTest,
                compassCalibrationInfo,
                new SystemConfiguration(fixedTrueTransectHeading, fixedUserSalinity, fixedWaterTemperature, fixedDepth, depthRefType, gpsReferenceType, dischargeMethod, headingSource, gpsLine),
                new QualityConfiguration(ratedDischarge, physicalLocationTemperature, measurementQualityType),
                CalculationThresholds.Blank,
                stations,
                new Station[0]); // We don't have auxiliary stations in StaFile
        }
        
    }
}
