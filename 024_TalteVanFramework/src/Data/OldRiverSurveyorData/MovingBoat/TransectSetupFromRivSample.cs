/*
 * Builds a TransectSetup from one River Surveyor sample and its session info by turning the
 * sample's user setup, sensor, profile and extrapolation records into the framework's
 * configuration objects. GenerateTransectSetup works in sections (system test, compass
 * calibration, system configuration, edges, extrapolation) and then joins them with blank software
 * info, thresholds and advanced settings. It keeps no state: every value comes from the two
 * arguments or from Blank and None defaults. The edge method decoder throws on codes outside 0 to
 * 2, so such a sample makes the whole call throw.
 */
namespace TalteVan.Framework.Data.OldRiverSurveyorData.MovingBoat
{
    using TalteVan.Framework.Data.MovingBoat;
    using TalteVan.Framework.HardwareDriver.C4Lib;
    using TalteVan.Framework.HardwareDriver.Data;
    using TalteVan.Units;
    using TalteVan.Units.MeasurementTypeImplementations;
    using System.Text;

    /// <summary>
    /// Generates Framework Transect Setup from River Sample
    /// </summary>
    public class TransectSetupFromRivSample
    {
        /// <summary>
        /// Both arguments are dereferenced without null checks. The system test fails the battery
        /// below a raw value of 120 and stores the raw value divided by 10, so 125 passes and is
        /// kept as 12.5. The temperature sensor, compass and digital checks pass only when their
        /// field is zero.
        /// </summary>
        public static TransectSetup GenerateTransectSetup(RivSample rivSample, AdcpSessionInfo adcpSessionInfo)
        {
            // Software information is not read from the sample; the Blank instance is used.
            var softwareInfo = SoftwareInformation.Blank;
            var systemInfo = adcpSessionInfo.SystemInfo;
            // Site information comes from the session's raw data, not from rivSample.
            var siteInfo = C4Helper.ParseSiteInformationFromRivFile(adcpSessionInfo.RawData, false);

            // System Test
            var systemTest = new SystemTest(
                rivSample.userSetup.systemTest_Time,
                Encoding.ASCII.GetString(rivSample.system.serialNumber),
                rivSample.userSetup.systemTest_Battery < 120 ? SystemTestItemResult.Failed : SystemTestItemResult.Passed,
                rivSample.userSetup.systemTest_TemperatureSensor != 0 ? SystemTestItemResult.Failed : SystemTestItemResult.Passed,
                rivSample.userSetup.systemTest_Compass != 0 ? SystemTestItemResult.Failed : SystemTestItemResult.Passed,
                rivSample.userSetup.systemTest_Digital != 0 ? SystemTestItemResult.Failed : SystemTestItemResult.Passed,
                rivSample.userSetup.systemTest_Battery / 10.0);

            // Compass calibration data
            var calibrationInfo = C4Helper.GetCompassCalibrationInfoFromAdcpSessionInfo(adcpSessionInfo, true);
            // The session may hold no calibration; substituting Blank keeps the setup from
            // carrying a null calibration.
            if (calibrationInfo == null)
            {
                calibrationInfo = CompassCalibrationInfo.Blank;
            }

            // Setup Pages
            var coordinateSystem = CoordinateSystemExtensions.FromRivFile(rivSample.userSetup.coordinateSystem);
            var trackReference = TrackReferenceExtensions.FromRivFile(rivSample.userSetup.trackReference);
            var depthReference = DepthReferenceExtensions.FromRivFile(rivSample.userSetup.depthReference);
            // The millimetre value is cast to float and converted to the length base unit, the
            // same path as the screening distance below.
            var transducerDepth = LengthMeasurementType.MillimeterUnit.ConvertToBaseUnit((float)rivSample.adpProfile.transducerDepthInMm);
            var declination = rivSample.userSetup.magneticDeclinationInDeg;
            var screeningDistance = LengthMeasurementType.MillimeterUnit.ConvertToBaseUnit((float)rivSample.userSetup.screeningDistanceInMm);
            var salinity = rivSample.userSetup.userSalinityInPpt;
            // The offsets are already in metres and pass through the same base-unit conversion.
            var x = ((IUnitOfMeasurement)LengthMeasurementType.MeterUnit).ConvertToBaseUnit(rivSample.userSetup.offsetXInM);
            var y = ((IUnitOfMeasurement)LengthMeasurementType.MeterUnit).ConvertToBaseUnit(rivSample.userSetup.offsetYInM);
            var hdtHeadingCorrection = rivSample.userSetup.hdtHeadingCorrection;
            var headingCorrection = rivSample.userSetup.headingCorrectionInDeg;
            // NaN replaces the user temperature when useMeasuredTemperature is nonzero, and
            // replaces the fixed sound speed when useFixedSoundSpeed is zero. The moving-bed
            // correction is always None here.
            var systemConfiguration = new SystemConfiguration(
                                                          transducerDepth,
                                                          screeningDistance,
                                                          salinity,
                                                          rivSample.userSetup.useMeasuredTemperature != 0 ? double.NaN : rivSample.userSetup.userTemperatureInC,
                                                          rivSample.userSetup.useFixedSoundSpeed == 0 ? double.NaN : rivSample.userSetup.fixedSoundSpeed,
                                                          declination, x, y, hdtHeadingCorrection, headingCorrection,
                                                          coordinateSystem, depthReference, trackReference,
                                                          HeadingSourceExtensions.FromRivFile(rivSample.adpSensors.headingSource),
                                                          MovingBedCorrection.None);

            // Edge Configuration
            var leftDistanceToBank = rivSample.userSetup.distanceToBank1;
            // Codes outside 0 to 2 throw NotImplementedException.
            var leftMethod = EdgeMethodExtensions.FromRivFile(rivSample.userSetup.method1);
            var leftEstimatedQ = rivSample.userSetup.estimatedQ1;
            var leftEdgeProfiles = (int)rivSample.userSetup.edgeProfiles1;
            // Only exactly 1 counts as shown; 0, 2 or any other value gives false.
            var leftShowEdgeDialog = rivSample.userSetup.showEdgeDialog1 == 1;
            // Both banks use this fixed coefficient instead of a value from the sample.
            const double leftEdgeCoefficient = 0.3535;
            // The left bank takes the start gauge height and its time; the right bank takes the
            // end ones.
            var leftBank = new Edge(leftDistanceToBank, leftMethod, leftEstimatedQ, leftEdgeProfiles, leftShowEdgeDialog, rivSample.userSetup.startGaugeHeightInM, rivSample.userSetup.startGaugeHeightObservationTime, leftEdgeCoefficient);

            var rightDistanceToBank = rivSample.userSetup.distanceToBank2;
            var rightMethod = EdgeMethodExtensions.FromRivFile(rivSample.userSetup.method2);
            var rightEstimatedQ = rivSample.userSetup.estimatedQ2;
            var rightEdgeProfiles = (int)rivSample.userSetup.edgeProfiles2;
            var rightShowEdgeDialog = rivSample.userSetup.showEdgeDialog2 == 1;
            const double rightEdgeCoefficient = 0.3535;
            var rightBank = new Edge(rightDistanceToBank, rightMethod, rightEstimatedQ, rightEdgeProfiles, rightShowEdgeDialog, rivSample.userSetup.endGaugeHeightInM, rivSample.userSetup.endGaugeHeightObservationTime, rightEdgeCoefficient);

            // 0 gives LeftBank and any other value gives RightBank.
            var startEdge = EdgeTypeExtensions.FromRivFile(rivSample.userSetup.startEdge);
            var edgeConfig = new EdgeConfiguration(startEdge, leftBank, rightBank);

            // Extrapolation Configuration
            var discardType = ProfilePartTypeExtensions.FromDiscardCellType((TalteVan.Framework.Calculations.ProfileExtrapolation.DiscardCellType)rivSample.extrapolationSetup.discardType);
            var discardQty = rivSample.extrapolationSetup.discardCells;
            // The raw discard type is cast to DiscardCellType before mapping. Percentages are
            // stored as whole numbers, so 6 becomes 0.06.
            var discardPart = new ProfilePart(discardType, rivSample.extrapolationSetup.discardPercent / 100.0, discardQty);
            var fitTop = ExtrapolationMethodExtensions.FromRivFile(rivSample.extrapolationSetup.fitTypeTop);
            // The part type is decoded with the DIS-file mapping while the fit type uses the River
            // Surveyor mapping; percentageTop 20 becomes 0.2.
            var partTop = new ProfilePart(ProfilePartTypeExtensions.FromDisFile(rivSample.extrapolationSetup.entireProfileTop), rivSample.extrapolationSetup.percentageTop / 100.0, rivSample.extrapolationSetup.cellsTop);
            var exponentTop = rivSample.extrapolationSetup.exponentTop;
            var fittingTop = new ExtrapolationFit(fitTop, partTop, exponentTop);
            // The bottom fit type is decoded with the River Surveyor mapping, as is the top fit type.
            var fitBottom = ExtrapolationMethodExtensions.FromRivFile(rivSample.extrapolationSetup.fitTypeBottom);
            // Built the same way as the top part, from the bottom fields.
            var partBottom = new ProfilePart(ProfilePartTypeExtensions.FromDisFile(rivSample.extrapolationSetup.entireProfileBottom), rivSample.extrapolationSetup.percentageBottom / 100.0, rivSample.extrapolationSetup.cellsBottom);
            var exponentBottom = rivSample.extrapolationSetup.exponentBottom;
            var fittingBottom = new ExtrapolationFit(fitBottom, partBottom, exponentBottom);
            // Discard part, top fit and bottom fit together form the extrapolation settings. The
            // setup built from them gets Blank thresholds and advanced settings and subsection
            // status No.
            var extrapolationConfig = new ExtrapolationConfiguration(discardPart, fittingTop, fittingBottom);

            // Build setup object
            var setup = new TransectSetup(softwareInfo, systemInfo, siteInfo, systemTest, calibrationInfo, systemConfiguration, edgeConfig, extrapolationConfig, CalculationThresholds.Blank, AdvancedDataCollectionSettings.Blank, IsSubsectionStatus.No);

            return setup;
        }
    }
}
