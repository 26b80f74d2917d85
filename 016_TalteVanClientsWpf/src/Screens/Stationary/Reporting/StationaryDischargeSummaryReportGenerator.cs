/*
 * Builds a printable discharge summary for a stationary measurement session as a BasicReport. It
 * adds, in order: a title and date, site, system and configuration tables, a discharge results
 * table aggregated over the stations marked for use, ISO and statistical uncertainty, gauge height
 * records, an optional display-units table, a per-station table, comments, and system test and
 * compass calibration sections. GenerateReport appends everything in call order, so the order of
 * the Add calls is the order in the report. One array of used stations drives the aggregates, the
 * gauge records and the station rows. GetAverage is the mean used for temperature and gauge
 * height; it skips NaN and infinite values.
 */
using System;
using System.Globalization;
using System.Linq;
using TalteVan.AppLogic.Screens.Stationary.DataSession;
using TalteVan.AppLogic.Screens.Stationary.Reporting;
using TalteVan.Clients.Wpf.Tools.PrintableReports;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Framework.Reports;
using TalteVan.Localization;
using TalteVan.Units;

namespace TalteVan.Clients.Wpf.Screens.Stationary.Reporting
{
    /// <summary>
    /// Static so GenerateReport can be called as an extension method on a
    /// StationaryDataSessionModel.
    /// </summary>
    public static class StationaryDischargeSummaryReportGenerator
    {
        /// <summary>
        /// The showUnitsInSeparateTable flag switches between two layouts. When it is false, unit
        /// names are attached to values and column headers. When it is true, they are left off and
        /// a "display units" table lists the unit of each measurement.
        /// </summary>
        public static BasicReport GenerateReport(this StationaryDataSessionModel session, bool showUnitsInSeparateTable)
        {
            // Uncertainty values go through the same unit-name switch as other values, using the
            // FractionPercent measurement.
            string formatPercent(double value)
            {
                return formatValueWithUnits(Measurements.FractionPercent, value);
            }

            // Captures showUnitsInSeparateTable from the enclosing method. When units are listed
            // in their own table, only the converted number is printed; otherwise the unit name is
            // appended.
            string formatValueWithUnits(Measurement measurement, double value)
            {
                if (!showUnitsInSeparateTable)
                    return measurement.ConvertToDisplayUnitAndFormatWithUnitName(value);

                return measurement.ConvertToDisplayUnitAndFormat(value);
            }

            var report = new BasicReport();
            var rawSession = session.RawSession;
            var stationarySetup = session.StationarySetup;

            report.AddText(Lang.MovingBoat_SummaryReport_Title, true, false, true);
            // The completion time is converted to display time and then formatted with the
            // invariant culture and a fixed yyyy-MM-dd pattern, so the date does not follow the
            // user's culture settings.
            report.AddText(Lang.Common_DateMeasured + ": " + rawSession.ToDisplayTime(rawSession.Properties.DataCollectionCompletionTime).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo), false, false, false);

            // Tables added to a section until the next AddColumnsSection call are grouped
            // together, each with a weight of 1.0.
            var section = report.AddColumnsSection();

            var siteInformation = stationarySetup.SiteInformation;
            var table = section.AddTable(new BasicTable(false), 1.0);
            table.AddTitle(Lang.Common_SiteInformation);
            table.AddNameValueRow(Lang.Common_SiteName, siteInformation.SiteName);
            table.AddNameValueRow(Lang.Common_StationNumber, siteInformation.StationNumber);
            table.AddNameValueRow(Lang.Common_Location, siteInformation.Location);

            table = section.AddTable(new BasicTable(false), 1.0);
            table.AddTitle(Lang.Common_MeasurementInformation);
            table.AddNameValueRow(Lang.Common_Operator, siteInformation.Operator);
            table.AddNameValueRow(Lang.Common_Vessel, siteInformation.Vessel);
            table.AddNameValueRow(Lang.Common_MeasurementNumber, siteInformation.MeasurementNumber);

            section = report.AddColumnsSection();
            var systemInformation = stationarySetup.SystemInformation;
            table = section.AddTable(new BasicTable(false), 1.0);
            table.AddTitle(Lang.Common_SystemInformation);
            table.AddNameValueRow(Lang.Common_Instrument, systemInformation.InstrumentSubType);
            table.AddNameValueRow(Lang.Common_SerialNumber, systemInformation.SerialNumber);
            table.AddNameValueRow(Lang.Common_FirmwareVersion, systemInformation.InstrumentVersionText);
            table.AddNameValueRow(Lang.Common_SoftwareVersion, stationarySetup.SoftwareInformation.DataCollectionSoftwareVersion);

            var systemConfiguration = stationarySetup.SystemConfiguration;
            table = section.AddTable(new BasicTable(false), 1.0);
            table.AddTitle(Lang.Common_SystemConfiguration);
            // The configuration tables pass !showUnitsInSeparateTable as the last argument,
            // following the same switch as formatValueWithUnits.
            table.AddNameValueRow(Lang.Common_TaglineAzimuth, Measurements.Angle, systemConfiguration.TaglineAzimuth, !showUnitsInSeparateTable);
            table.AddNameValueRow(Lang.Measurements_Salinity, Measurements.Salinity, systemConfiguration.Salinity, !showUnitsInSeparateTable);
            table.AddNameValueRow(Lang.Common_TemperatureOverride, Measurements.Temperature, systemConfiguration.TemperatureOverride, !showUnitsInSeparateTable);
            table.AddNameValueRow(Lang.Common_SoundSpeedOverride, Measurements.SoundSpeed, systemConfiguration.SoundSpeedOverride, !showUnitsInSeparateTable);
            table.AddNameValueRow(Lang.Common_DischargeMethod, systemConfiguration.DischargeMethod.Translate());
            table.AddNameValueRow(Lang.Common_TrackReference, systemConfiguration.TrackReference.Translate());
            table.AddNameValueRow(Lang.Common_DepthReference, systemConfiguration.DepthReference.Translate());

            var qualityConfiguration = stationarySetup.QualityConfiguration;
            table = section.AddTable(new BasicTable(false), 1.0);
            table.AddTitle(Lang.Common_QualityConfiguration);
            table.AddNameValueRow(Lang.Common_RatedDischarge, Measurements.Discharge, qualityConfiguration.RatedDischarge, !showUnitsInSeparateTable);
            table.AddNameValueRow(Lang.Common_MeasurementQualityType, qualityConfiguration.MeasurementQualityType.Translate());
            table.AddNameValueRow(Lang.Common_WaterIndependentTemperature, Measurements.Temperature, qualityConfiguration.WaterIndependentTemperature, !showUnitsInSeparateTable);

            // This section holds the discharge results table, if any station is used, followed by
            // the uncertainty and supplemental-data tables.
            section = report.AddColumnsSection();

            // Despite its name, lastStation holds every station with UseStation set, in session
            // order. The aggregates, gauge records and station rows below all iterate this array.
            var lastStation = session.Stations.Where(st => st.UseStation).ToArray();
            // This is null when no station is used. In that case the discharge results table is
            // skipped, but the rest of the report is still built.
            var lastUseStation = lastStation.LastOrDefault(st => st.UseStation);
            if (lastUseStation != null)
            {
                // TotalDischarge is read only from the last used station's results, not summed
                // over stations.
                var results = lastUseStation.CalculationsResultsData.StationMeasurementResults;
                var sumTemperature = 0.0;
                var countTemperature = 0;
                var sumDischargeMovingBoat = 0.0;
                var sumDischargeAdcpMethod = 0.0;
                var sumDepth = 0.0;
                var countDepth = 0;
                // Starts at double.MinValue so that the first station with cells sets the maximum.
                // If no station has cells, this starting value is what the table receives.
                var maxMeanVelocity = double.MinValue;


                for (var i = 0; i < lastStation.Length; i++)
                {
                    // NaN temperatures are left out of both the sum and the count. With none left,
                    // the mean later is 0 / 0, which is NaN.
                    if (!double.IsNaN(lastStation[i].CalculationsResultsData.StationRiverSample.Sensors.Temperature))
                    {
                        sumTemperature += lastStation[i].CalculationsResultsData.StationRiverSample.Sensors.Temperature;
                        countTemperature += 1;
                    }
                    // A station adds to the two sums only when both its discharge and its area are
                    // numbers. This keeps the two sums over the same stations, so their ratio is
                    // consistent.
                    if (!double.IsNaN(lastStation[i].CalculationsResultsData.StationMeasurementResults.StationDischarge) &&
                    !double.IsNaN(lastStation[i].CalculationsResultsData.StationRiverMoving.PResult.Discharge.AreaInM3))
                    {
                        sumDischargeMovingBoat += lastStation[i].CalculationsResultsData.StationMeasurementResults.StationDischarge;
                        sumDischargeAdcpMethod += lastStation[i].CalculationsResultsData.StationRiverMoving.PResult.Discharge.AreaInM3;
                    }
                    // Only stations with at least one cell contribute to the maximum velocity.
                    if (lastStation[i].CalculationsResultsData.StationRiverMoving.PResult.NumberOfCells > 0)
                    {
                        var normalVelocity = lastStation[i].CalculationsResultsData.StationRiverMoving.PResult.NormalVelocity;
                        var adjustedNormalVelocity = new double[normalVelocity.Length];
                        for (int j = 0; j < normalVelocity.Length; j++)
                        {
                            // Each cell's normal velocity is scaled by the station's correction
                            // factor. For example, 0.80 × 0.95 gives 0.76.
                            adjustedNormalVelocity[j] = normalVelocity[j] *
                                lastStation[i].Station.VelocityCorrectionFactor;
                        }

                        // Compares the maximum of the scaled cells, not the raw ones, against the
                        // running maximum.
                        if (adjustedNormalVelocity.Max() > maxMeanVelocity)
                        {
                            maxMeanVelocity = adjustedNormalVelocity.Max();
                        }
                    }
                    // As with temperature, NaN depths are excluded, and with none left the mean
                    // depth is NaN.
                    if (!double.IsNaN(lastStation[i].CalculationsResultsData.StationMeasurementResults.StationDepth))
                    {
                        sumDepth += lastStation[i].CalculationsResultsData.StationMeasurementResults.StationDepth;
                        countDepth += 1;
                    }
                }

                // Unlike the configuration tables, every row here passes false as the last
                // argument, whatever the value of showUnitsInSeparateTable.
                table = section.AddTable(new BasicTable(false), 1.0);
                table.AddTitle(Lang.Common_DischargeResults);
                // Because lastStation already contains only used stations, TakeWhile keeps all of
                // them. The result is the sum of every used station's area.
                table.AddNameValueRow(Lang.Parameters_Summary_Area, Measurements.Area,
                lastStation.TakeWhile(s => s.UseStation).Sum(s => s.CalculationsResultsData.StationRiverMoving.PResult.Discharge.AreaInM3), false);
                table.AddNameValueRow(Lang.Parameters_Summary_MeanDepth, Measurements.Depth,
                sumDepth / countDepth, false);
                // Mean speed is the summed discharge divided by the summed area, over the stations
                // counted at the loop. For example, 12 m³/s over 30 m² gives 0.4 m/s.
                table.AddNameValueRow(Lang.Parameters_Summary_MeanSpeed, Measurements.WaterSpeed,
                sumDischargeMovingBoat / sumDischargeAdcpMethod, false);
                // Width is the distance from the first used station's start location to the last
                // used station's end location. Math.Abs makes it positive in either direction:
                // start 2.0 and end 47.5, or the reverse, both give 45.5.
                table.AddNameValueRow(Lang.Parameters_Summary_Width, Measurements.Distance,
                Math.Abs(lastUseStation.CalculationsResultsData.StationSetup.EndLocation - lastStation[0].CalculationsResultsData.StationSetup.StartLocation), false);
                table.AddNameValueRow(Lang.Parameters_Summary_TotalDischarge, Measurements.Discharge,
                results.TotalDischarge, false);
                table.AddNameValueRow(Lang.Parameters_Summary_MaxDepth, Measurements.Depth,
                lastStation.Max(s => s.CalculationsResultsData.StationMeasurementResults.StationDepth), false);
                table.AddNameValueRow(Lang.Parameters_Summary_MaxSpeed, Measurements.WaterSpeed,
                maxMeanVelocity, false);
                // Average over nullable doubles ignores stations whose StationRiverMoving is null,
                // and .Value unwraps the result.
                table.AddNameValueRow(Lang.Parameters_Stationary_MeanFlowAngle, Measurements.Angle,
                lastStation.TakeWhile(s => s.UseStation).Average(s =>
                s.CalculationsResultsData.StationRiverMoving?.PResult.AccumulatedDischarge.MeanFlowAngleInDeg).Value, false);
                table.AddNameValueRow(Lang.Common_RatedDischarge, Measurements.Discharge,
                stationarySetup.QualityConfiguration.RatedDischarge, false);

                // The percent difference is computed in percent and then divided by 100 to give a
                // fraction for FractionPercent. A total of 105 against a rated 100 gives 5, then
                // 0.05. A rated discharge of zero gives an infinite or NaN value, not an
                // exception.
                double dispDifferenceQ = 100.0 * (results.TotalDischarge - stationarySetup.QualityConfiguration.RatedDischarge) / stationarySetup.QualityConfiguration.RatedDischarge;
                table.AddNameValueRow(Lang.Parameters_Stationary_PercentDifferenceQ, Measurements.FractionPercent, dispDifferenceQ / 100, false);

                table.AddNameValueRow(Lang.Common_WaterIndependentTemperature, Measurements.Temperature,
                qualityConfiguration.WaterIndependentTemperature, false);

                // As noted above, this is NaN when no used station has a temperature.
                table.AddNameValueRow(Lang.Common_MeanWaterTemperature, Measurements.Temperature,
                sumTemperature / countTemperature, false);
                // Stations with a blank (NaN) gauge height are left out of the mean; with none
                // given it is NaN.
                table.AddNameValueRow(Lang.Common_Stationary_MeanWeightedGaugeHeight, Measurements.Distance,
                GetAverage(lastStation.Select(s => s.Station.GaugeHeight)), false);
            }

            //Calculate uncertainties
            var isoUncertainty = IsoUncertaintyCalculations.Calculate(session);
            // Both uncertainty sets are computed from the whole session, including when no station
            // is used.
            var statUncertainty = StatisticalUncertaintyCalculations.Calculate(session);

            // Three columns: the category, then the ISO value and the statistical value for each
            // component. The cells are formatted by formatPercent, so they follow the unit-name
            // switch.
            table = section.AddTable(new BasicTable(3, false), 1.0);
            table.AddTitle(Lang.Common_DischargeUncertainty);
            table.AddRow(new[] { Lang.Stationary_DischargeReport_Uncertainty_Category, Lang.Stationary_DischargeReport_Uncertainty_Iso, Lang.Stationary_DischargeReport_Uncertainty_Statistical }, BasicTableRowType.Headers);
            table.AddRow(new[] { Lang.Stationary_DischargeReport_Uncertainty_Depth, formatPercent(isoUncertainty.Depth), formatPercent(statUncertainty.Depth) }, BasicTableRowType.Values);
            table.AddRow(new[] { Lang.Stationary_DischargeReport_Uncertainty_Velocity, formatPercent(isoUncertainty.Velocity), formatPercent(statUncertainty.Velocity) }, BasicTableRowType.Values);
            table.AddRow(new[] { Lang.Stationary_DischargeReport_Uncertainty_Width, formatPercent(isoUncertainty.Width), formatPercent(statUncertainty.Width) }, BasicTableRowType.Values);
            table.AddRow(new[] { Lang.Stationary_DischargeReport_Uncertainty_NumberOfCells, formatPercent(isoUncertainty.NumberOfCells), formatPercent(statUncertainty.NumberOfCells) }, BasicTableRowType.Values);
            table.AddRow(new[] { Lang.Stationary_DischargeReport_Uncertainty_NumberOfStations, formatPercent(isoUncertainty.NumberOfStations), formatPercent(statUncertainty.NumberOfStations) }, BasicTableRowType.Values);
            table.AddRow(new[] { Lang.Stationary_DischargeReport_Uncertainty_Instrument, formatPercent(isoUncertainty.Instrument), formatPercent(statUncertainty.Instrument) }, BasicTableRowType.Values);
            table.AddRow(new[] { Lang.Stationary_DischargeReport_Uncertainty_Overall, formatPercent(isoUncertainty.Overall), formatPercent(statUncertainty.Overall) }, BasicTableRowType.Values);

            // The gauge height headers always carry the depth unit abbreviation, even when units
            // are listed separately. The cells use the Distance measurement.
            table = section.AddTable(new BasicTable(4, false), 1.0);
            table.AddTitle(Lang.Common_SupplementalData);
            table.AddRow(new[]
            {
                Lang.Common_RecordNumber,
                Lang.Common_GaugeHeightObservationTime,
                Lang.Common_ObservedGaugeHeight + " (" + Measurements.Depth.DisplayUnit.Abbreviation + ")",
                Lang.Common_AuxillaryGaugeHeight + " (" + Measurements.Depth.DisplayUnit.Abbreviation + ")",
            },
            BasicTableRowType.Headers);

            // Counts written rows only, so record numbers stay consecutive when stations are
            // skipped. For example, if only the first and third stations have gauge readings, they
            // become records 1 and 2.
            int recordNumber = 1;
            for (int i = 0; i < lastStation.Length; i++)
            {
                var station = (lastStation[i].Station);
                if (station != null)
                {
                    DateTime gh_ts = station.GaugeHeightObservationTime;
                    double gh = (station.GaugeHeight);
                    double gh_aux = (station.AuxiliaryGaugeHeight);
                    // A row is written only when either gauge height is non-zero. NaN fails both
                    // comparisons, so a station with NaN or zero in both readings is left out.
                    if (Math.Abs(gh) > 0.0 || Math.Abs(gh_aux) > 0.0)
                    {
                        table.AddRow(new[]
                        {
                            recordNumber.ToString(),
                            UnitsUtilities.ConvertUtcTimeToDisplayTime(gh_ts, rawSession.Properties.DataCollectionLocalTimeUtcOffset).ToString("HH:mm:ss"),
                            Measurements.Distance.ConvertToDisplayUnitAndFormat(gh),
                            Measurements.Distance.ConvertToDisplayUnitAndFormat(gh_aux)
                        },
                            BasicTableRowType.Values);
                        recordNumber += 1;
                    }
                }
            }

            // This table exists only in separate-units mode. It replaces the unit suffixes left
            // off the headers and values.
            if (showUnitsInSeparateTable)
            {
                table = section.AddTable(new BasicTable(false), 1.0);
                table.AddTitle(Lang.Common_DisplayUnits);
                foreach (var m in Measurements.AllMeasurements)
                {
                    // Six measurements are not listed: Amplitude, Counts, FractionPercent,
                    // FractionDecimal, GpsPosition and TimeSpan.
                    if (m == Measurements.Amplitude)
                        continue;
                    if (m == Measurements.Counts)
                        continue;
                    if (m == Measurements.FractionPercent)
                        continue;
                    if (m == Measurements.FractionDecimal)
                        continue;
                    if (m == Measurements.GpsPosition)
                        continue;
                    if (m == Measurements.TimeSpan)
                        continue;
                    // Time has no unit abbreviation, so its row shows the display time zone name
                    // derived from the session's UTC offset.
                    if (m == Measurements.Time)
                        table.AddNameValueRow(m.Name, UnitsUtilities.GetDisplayTimeZoneName((rawSession).Properties.DataCollectionLocalTimeUtcOffset, true));
                    else
                        table.AddNameValueRow(m.Name, m.DisplayUnit.Abbreviation);
                }
            }

            // The 11 headers set the column count of the stations table. Each row array below must
            // list its cells in the same order. Unit suffixes are appended only when units are not
            // in their own table.
            var headers = new[]
            {
                "#",
                Lang.Common_Time + (showUnitsInSeparateTable ? "" : " (" + UnitsUtilities.GetDisplayTimeZoneName(rawSession.Properties.DataCollectionLocalTimeUtcOffset, true) + ")"),
                Lang.Common_Stationary_Location + (showUnitsInSeparateTable ? "" : " (" + Measurements.Distance.DisplayUnit.Abbreviation + ")"),
                Lang.Common_Stationary_StationType,
                Lang.Parameters_System_Temperature + (showUnitsInSeparateTable ? "" : " (" + Measurements.Temperature.DisplayUnit.Abbreviation + ")"),
                Lang.Parameters_Stationary_Depth  + (showUnitsInSeparateTable ? "" : " (" + Measurements.Depth.DisplayUnit.Abbreviation + ")"),
                Lang.Parameters_Stationary_MeanFlowAngle  + (showUnitsInSeparateTable ? "" : " (" + Measurements.Angle.DisplayUnit.Abbreviation + ")"),
                Lang.Stationary_StationMeanVelocity + (showUnitsInSeparateTable ? "" : " (" + Measurements.WaterSpeed.DisplayUnit.Abbreviation + ")"),
                Lang.Parameters_Summary_Area + (showUnitsInSeparateTable ? "" : " (" + Measurements.Area.DisplayUnit.Abbreviation + ")"),
                Lang.Parameters_Summary_Discharge + (showUnitsInSeparateTable ? "" : " (" + Measurements.Discharge.DisplayUnit.Abbreviation + ")"),
                Lang.Stationary_PercentDischarge,
            };

            // The stations table is added directly to the report, not to a columns section.
            table = report.AddTable(new BasicTable(headers.Length, true));
            table.AddTitle(Lang.Common_Stations);
            table.AddRow(headers, BasicTableRowType.Headers);

            // With no displayed sample of a used station the total is NaN, and so is each percentage.
            var totalDischarge = (session.DisplayHelperAdcpMeasurement.DisplayData.Measurement.Samples
                .Where(s => s.StationaryStation.UseStation).LastOrDefault()?.StationaryStation.CalculationsResultsData.StationMeasurementResults.TotalDischarge) ?? double.NaN;
            // Writes one row for each used station, in the same order as lastStation.
            for (int i = 0; i < lastStation.Length; i++)
            {
                var station = lastStation[i];
                var data = station.CalculationsHelperData.Samples;
                // This is the time of the station's last sample, or null when it has none. In that
                // case ?. leaves the time cell null.
                var stationTime = station.CalculationsHelperData.Samples.Select(s => (DateTime?)s.SampleTime).LastOrDefault();
                // Temperature is the mean of the station's sample temperatures, without NaN or
                // infinite values. The flow angle is NaN when StationRiverMoving is null. The
                // percent column is the station's discharge divided by the total above: 3 / 60
                // gives 0.05, passed to FractionPercent.
                table.AddRow(new[]
                {
                    station.Station.StationNumber.ToString(CultureInfo.InvariantCulture),
                    (stationTime == null ? (DateTime?)null : UnitsUtilities.ConvertUtcTimeToDisplayTime(stationTime.Value, rawSession.Properties.DataCollectionLocalTimeUtcOffset))?.ToString("HH:mm:ss"),
                    Measurements.Distance.ConvertToDisplayUnitAndFormat(station.Station.Location),
                    station.Station.StationType.Translate(),
                    Measurements.Temperature.ConvertToDisplayUnitAndFormat(GetAverage(data.Select(s => s.Sensors.Temperature))),
                    Measurements.Depth.ConvertToDisplayUnitAndFormat(station.CalculationsResultsData.StationMeasurementResults.StationDepth),
                    Measurements.Angle.ConvertToDisplayUnitAndFormat((station.CalculationsResultsData.StationRiverMoving != null ? station.CalculationsResultsData.StationRiverMoving.PResult.AccumulatedDischarge.MeanFlowAngleInDeg :
                    double.NaN)),
                    Measurements.WaterSpeed.ConvertToDisplayUnitAndFormat(station.CalculationsResultsData.StationMeasurementResults.StationMeanSpeed),
                    Measurements.Area.ConvertToDisplayUnitAndFormat(station.CalculationsResultsData.StationRiverMoving.PResult.Discharge.AreaInM3),
                    Measurements.Discharge.ConvertToDisplayUnitAndFormat(station.CalculationsResultsData.StationMeasurementResults.StationDischarge),
                    Measurements.FractionPercent.ConvertToDisplayUnitAndFormat((station.CalculationsResultsData.StationMeasurementResults.StationDischarge / totalDischarge)),
                },
                BasicTableRowType.Values
                );
            }

            section = report.AddColumnsSection();
            table = section.AddTable(new BasicTable(1, false), 1.0);
            table.AddTitle(Lang.Common_Comments);
            // The site comments go into a single-column table of their own.
            table.AddTextRow(session.StationarySetup.SiteInformation.Comments);

            section = report.AddColumnsSection();

            // The system test result is flattened into name/value pairs using the session's UTC
            // offset, and each pair becomes a row.
            var systemTestSection = session.StationarySetup.SystemTest.GetReportSection(ReportFormat.SingleColumn, (rawSession).Properties.DataCollectionLocalTimeUtcOffset, false);
            table = section.AddTable(new BasicTable(false), 1.0);
            table.AddTitle(Lang.Common_SystemTest);
            foreach (var item in systemTestSection)
                table.AddNameValueRow(item.Name, item.Value);

            // Compass calibration is rendered the same way, and its table sits beside the system
            // test table in the same section.
            var compassSection = session.StationarySetup.CompassCalibration.GetReportSection(ReportFormat.SingleColumn, rawSession.Properties.DataCollectionLocalTimeUtcOffset, "None", false);
            table = section.AddTable(new BasicTable(false), 1.0);
            table.AddTitle(Lang.Common_CompassCalibration);
            foreach (var item in compassSection)
                table.AddNameValueRow(item.Name, item.Value);

            return report;
        }

        /// <summary>
        /// Leaves out NaN and both infinities before averaging. For example, {2, NaN, 4} gives 3.
        /// An empty or all-invalid input returns NaN instead of letting Average throw on an empty
        /// sequence.
        /// </summary>
        private static double GetAverage(System.Collections.Generic.IEnumerable<double> data)
        {
            var filteredData = data.Where(v => !(double.IsNaN(v) || double.IsInfinity(v))).ToArray();
            return filteredData.Any() ? filteredData.Average() : double.NaN;
        }
    }
}
