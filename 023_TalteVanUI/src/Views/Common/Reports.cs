/*
 * Builds the localized text rows that report views show for a measurement data file: a per-station
 * table, a summary of the whole file, a review of one station and a review of one point
 * measurement. Each method reads values already held on DataFile, Station and PointMeasurement
 * objects and their Calculations, formats each one through the Measurements display helpers, and
 * pairs it with a Lang label. The data collection mode picks the layout: discharge mode reports
 * the X velocity and discharge figures, while any other mode reports X, Y and, where present, Z
 * components. GetStationReviewData reuses GetPointMeasurementReviewData for non-discharge
 * stations, so those rows match the point review exactly. Nothing is kept between calls.
 */
namespace TalteVan.UI.Views.Common
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Framework;
    using Framework.Configuration;
    using Framework.Data;
    using Framework.Data.Calculations;
    using Framework.Data.Probe;
    using Framework.Utilities;
    using Localization;
    using Units;
    using Units.MeasurementTypeImplementations;

    /// <summary>
    /// Each method builds and returns a new list, and the class holds no fields, so calls do not
    /// affect one another.
    /// </summary>
    public static class Reports
    {
        #region Station Table

        /// <summary>
        /// Returns a header row followed by one row per reported station, each row a string array.
        /// In discharge mode both header and data rows have 17 cells. In other modes both have 10.
        /// </summary>
        public static IList<string[]> GetStationsTable(DataFile dataFile)
        {
            var res = new List<string[]>();

            if (dataFile.Configuration.DataCollectionMode == DataCollectionMode.Discharge)
            {
                // Cell n of every data row lines up with header cell n only because both arrays
                // list the same fields in the same order. Adding, removing or moving a column
                // means editing both arrays together.
                res.Add(new[]
                {
                    Lang.HH_Reports_Stations_StationNumber,
                    Lang.HH_Reports_Stations_Location,
                    Lang.HH_Reports_Stations_Depth,
                    Lang.HH_Reports_Stations_StationType,
                    Lang.HH_Reports_Stations_VelocityMethod,
                    Lang.HH_Reports_Stations_CorrectionFactor,
                    Lang.HH_Reports_Stations_PanelVelocity,
                    Lang.HH_Reports_Stations_VelocityInVertical,
                    Lang.HH_Reports_Stations_Width,
                    Lang.HH_Reports_Stations_Area,
                    Lang.HH_Reports_Stations_Flow,
                    Lang.HH_Reports_Stations_PercentDischarge,
                    Lang.HH_Reports_Stations_Angle,
                    Lang.HH_Reports_Stations_Tilt,
                    Lang.HH_Reports_Stations_Temperature,
                    Lang.SS_Common_Gps + " - " + Lang.SS_Common_Latitude,
                    Lang.SS_Common_Gps + " - " + Lang.SS_Common_Longitude
                });

                // Station numbers are 1-based positions in dataFile.Stations, written with
                // invariant digits so they do not depend on the current culture.
                for (int i = 0; i < dataFile.Stations.Count; i++)
                {
                    Station s = dataFile.Stations[i];
                    // The percent-discharge cell divides the station's discharge by the file total
                    // before FractionPercent formatting, for example 0.45 / 3.0 = 0.15. The two
                    // GPS cells become empty strings when the station has no fix, so the row keeps
                    // its full width.
                    res.Add(new[]
                    {
                        (i + 1).ToString(NumberFormatInfo.InvariantInfo),
                        s.Location.ConvertToDisplayUnitAndFormat(Measurements.Distance),
                        StationHelper.GetFinalDepth(s).ConvertToDisplayUnitAndFormat(Measurements.Depth),
                        s.StationType.Translate(),
                        s.VelocityMethod.Translate(),
                        s.CorrectionFactor.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.FractionDecimal),
                        s.Calculations.MeanPanelVelocity.X.ConvertToDisplayUnitAndFormat(Measurements.WaterSpeed),
                        s.Calculations.MeanVelocityInVertical.X.ConvertToDisplayUnitAndFormat(Measurements.WaterSpeed),
                        s.Calculations.Width.ConvertToDisplayUnitAndFormat(Measurements.Distance),
                        s.Calculations.Area.ConvertToDisplayUnitAndFormat(Measurements.Area),
                        s.Calculations.Discharge.ConvertToDisplayUnitAndFormat(Measurements.Flow),
                        (s.Calculations.Discharge / dataFile.Calculations.Discharge).ConvertToDisplayUnitAndFormat(
                            Measurements.FractionPercent),
                        s.Calculations.VelocityAngle.ConvertToDisplayUnitAndFormat(Measurements.Angle),
                        s.Calculations.Tilt.ConvertToDisplayUnitAndFormat(Measurements.Angle),
                        s.Calculations.Temperature.ConvertToDisplayUnitAndFormat(Measurements.Temperature),
                        s.Gps == null
                            ? ""
                            : LatitudeLongitudeConverter.NumberToString(s.Gps.Latitude, true, false, LatitudeLongitudeFormat.DegreesDecimalMinutesDirection),
                        s.Gps == null
                            ? ""
                            : LatitudeLongitudeConverter.NumberToString(s.Gps.Longitude, false, false, LatitudeLongitudeFormat.DegreesDecimalMinutesDirection),
                    });
                }
            }
            else
            {
                // Header for non-discharge modes: two location axes, depth, measurement depth,
                // three velocity components and GPS. It must stay in step with the row built
                // below.
                res.Add(new[]
                {
                    Lang.HH_Reports_Stations_StationNumber,
                    Lang.HH_Reports_Stations_LocationX,
                    Lang.HH_Reports_Stations_LocationY,
                    Lang.HH_Reports_Stations_Depth,
                    Lang.HH_Reports_Stations_MeasurementDepth,
                    Lang.HH_Reports_Stations_Velocity + "." + Lang.SS_Common_X,
                    Lang.HH_Reports_Stations_Velocity + "." + Lang.SS_Common_Y,
                    Lang.HH_Reports_Stations_Velocity + "." + Lang.SS_Common_Z,
                    Lang.SS_Common_Gps + " - " + Lang.SS_Common_Latitude,
                    Lang.SS_Common_Gps + " - " + Lang.SS_Common_Longitude
                });

                for (int i = 0; i < dataFile.Stations.Count; i++)
                {
                    Station s = dataFile.Stations[i];

                    // Only the first point measurement of a station is reported. A station with
                    // none is skipped without a row, but the number still comes from its index.
                    // With an empty second station, the rows read "1" and "3".
                    PointMeasurement pm = dataFile.Stations[i].PointMeasurements.FirstOrDefault();
                    if (pm == null)
                    {
                        continue;
                    }

                    // Measurement depth is the point's fractional depth times the station's final
                    // depth, for example 0.6 × 2.0 = 1.2, and is formatted as a depth. The
                    // velocity cells take X, Y and Z from the point's own calculations, not from
                    // the station.
                    res.Add(new[]
                    {
                        (i + 1).ToString(NumberFormatInfo.InvariantInfo),
                        s.Location.ConvertToDisplayUnitAndFormat(Measurements.Distance),
                        s.LocationY.ConvertToDisplayUnitAndFormat(Measurements.Distance),
                        StationHelper.GetFinalDepth(s).ConvertToDisplayUnitAndFormat(Measurements.Depth),
                        (pm.FractionalDepth * StationHelper.GetFinalDepth(s)).ConvertToDisplayUnitAndFormat(Measurements.Depth),
                        pm.Calculations.Velocity.X.ConvertToDisplayUnitAndFormat(Measurements.WaterSpeed),
                        pm.Calculations.Velocity.Y.ConvertToDisplayUnitAndFormat(Measurements.WaterSpeed),
                        pm.Calculations.Velocity.Z.ConvertToDisplayUnitAndFormat(Measurements.WaterSpeed),
                        s.Gps == null
                            ? ""
                            : LatitudeLongitudeConverter.NumberToString(s.Gps.Latitude, true, false, LatitudeLongitudeFormat.DegreesDecimalMinutesDirection),
                        s.Gps == null
                            ? ""
                            : LatitudeLongitudeConverter.NumberToString(s.Gps.Longitude, false, false, LatitudeLongitudeFormat.DegreesDecimalMinutesDirection),
                    });
                }
            }

            return res;
        }

        #endregion

        #region Point Measurement Review

        /// <summary>
        /// Returns label/value rows for one point measurement in a fixed order: numbered warnings,
        /// sample and spike counts, velocity, velocity standard error and SNR, then flow angle,
        /// boundary avoidance, tilt and averaged temperature, probe depth and pressure.
        /// isDischargeMode picks single X-component rows or per-axis rows, so the number of rows
        /// changes with mode and with which values are NaN.
        /// </summary>
        public static IList<KeyValuePair<string, string>> GetPointMeasurementReviewData(PointMeasurement pointMeasurement, bool isDischargeMode)
        {
            var arr = new List<KeyValuePair<string, string>>();
            PointMeasurementCalculations calc = pointMeasurement.Calculations;

            {
                // Warning labels are numbered from 1 in the order the warnings collection yields
                // them. ToList takes a snapshot of the warnings before the loop runs.
                int j = 1;
                foreach (QualityControlWarnings w in calc.Warnings.ToList())
                {
                    arr.Add(Lang.SS_Common_Warning + " " + (j++).ToString(NumberFormatInfo.InvariantInfo), w.Translate());
                }

                arr.Add(Lang.HH_Reports_PointMeasurement_Samples, calc.Samples.ToString(NumberFormatInfo.InvariantInfo));
                // The spike row shows the count and its share of samples rounded to whole percent.
                // For example, 5 spikes in 120 samples gives 100 × 5 / 120 ≈ 4.17, written as "5
                // (4" plus the percent abbreviation and ")". The double cast keeps 5 / 120 from
                // becoming 0 through integer division. Zero samples gives 0 instead of dividing by
                // zero.
                arr.Add(Lang.HH_Reports_PointMeasurement_Spikes,
                    calc.Spikes.ToString(NumberFormatInfo.InvariantInfo) + " (" +
                    (calc.Samples == 0
                        ? 0
                        : (100.0 * (calc.Spikes / (double)calc.Samples))).ToString("F0", NumberFormatInfo.InvariantInfo) +
                    FractionMeasurementType.PercentUnit.Abbreviation + ")");
                // Discharge mode shows only the X component under the plain label. Other modes add
                // axis suffixes and treat a NaN Z as absent, which leaves out the Z row entirely.
                if (isDischargeMode)
                {
                    arr.Add(Lang.HH_Reports_PointMeasurement_Velocity,
                        calc.Velocity.X.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.WaterSpeed));
                }
                else
                {
                    arr.Add(Lang.HH_Reports_PointMeasurement_Velocity + "." + Lang.SS_Common_X,
                        calc.Velocity.X.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.WaterSpeed));
                    arr.Add(Lang.HH_Reports_PointMeasurement_Velocity + "." + Lang.SS_Common_Y,
                        calc.Velocity.Y.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.WaterSpeed));
                    if (!double.IsNaN(calc.Velocity.Z))
                    {
                        arr.Add(Lang.HH_Reports_PointMeasurement_Velocity + "." + Lang.SS_Common_Z,
                            calc.Velocity.Z.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.WaterSpeed));
                    }
                }
                // The standard error rows follow the same mode and NaN-Z rule as the velocity rows
                // just above.
                if (isDischargeMode)
                {
                    arr.Add(Lang.HH_Reports_PointMeasurement_VelocityStandardError,
                        calc.VelocityStandardError.X.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.WaterSpeed));
                }
                else
                {
                    arr.Add(Lang.HH_Reports_PointMeasurement_VelocityStandardError + "." + Lang.SS_Common_X,
                        calc.VelocityStandardError.X.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.WaterSpeed));
                    arr.Add(Lang.HH_Reports_PointMeasurement_VelocityStandardError + "." + Lang.SS_Common_Y,
                        calc.VelocityStandardError.Y.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.WaterSpeed));
                    if (!double.IsNaN(calc.VelocityStandardError.Z))
                    {
                        arr.Add(Lang.HH_Reports_PointMeasurement_VelocityStandardError + "." + Lang.SS_Common_Z,
                            calc.VelocityStandardError.Z.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.WaterSpeed));
                    }
                }
                if (isDischargeMode)
                {
                    // In discharge mode the SNR is the mean of beams 0 and 1, for example (20 +
                    // 24) / 2 = 22.
                    arr.Add(Lang.HH_Reports_PointMeasurement_Snr,
                        ((calc.Snr.Beam0 + calc.Snr.Beam1) / 2.0).ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Snr));
                }
                else
                {
                    // Other modes list up to three beams by index 0–2 and skip any beam whose SNR
                    // is NaN. Labels are 1-based, so valid beams 0 and 1 with a NaN beam 2 give
                    // rows "Snr.1" and "Snr.2".
                    for (int i = 0; i < 3; ++i)
                    {
                        if (!double.IsNaN(calc.Snr.GetItem(i)))
                        {
                            arr.Add(Lang.HH_Reports_PointMeasurement_Snr + "." + (i + 1).ToString(NumberFormatInfo.InvariantInfo),
                                calc.Snr.GetItem(i).ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Snr));
                        }
                    }
                }
                
                arr.Add(Lang.HH_Reports_PointMeasurement_FlowAngle,
                    calc.FlowAngle.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Angle));
                arr.Add(Lang.HH_Reports_PointMeasurement_Boundary, calc.BoundaryAvoidance.Translate());
                arr.Add(Lang.HH_Reports_PointMeasurement_Tilt, calc.Tilt.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Angle));
                // Temperature, probe depth and pressure are averages taken from the point's
                // SampleStatistics rather than from its Calculations.
                arr.Add(Lang.HH_Reports_PointMeasurement_Temperature,
                    pointMeasurement.SampleStatistics.Temperature.Average.ConvertToDisplayUnitAndFormatWithUnitName(
                        Measurements.Temperature));
                arr.Add(Lang.HH_Reports_PointMeasurement_ProbeDepth,
                    pointMeasurement.SampleStatistics.ProbeDepth.Average.ConvertToDisplayUnitAndFormatWithUnitName(
                        Measurements.Depth));
                arr.Add(Lang.HH_Reports_PointMeasurement_Pressure,
                    pointMeasurement.SampleStatistics.Pressure.Average.ConvertToDisplayUnitAndFormatWithUnitName(
                        Measurements.Pressure));
                return arr;
            }
        }

        #endregion

        #region Data File Summary

        /// <summary>
        /// Returns label/value rows summarizing the whole data file. Start time, warnings,
        /// mode-specific results and the averaged GPS position are always included. full adds file
        /// type, site name and number, operator, end time, station count and comment around the
        /// start time.
        /// </summary>
        public static IList<KeyValuePair<string, string>> GetDataFileSummary(DataFile dataFile, bool full)
        {
            var arr = new List<KeyValuePair<string, string>>();

            if (full)
            {
                arr.Add(Lang.HH_DataFileReview_FileType, dataFile.Configuration.DataCollectionMode.Translate());
                arr.Add(Lang.HH_DataFileReview_SiteName, dataFile.Properties.SiteName);
                arr.Add(Lang.HH_DataFileReview_SiteNumber, dataFile.Properties.SiteNumber);
                arr.Add(Lang.HH_DataFileReview_Operator, dataFile.Properties.Operator);
            }

            // The stored start time is converted with UtcToLocalTime and then written in an
            // invariant "yyyy-MM-dd HH:mm" pattern, so the digits do not depend on culture and the
            // time is shown to the minute.
            arr.Add(Lang.HH_DataFileReview_StartTime,
                dataFile.Properties.StartTime.UtcToLocalTime().ToString("yyyy-MM-dd HH:mm",
                    DateTimeFormatInfo.InvariantInfo));
            if (full)
            {
                arr.Add(Lang.HH_DataFileReview_EndTime,
                    dataFile.Properties.EndTime.UtcToLocalTime().ToString("yyyy-MM-dd HH:mm", DateTimeFormatInfo.InvariantInfo));
                arr.Add(Lang.HH_DataFileReview_NumberOfStations, dataFile.Stations.Count.ToString(NumberFormatInfo.InvariantInfo));
                arr.Add(Lang.HH_DataFileReview_Comment, dataFile.Properties.Comment);
            }

            {
                DataFileCalculations calc = dataFile.Calculations;

                int j = 1;
                // File-level warnings are numbered from 1, like the point and station reviews,
                // from a snapshot of the collection.
                foreach (QualityControlWarnings w in calc.Warnings.ToList())
                {
                    arr.Add(Lang.SS_Common_Warning + " " + (j++).ToString(NumberFormatInfo.InvariantInfo), w.Translate());
                }

                // The discharge branch reports discharge, rated discharge, cross-section geometry,
                // SNR, temperature, velocity statistics, gauge heights and, when configured,
                // uncertainty.
                if (dataFile.Configuration.DataCollectionMode == DataCollectionMode.Discharge)
                {
                    arr.Add(Lang.HH_DataFileReview_Discharge, calc.Discharge.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Flow));
                    arr.Add(Lang.HH_DataFileReview_Discharge, calc.Discharge.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Flow));
                    arr.Add(Lang.HH_DataFileReview_RatedDischarge, calc.RatedDischarge.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Flow));
                    arr.Add(Lang.HH_DataFileReview_Width, calc.Width.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Distance));
                    arr.Add(Lang.HH_DataFileReview_Depth, calc.Depth.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Depth));
                    arr.Add(Lang.HH_DataFileReview_Area, calc.Area.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Area));
                    arr.Add(Lang.HH_DataFileReview_Snr, calc.Snr.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Snr));
                    arr.Add(Lang.HH_DataFileReview_Temperature, calc.Temperature.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Temperature));

                    // Mean velocity is the X component from the stored file calculations. Min and
                    // max come from the velocity summary that CalculationsHelper returns for this
                    // file.
                    var velSummary = CalculationsHelper.GetOnDemandDischargeDataFileVelocitySummary(dataFile);
                    arr.Add(Lang.HH_DataFileReview_Velocity + " " + Lang.SS_Common_Mean,
                        calc.Velocity.X.ConvertToDisplayUnitAndFormat(Measurements.WaterSpeed));
                    arr.Add(Lang.HH_DataFileReview_Velocity + " " + Lang.SS_Common_Min,
                        velSummary.Min.ConvertToDisplayUnitAndFormat(Measurements.WaterSpeed));
                    arr.Add(Lang.HH_DataFileReview_Velocity + " " + Lang.SS_Common_Max,
                        velSummary.Max.ConvertToDisplayUnitAndFormat(Measurements.WaterSpeed));

                    arr.Add(Lang.HH_DataFileReview_VelocityStandardError,
                        calc.VelocityStandardError.X.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.WaterSpeed));

                    // Start and end gauge heights are taken from the first and last supplemental
                    // data records. When there are no records, both are NaN and go to the
                    // formatter as NaN.
                    arr.Add(Lang.HH_DataFileReview_StartHeight,
                        (dataFile.SupplementalData.Any() ? dataFile.SupplementalData.First().GaugeHeight : Double.NaN).ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Depth));
                    arr.Add(Lang.HH_DataFileReview_EndHeight,
                        (dataFile.SupplementalData.Any() ? dataFile.SupplementalData.Last().GaugeHeight : Double.NaN).ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Depth));
                    // Uncertainty rows appear only when the configured method is not None.
                    if(dataFile.Configuration.Discharge.DischargeUncertainty != DischargeUncertainty.None)
                    {
                        // Iso selects the ISO result set. Any other method that is not None
                        // selects the UncertaintyIve set.
                        DischargeUncertaintyCalculations u = dataFile.Configuration.Discharge.DischargeUncertainty == DischargeUncertainty.Iso
                            ? dataFile.Calculations.UncertaintyIso
                            : dataFile.Calculations.UncertaintyIve;

                        arr.Add(Lang.HH_DataFileReview_Uncertainty,
                            u.Overall.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.FractionPercent));
                        // Picks the largest of the six uncertainty components, ignoring NaN ones.
                        // For example, velocity 0.03, width 0.01 and depth NaN selects velocity.
                        // Ordering is stable, so on a tie the component listed first wins. The
                        // cast to a nullable pair makes FirstOrDefault return null when every
                        // component is NaN, rather than a default pair with a null key and zero
                        // value.
                        KeyValuePair<string, double>? largest = new[]
                            {
                                new KeyValuePair<string, double>(Lang.HH_DataFileReview_LargestUncertaintySource_Velocity, u.Velocity),
                                new KeyValuePair<string, double>(Lang.HH_DataFileReview_LargestUncertaintySource_Width, u.Width),
                                new KeyValuePair<string, double>(Lang.HH_DataFileReview_LargestUncertaintySource_Accuracy, u.Accuracy),
                                new KeyValuePair<string, double>(Lang.HH_DataFileReview_LargestUncertaintySource_Depth, u.Depth),
                                new KeyValuePair<string, double>(Lang.HH_DataFileReview_LargestUncertaintySource_Method, u.Method),
                                new KeyValuePair<string, double>(Lang.HH_DataFileReview_LargestUncertaintySource_NumberOfStations, u.NumberOfStations)
                            }.Where(v => !Double.IsNaN(v.Value)).OrderByDescending(v => v.Value).Select(v => (KeyValuePair<string, double>?)v).FirstOrDefault();
                        // When every component was NaN the value is an empty string. Otherwise it
                        // is the formatted percentage followed by the source label in parentheses.
                        arr.Add(Lang.HH_DataFileReview_LargestUncertainty, largest == null ? "" : largest.Value.Value.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.FractionPercent) + " (" + largest.Value.Key + ")" );
                    }
                }
                else
                {
                    // The non-discharge branch reports mean, min and max for each velocity axis
                    // from the general velocity summary. X and Y always get rows, and each Z
                    // statistic gets a row only when it is not NaN.
                    var velSummary = CalculationsHelper.GetOnDemandGeneralDataFileVelocitySummary(dataFile);
                    arr.Add(Lang.HH_DataFileReview_Velocity + "." + Lang.SS_Common_X + " " + Lang.SS_Common_Mean,
                        velSummary.X.Average.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.WaterSpeed));
                    arr.Add(Lang.HH_DataFileReview_Velocity + "." + Lang.SS_Common_X + " " + Lang.SS_Common_Min,
                        velSummary.X.Min.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.WaterSpeed));
                    arr.Add(Lang.HH_DataFileReview_Velocity + "." + Lang.SS_Common_X + " " + Lang.SS_Common_Max,
                        velSummary.X.Max.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.WaterSpeed));

                    arr.Add(Lang.HH_DataFileReview_Velocity + "." + Lang.SS_Common_Y + " " + Lang.SS_Common_Mean,
                        velSummary.Y.Average.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.WaterSpeed));
                    arr.Add(Lang.HH_DataFileReview_Velocity + "." + Lang.SS_Common_Y + " " + Lang.SS_Common_Min,
                        velSummary.Y.Min.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.WaterSpeed));
                    arr.Add(Lang.HH_DataFileReview_Velocity + "." + Lang.SS_Common_Y + " " + Lang.SS_Common_Max,
                        velSummary.Y.Max.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.WaterSpeed));

                    if(!Double.IsNaN(velSummary.Z.Average))
                    {
                        arr.Add(Lang.HH_DataFileReview_Velocity + "." + Lang.SS_Common_Z + " " + Lang.SS_Common_Mean,
                            velSummary.Z.Average.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.WaterSpeed));
                    }
                    if(!Double.IsNaN(velSummary.Z.Min))
                    {
                        arr.Add(Lang.HH_DataFileReview_Velocity + "." + Lang.SS_Common_Z + " " + Lang.SS_Common_Min,
                            velSummary.Z.Min.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.WaterSpeed));
                    }
                    if(!Double.IsNaN(velSummary.Z.Max))
                    {
                        arr.Add(Lang.HH_DataFileReview_Velocity + "." + Lang.SS_Common_Z + " " + Lang.SS_Common_Max,
                            velSummary.Z.Max.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.WaterSpeed));
                    }

                    // Standard error statistics come from a separate summary and are reported as a
                    // single magnitude with mean, min and max, not per axis.
                    var veSummary = CalculationsHelper.GetOnDemandGeneralDataVelocityStandardErrorSummary(dataFile);

                    arr.Add(Lang.HH_DataFileReview_VelocityStandardError + " " + Lang.SS_Common_Mean,
                        veSummary.Average.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.WaterSpeed));
                    arr.Add(Lang.HH_DataFileReview_VelocityStandardError + " " + Lang.SS_Common_Min,
                        veSummary.Min.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.WaterSpeed));
                    arr.Add(Lang.HH_DataFileReview_VelocityStandardError + " " + Lang.SS_Common_Max,
                        veSummary.Max.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.WaterSpeed));

                    // In this mode the SNR row is labeled as a mean and takes the file-level
                    // calc.Snr value.
                    arr.Add(Lang.HH_DataFileReview_Snr + " " + Lang.SS_Common_Mean, calc.Snr.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Snr));
                }

                {
                    // The file position is one best estimate from GpsAveraging over every
                    // station's Gps value. When GetBestEstimate gives null, both GPS rows hold
                    // empty strings, so the row count stays fixed.
                    GpsRecord l = new GpsAveraging(dataFile.Stations.Select(s => s.Gps)).GetBestEstimate();
                    arr.Add(
                        Lang.SS_Common_Gps + " - " + Lang.SS_Common_Latitude,
                        l == null
                            ? ""
                            : LatitudeLongitudeConverter.NumberToString(l.Latitude, true, false,
                                LatitudeLongitudeFormat.DegreesDecimalMinutesDirection));
                    arr.Add(
                        Lang.SS_Common_Gps + " - " + Lang.SS_Common_Longitude,
                        l == null
                            ? ""
                            : LatitudeLongitudeConverter.NumberToString(l.Longitude, false, false,
                                LatitudeLongitudeFormat.DegreesDecimalMinutesDirection));
                    return arr;
                }
            }
        }

        #endregion

        #region Station Review

        /// <summary>
        /// Returns label/value rows for one station of dataFile. In discharge mode it lists station
        /// setup (when full), warnings and discharge results. Otherwise it lists location and depth
        /// (when full) followed by the point review rows of the station's first point measurement.
        /// Both modes end with the two GPS rows.
        /// </summary>
        public static List<KeyValuePair<string, string>> GetStationReviewData(DataFile dataFile, Station station, bool full)
        {
            var arr = new List<KeyValuePair<string, string>>();
            StationCalculations calc = station.Calculations;

            if (dataFile.Configuration.DataCollectionMode == DataCollectionMode.Discharge)
            {
                if (full)
                {
                    arr.Add(Lang.HH_Reports_StationReview_Location, station.Location.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Distance));
                    // The previous station is found by list position. The first station (index 0)
                    // has no distance row, and a station missing from the list (IndexOf −1) also
                    // gets none.
                    int idx = dataFile.Stations.IndexOf(station);
                    if (idx > 0)
                    {
                        // The distance is the absolute gap between the two locations, so order
                        // along the section does not matter. Locations 5.0 and 3.5 give 1.5.
                        arr.Add(Lang.HH_Reports_StationReview_DistanceToPreviousStation,
                            (Math.Abs(station.Location - dataFile.Stations[idx - 1].Location)).ConvertToDisplayUnitAndFormatWithUnitName(
                                Measurements.Distance));
                    }
                    arr.Add(Lang.HH_Reports_StationReview_Depth,
                        StationHelper.GetFinalDepth(station).ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Depth));
                    arr.Add(Lang.HH_Reports_StationReview_StationType, station.StationType.Translate());
                    arr.Add(Lang.HH_Reports_StationReview_VelocityMethod, station.VelocityMethod.Translate());
                    // Ice stations add ice thickness and water surface to bottom of ice. The slush
                    // row is added only when that value is not NaN.
                    if (station.StationType == StationType.Ice)
                    {
                        arr.Add(Lang.HH_Reports_StationReview_IceThickness,
                            station.IceThickness.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Depth));
                        arr.Add(Lang.HH_Reports_StationReview_WaterSurfaceToBottomOfIce,
                            station.WaterSurfaceToBottomOfIce.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Depth));
                        if (!Double.IsNaN(station.WaterSurfaceToBottomOfSlush))
                        {
                            arr.Add(Lang.HH_Reports_StationReview_WaterSurfaceToBottomOfSlush,
                                station.WaterSurfaceToBottomOfSlush.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Depth));
                        }
                    }
                    arr.Add(Lang.HH_Reports_StationReview_CorrectionFactor,
                        station.CorrectionFactor.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.FractionDecimal));
                    arr.Add(Lang.HH_Reports_StationReview_Comment, station.Comment);
                }

                // Station warnings are numbered from 1 from a snapshot of the collection. They
                // appear after the full-only setup rows and before the results.
                int i = 1;
                foreach (QualityControlWarnings w in calc.Warnings.ToList())
                {
                    arr.Add(Lang.SS_Common_Warning + " " + (i++).ToString(NumberFormatInfo.InvariantInfo), w.Translate());
                }

                // Discharge share, station discharge and file total appear side by side so the
                // share can be read against the total.
                arr.Add(Lang.HH_Reports_StationReview_DischargePercent,
                    station.Calculations.FractionOfTotalDischarge.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.FractionPercent));
                arr.Add(Lang.HH_Reports_StationReview_Discharge,
                    station.Calculations.Discharge.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Flow));
                arr.Add(Lang.HH_Reports_StationReview_TotalDischarge,
                    dataFile.Calculations.Discharge.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Flow));
                arr.Add(Lang.HH_Reports_StationReview_VelocityInVertical,
                    station.Calculations.MeanVelocityInVertical.X.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.WaterSpeed));
                arr.Add(Lang.HH_Reports_StationReview_VelocityStandardError,
                    calc.VelocityStandardError.X.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.WaterSpeed));
                // As in the point review, station SNR is the mean of beams 0 and 1.
                arr.Add(Lang.HH_Reports_StationReview_Snr,
                    ((calc.Snr.Beam0 + calc.Snr.Beam1) / 2.0).ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Snr));
                arr.Add(Lang.HH_Reports_StationReview_Samples, calc.Samples.ToString(NumberFormatInfo.InvariantInfo));
                // Spike share uses the same whole-percent rule as the point review: the double
                // cast avoids integer division, and zero samples shows 0.
                arr.Add(Lang.HH_Reports_StationReview_Spikes, calc.Spikes.ToString(NumberFormatInfo.InvariantInfo) + " (" +
                                                              (calc.Samples == 0
                                                                  ? 0
                                                                  : (100.0 * (calc.Spikes / (double)calc.Samples))).ToString("F0",
                                                                                                             NumberFormatInfo
                                                                                                                 .InvariantInfo) +
                                                              FractionMeasurementType.PercentUnit.Abbreviation + ")");
                arr.Add(Lang.HH_Reports_StationReview_Angle, calc.VelocityAngle.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Angle));
                arr.Add(Lang.HH_Reports_StationReview_Tilt, calc.Tilt.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Angle));
                arr.Add(Lang.HH_Reports_StationReview_Temperature,
                    calc.Temperature.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Temperature));
                arr.Add(Lang.HH_Reports_StationReview_Boundary, calc.BoundaryAvoidance.Translate());
            }
            else
            {
                // Only the first point measurement is used. With none, the review keeps the
                // full-only rows and the GPS rows but has no point rows.
                var pm = station.PointMeasurements.FirstOrDefault();
                if (full)
                {
                    arr.Add(Lang.HH_Reports_StationReview_LocationX, station.Location.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Distance));
                    arr.Add(Lang.HH_Reports_StationReview_LocationY, station.LocationY.ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Distance));
                    arr.Add(Lang.HH_Reports_StationReview_Depth, StationHelper.GetFinalDepth(station).ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Depth));
                    if(pm != null)
                    {
                        // Measurement depth here is the station depth minus the point's distance
                        // from the bottom, for example 2.0 − 0.5 = 1.5. This differs from the
                        // fractional-depth product used in the stations table.
                        arr.Add(Lang.HH_Reports_StationReview_MeasurementDepth,
                            (station.Depth - pm.DistanceFromBottom).ConvertToDisplayUnitAndFormatWithUnitName(Measurements.Depth));
                    }
                    arr.Add(Lang.HH_Reports_StationReview_Comment, station.Comment);
                }

                if (pm != null)
                {
                    // Point rows are built in non-discharge layout, with per-axis velocity,
                    // standard error and SNR rows, and appended after the station rows.
                    arr.AddRange(GetPointMeasurementReviewData(pm, false));
                }
            }

            // Both modes end with the station's own GPS rows. They hold empty strings when the
            // station has no fix, so these two rows are always present.
            arr.Add(Lang.SS_Common_Gps + " - " + Lang.SS_Common_Latitude,
                        station.Gps == null
                            ? ""
                            : LatitudeLongitudeConverter.NumberToString(station.Gps.Latitude, true, false,
                                LatitudeLongitudeFormat.DegreesDecimalMinutesDirection));
            arr.Add(Lang.SS_Common_Gps + " - " + Lang.SS_Common_Longitude,
                station.Gps == null
                    ? ""
                    : LatitudeLongitudeConverter.NumberToString(station.Gps.Longitude, false, false,
                        LatitudeLongitudeFormat.DegreesDecimalMinutesDirection));
            return arr;
        }

        #endregion
    }
}
