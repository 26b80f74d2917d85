/*
 * Turns a moving-boat data session into a nested PropertyBag export covering the date, instrument,
 * per-measurement setup, display units, overall discharge results and a row per transect.
 * GenerateExport builds the top-level sections and calls AddDischargeResultsSummary and
 * AddMeasurementResultsSummary, which each return a finished section for it to attach. Each
 * section filters session data to measurements flagged IsEnabledInSessionSummary, so transect
 * counts and setups describe the same measurements. Numeric values are converted to display units
 * and formatted as strings, while the unit abbreviations are written once in a separate Units
 * section. The code indexes element zero of both filtered lists, so it needs at least one enabled
 * summary item and one enabled measurement.
 */
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.Parameters;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.SessionSummary;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Globals.Persistence;
using TalteVan.Units;
using static TalteVan.Units.Measurements;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace TalteVan.AppLogic.Export
{
    /// <summary>
    ///     The moving boat summary exporter.
    /// </summary>
    public static class JsonMovingBoatSummaryExporter
    {
        /// <summary>
        ///     Generates the export.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <returns>Property Bag.</returns>
        public static PropertyBag GenerateExport(this MovingBoatDataSessionModel session)
        {
            var exportPropertyBag = new PropertyBag();

            // Keeps only summary items that have a measurement which is enabled;
            // AddMeasurementResultsSummary applies the same filter, so its transect rows line up
            // with this list.
            var sessionSummaryItems = session.SessionSummary.SessionSummaryItems
                .Where(ss => ss.Measurement != null && ss.Measurement.IsEnabledInSessionSummary).ToList();

            // Enabled measurements in session order; they supply the system information and one
            // Setup entry each.
            var measurements = session.AdcpMeasurements
                .Where(measurement => measurement.IsEnabledInSessionSummary).ToList();

            // Abbreviations of the current display units, read once and written to the Units
            // section so a consumer can interpret the unitless formatted numbers elsewhere in the
            // export.
            var depthUnit = Depth.DisplayUnit.Abbreviation;
            var distanceUnit = Distance.DisplayUnit.Abbreviation;
            var salinityDisplayUnit = Salinity.DisplayUnit.Abbreviation;
            var angleUnit = Angle.DisplayUnit.Abbreviation;
            var velocityDisplayUnit = WaterSpeed.DisplayUnit.Abbreviation;
            var areaUnit = Area.DisplayUnit.Abbreviation;
            var dischargeUnit = Discharge.DisplayUnit.Abbreviation;
            var temperatureUnit = Temperature.DisplayUnit.Abbreviation;
            var percentUnit = FractionPercent.DisplayUnit.Abbreviation;

            var dischargeMeasurementSummary = new PropertyBag();

            // The date comes from the first enabled summary item, formatted with the invariant
            // culture so it reads the same on any machine; indexing throws if no enabled item
            // exists.
            dischargeMeasurementSummary.SetString("Date Measured", sessionSummaryItems[0].StartTimeInDisplayTimeZone.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));

            exportPropertyBag.SetPropertyBag("Discharge Measurement Summary", dischargeMeasurementSummary);

            var systemInformation = new PropertyBag();

            // Instrument details come from the first enabled measurement only; the instruments of
            // later measurements are not written to the export.
            var systemType = measurements[0].TransectSetup.SystemInformation.InstrumentFullName;
            var serialNumber = measurements[0].TransectSetup.SystemInformation.SerialNumber;
            var firmwareVersion = measurements[0].TransectSetup.SystemInformation.InstrumentVersionText;

            systemInformation.SetString("System Type", systemType);
            systemInformation.SetString("Serial Number", serialNumber);
            systemInformation.SetString("Firmware Version", firmwareVersion);

            exportPropertyBag.SetPropertyBag("System Information", systemInformation);

            var setups = new Collection<PropertyBag>();

            // Builds one Setup bag per enabled measurement, each with Site Information,
            // Measurement Information, System Setup and Discharge Calculation Settings sub-bags.
            foreach (var measurement in measurements)
            {
                var setup = new PropertyBag();

                var siteInformation = measurement.TransectSetup.SiteInformation;

                // These configuration values are converted to the same display units listed in the
                // Units section.
                var displayTransducerDepth = Depth.ConvertToDisplayUnitAndFormat(
                    measurement.TransectSetup.SystemConfiguration.TransducerDepth);
                var displayScreeningDistance = Distance.ConvertToDisplayUnitAndFormat(
                    measurement.TransectSetup.SystemConfiguration.ScreeningDistance);
                var displaySalinity = Salinity.ConvertToDisplayUnitAndFormat(
                    measurement.TransectSetup.SystemConfiguration.Salinity);
                var displayMagneticDeclination = Angle.ConvertToDisplayUnitAndFormat(
                        measurement.TransectSetup.SystemConfiguration.MagneticDeclination);

                // Configuration enum values are turned into display text through Translate, so the
                // export holds labels rather than raw enum names.
                var systemReference = measurement.TransectSetup.SystemConfiguration.TrackReference.Translate();
                var displayBottomEstimate = measurement.TransectSetup.ExtrapolationConfiguration.BottomExtrapolation.Method.Translate();
                var displayLeftEdgeEstimate = measurement.TransectSetup.EdgeConfiguration.LeftBank.EdgeMethod.Translate();
                var systemDepthReference = measurement.TransectSetup.SystemConfiguration.DepthReference.Translate();
                var displayTopEstimate = measurement.TransectSetup.ExtrapolationConfiguration.TopExtrapolation.Method.Translate();
                var displayRightEdgeEstimate = measurement.TransectSetup.EdgeConfiguration.RightBank.EdgeMethod.Translate();
                var displayCoordinateSystem = measurement.TransectSetup.SystemConfiguration.CoordinateSystem.Translate();

                var siteInformationBag = new PropertyBag();

                siteInformationBag.SetString("Site Name", siteInformation.SiteName);
                siteInformationBag.SetString("Station Number", siteInformation.StationNumber);
                siteInformationBag.SetString("Location", siteInformation.Location);

                setup.SetPropertyBag("Site Information", siteInformationBag);

                var measurementInformation = new PropertyBag();

                // The export keys are report labels, not model property names: the operator is
                // written as Party and the vessel as Boat/Motor.
                measurementInformation.SetString("Party", siteInformation.Operator);
                measurementInformation.SetString("Boat/Motor", siteInformation.Vessel);
                measurementInformation.SetString("Measurement Number", siteInformation.MeasurementNumber);
                measurementInformation.SetString("Comments", siteInformation.Comments);

                setup.SetPropertyBag("Measurement Information", measurementInformation);

                var systemSetup = new PropertyBag();

                systemSetup.SetString("Transducer Depth", displayTransducerDepth);
                systemSetup.SetString("Screening Distance", displayScreeningDistance);
                systemSetup.SetString("Salinity", displaySalinity);
                systemSetup.SetString("Magnetic Declination", displayMagneticDeclination);

                setup.SetPropertyBag("System Setup", systemSetup);

                var dischargeCalculationSettings = new PropertyBag();

                dischargeCalculationSettings.SetString("Track Reference", systemReference);
                dischargeCalculationSettings.SetString("Bottom Fit Type", displayBottomEstimate);
                dischargeCalculationSettings.SetString("Left Method", displayLeftEdgeEstimate);
                dischargeCalculationSettings.SetString("Depth Reference", systemDepthReference);
                dischargeCalculationSettings.SetString("Top Fit Type", displayTopEstimate);
                dischargeCalculationSettings.SetString("Right Method", displayRightEdgeEstimate);
                dischargeCalculationSettings.SetString("Coordinate System", displayCoordinateSystem);

                setup.SetPropertyBag("Discharge Calculation Settings", dischargeCalculationSettings);

                setups.Add(setup);
            }

            exportPropertyBag.SetPropertyBagList("Setup", setups);

            var units = new PropertyBag();

            units.SetString("Distance", distanceUnit);
            units.SetString("Depth", depthUnit);
            units.SetString("Salinity", salinityDisplayUnit);
            units.SetString("Angle", angleUnit);
            units.SetString("Velocity", velocityDisplayUnit);
            units.SetString("Area", areaUnit);
            units.SetString("Discharge", dischargeUnit);
            units.SetString("Temperature", temperatureUnit);
            units.SetString("Percent", percentUnit);
            // The Time entry holds the display time zone name rather than a unit abbreviation; the
            // dates and start times in this export are expressed in that zone.
            units.SetString("Time", session.DisplayTimeZoneName);

            exportPropertyBag.SetPropertyBag("Units", units);

            // Both helpers only build and return their section; the caller decides the key under
            // which it is stored.
            var dischargeResultsSummary = AddDischargeResultsSummary(session);

            exportPropertyBag.SetPropertyBag("Discharge Results", dischargeResultsSummary);

            var measurementResults = AddMeasurementResultsSummary(session);

            exportPropertyBag.SetPropertyBagList("Measurement Results", measurementResults);

            return exportPropertyBag;
        }

        /// <summary>
        /// Builds the Discharge Results section from the session's Mean summary item plus
        /// statistics gathered directly from the samples of every enabled measurement.
        /// </summary>
        private static PropertyBag AddDischargeResultsSummary(MovingBoatDataSessionModel session)
        {
            var resultsPropertyBag = new PropertyBag();

            var sessionSummarySessionSummaryItems = session.SessionSummary.SessionSummaryItems;

            // Searches the unfiltered summary items, so the Mean item is found even when its
            // Measurement is null; only the first Mean item is used.
            var sessionSummaryItem = sessionSummarySessionSummaryItems.FirstOrDefault(ss =>
            ss.MovingBoatSessionSummaryStatisticsType == MovingBoatSessionSummaryStatisticsType.Mean);

            // Empty-string defaults keep all five keys present in the export when no Mean item
            // exists.
            var meanWidthSessionSummary = string.Empty;
            var meanAreaSessionSummary = string.Empty;
            var meanSpeedSessionSummary = string.Empty;
            var percentMeasuredSessionSummary = string.Empty;
            var totalQSessionSummary = string.Empty;

            if (sessionSummaryItem != null)
            {
                meanWidthSessionSummary = Distance.ConvertToDisplayUnitAndFormat(sessionSummaryItem.AdcpMeasurementSummary.Width).ToString(CultureInfo.CurrentCulture);
                meanAreaSessionSummary = Area.ConvertToDisplayUnitAndFormat(sessionSummaryItem.AdcpMeasurementSummary.Area).ToString(CultureInfo.CurrentCulture);
                meanSpeedSessionSummary = WaterSpeed.ConvertToDisplayUnitAndFormat(sessionSummaryItem.AdcpMeasurementSummary.MeanSpeed).ToString(CultureInfo.CurrentCulture);
                percentMeasuredSessionSummary = FractionPercent.ConvertToDisplayUnitAndFormat(sessionSummaryItem.AdcpMeasurementSummary.FractionMeasured).ToString(CultureInfo.CurrentCulture);
                // Uses the moving-bed corrected total whenever it is nonzero, otherwise the
                // uncorrected total; for example corrected 0 with total 12.5 gives 12.5, while
                // corrected -3.2 gives -3.2 because the test uses the absolute value.
                totalQSessionSummary = Discharge.ConvertToDisplayUnitAndFormat(Math.Abs(sessionSummaryItem.AdcpMeasurementSummary.TotalDischargeCorrected) > 0
                        ? sessionSummaryItem.AdcpMeasurementSummary.TotalDischargeCorrected
                        : sessionSummaryItem.AdcpMeasurementSummary.TotalDischarge).ToString(CultureInfo.CurrentCulture);
            }

            resultsPropertyBag.SetString("Width", meanWidthSessionSummary);
            resultsPropertyBag.SetString("Area", meanAreaSessionSummary);
            resultsPropertyBag.SetString("Mean Speed", meanSpeedSessionSummary);
            resultsPropertyBag.SetString("Percent Measured", percentMeasuredSessionSummary);
            resultsPropertyBag.SetString("Total Q", totalQSessionSummary);

            // Same enabled filter as GenerateExport, so the statistics cover the same measurements
            // listed under Setup.
            var measurementsList = session.AdcpMeasurements.Where(measurement => measurement.IsEnabledInSessionSummary).ToList();

            // allSamples holds one number per measurement, while depthData, profileSizeData and
            // speedData collect values across all measurements together.
            var allSamples = new List<int>();
            var depthData = new List<double>();
            var profileSizeData = new List<double>();
            var speedData = new List<double>();

            foreach (var measurement in measurementsList)
            {
                // The last sample's SampleNumber stands for the measurement's sample count, e.g.
                // samples numbered 1 to 250 contribute 250; an empty Samples list would make this
                // index throw.
                allSamples.Add(measurement.Samples[measurement.Samples.Count - 1].SampleNumber);

                foreach (var sampleModel in measurement.Samples)
                {
                    // Depth is read from element 0 of the depth time series for each sample.
                    depthData.Add(measurement.DisplayData.Parameters.Depth.GetTimeSeriesData(sampleModel, 0));
                    profileSizeData.Add(sampleModel.RiverData.RiverMoving.PResult.NumberOfCells);
                }

                // profileSizeData is never cleared, so this is the largest cell count seen across
                // this and all earlier measurements; if measurement A peaks at 30 cells and B at
                // 25, B's loop still runs to 30.
                var maxProfileSize = profileSizeData.Max();
                var elementCount = measurement.DisplayData.Parameters.Speed.ElementCount;

                foreach (var sampleModel in measurement.Samples)
                {
                    // Cell numbers past a sample's own cell list or outside its valid range are
                    // skipped by the bounds check below, so a large maxProfileSize only adds
                    // iterations.
                    for (var cellNumber = 0; cellNumber < maxProfileSize; cellNumber++)
                    {
                        for (var element = 0; element < elementCount; element++)
                        {
                            // The profile depends on the measurement, sample and element, not on
                            // cellNumber; each cell iteration picks one cell from it.
                            var profileData = measurement.DisplayData.Parameters.Speed.GetProfileData(measurement, sampleModel, element);
                            var cells = profileData.Cells;
                            var firstValidCellIndex = profileData.FirstValidCellIndex;
                            var validCellCount = profileData.ValidCellCount;

                            // The valid range is inclusive: first index 2 with 5 valid cells gives
                            // last index 6, covering cells 2 to 6; a count of 0 makes last less
                            // than first, so nothing is added.
                            var lastValidCellIndex = firstValidCellIndex + validCellCount - 1;

                            if (cellNumber < cells.Count && cellNumber >= firstValidCellIndex && cellNumber <= lastValidCellIndex)
                            {
                                speedData.Add(cells[cellNumber]);
                            }
                        }
                    }
                }
            }

            // DefaultIfEmpty(0) avoids the exception Average throws on an empty sequence;
            // Convert.ToInt32 rounds to nearest with ties to even, so counts 250 and 251 average
            // 250.5 and become 250.
            var meanTotalNumberOfSamplesPerTransect = Convert.ToInt32(allSamples.DefaultIfEmpty(0).Average());
            // NaN defaults keep Average and Max from throwing when no depth or speed value was
            // collected, and the empty case shows up as NaN in the formatted text.
            var meanDepthValue = depthData.DefaultIfEmpty(double.NaN).Average();
            var maxDepthValue = depthData.DefaultIfEmpty(double.NaN).Max();
            var maximumSpeedSummary = speedData.DefaultIfEmpty(double.NaN).Max();

            resultsPropertyBag.SetString("Mean Samples Per Transect", meanTotalNumberOfSamplesPerTransect.ToString(CultureInfo.CurrentCulture));
            // These values go through Format alone, so no display-unit conversion happens here,
            // unlike the ConvertToDisplayUnitAndFormat calls above.
            resultsPropertyBag.SetString("Maximum Speed", WaterSpeed.Format(maximumSpeedSummary).ToString(CultureInfo.CurrentCulture));
            resultsPropertyBag.SetString("Mean Depth", Depth.Format(meanDepthValue).ToString(CultureInfo.CurrentCulture));
            resultsPropertyBag.SetString("Maximum Depth", Depth.Format(maxDepthValue).ToString(CultureInfo.CurrentCulture));

            return resultsPropertyBag;
        }

        /// <summary>
        /// Builds one row per enabled summary item, in list order, holding that transect's timing,
        /// geometry, speeds and discharge parts.
        /// </summary>
        private static Collection<PropertyBag> AddMeasurementResultsSummary(MovingBoatDataSessionModel session)
        {
            var measurements = new Collection<PropertyBag>();

            var sessionSummaryItems = session.SessionSummary.SessionSummaryItems
                .Where(ss => ss.Measurement != null && ss.Measurement.IsEnabledInSessionSummary).ToList();

            // The counter gives transects 1-based labels, so the first enabled item is Transect 1
            // whatever its position in the unfiltered list.
            for (var transectCounter = 0; transectCounter < sessionSummaryItems.Count; transectCounter++)
            {
                var propertyBag = new PropertyBag();

                var item = sessionSummaryItems[transectCounter];

                propertyBag.SetString("Transect", (transectCounter + 1).ToString(CultureInfo.CurrentCulture));
                propertyBag.SetString("File Name", item.AdcpMeasurementName);
                propertyBag.SetString("Start Edge", item.Measurement.TransectSetup.EdgeConfiguration.StartEdge.Translate());
                // Start time uses the invariant culture with seconds, matching the fixed date
                // format of the summary section.
                propertyBag.SetString("Start Time", item.StartTimeInDisplayTimeZone.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                // Duration is converted with its type's default ToString, without an explicit
                // culture.
                propertyBag.SetString("Duration", item.AdcpMeasurementSummary.Duration.ToString());
                propertyBag.SetString("Track", Distance.ConvertToDisplayUnitAndFormat(item.AdcpMeasurementSummary.TrackDistance).ToString(CultureInfo.CurrentCulture));
                propertyBag.SetString("DMG", Distance.ConvertToDisplayUnitAndFormat(item.AdcpMeasurementSummary.Dmg).ToString(CultureInfo.CurrentCulture));
                propertyBag.SetString("Width", Distance.ConvertToDisplayUnitAndFormat(item.AdcpMeasurementSummary.Width).ToString(CultureInfo.CurrentCulture));
                propertyBag.SetString("Area", Area.ConvertToDisplayUnitAndFormat(item.AdcpMeasurementSummary.Area).ToString(CultureInfo.CurrentCulture));
                propertyBag.SetString("Boat Speed", WaterSpeed.ConvertToDisplayUnitAndFormat(item.AdcpMeasurementSummary.BoatSpeed).ToString(CultureInfo.CurrentCulture));
                propertyBag.SetString("Mean Speed", WaterSpeed.ConvertToDisplayUnitAndFormat(item.AdcpMeasurementSummary.MeanSpeed).ToString(CultureInfo.CurrentCulture));
                propertyBag.SetString("Left Q", Discharge.ConvertToDisplayUnitAndFormat(item.AdcpMeasurementSummary.LeftDischarge).ToString(CultureInfo.CurrentCulture));
                propertyBag.SetString("Right Q", Discharge.ConvertToDisplayUnitAndFormat(item.AdcpMeasurementSummary.RightDischarge).ToString(CultureInfo.CurrentCulture));
                propertyBag.SetString("Top Q", Discharge.ConvertToDisplayUnitAndFormat(item.AdcpMeasurementSummary.TopDischarge).ToString(CultureInfo.CurrentCulture));
                propertyBag.SetString("Middle Q", Discharge.ConvertToDisplayUnitAndFormat(item.AdcpMeasurementSummary.MiddleDischarge).ToString(CultureInfo.CurrentCulture));
                propertyBag.SetString("Bottom Q", Discharge.ConvertToDisplayUnitAndFormat(item.AdcpMeasurementSummary.BottomDischarge).ToString(CultureInfo.CurrentCulture));
                // Rows report the uncorrected and moving-bed corrected totals separately, whereas
                // Discharge Results shows a single Total Q chosen between them.
                propertyBag.SetString("Total Q", Discharge.ConvertToDisplayUnitAndFormat(item.AdcpMeasurementSummary.TotalDischarge).ToString(CultureInfo.CurrentCulture));
                propertyBag.SetString("Moving Bed Corrected Q", Discharge.ConvertToDisplayUnitAndFormat(item.AdcpMeasurementSummary.TotalDischargeCorrected).ToString(CultureInfo.CurrentCulture));
                propertyBag.SetString("Percent Measured", FractionPercent.ConvertToDisplayUnitAndFormat(item.AdcpMeasurementSummary.FractionMeasured).ToString(CultureInfo.CurrentCulture));

                measurements.Add(propertyBag);
            }

            return measurements;
        }
    }
}
