/*
 * Builds a text summary of one data file and writes it in a single call. WriteFile appends rows in
 * a fixed order to one StringBuilder that every helper shares: software build, station count and
 * times, handheld info, ADV system frequency, one block per distinct probe, then configuration
 * settings. ExportText.WriteFileIfWritable writes the result at the end. Each row is a label, a
 * unit column and one or more values, joined by the separator ExportText picks for the localize
 * flag. Rows without a unit leave the middle column empty by writing two separators in a row.
 * Details held only in the full point measurement come from the supplied provider.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.Handheld;
using TalteVan.Globals.Persistence;
using TalteVan.Localization;
using TalteVan.Units;
using static TalteVan.Units.Measurements;

// ReSharper disable LocalizableElement
// ReSharper disable PossibleNullReferenceException
// ReSharper disable MemberCanBePrivate.Global
// ReSharper disable UnusedMember.Global
// ReSharper disable AssignNullToNotNullAttribute
// ReSharper disable UnusedMethodReturnValue.Local
// ReSharper disable UseStringInterpolation
namespace TalteVan.Framework.Export
{
    /// <summary>
    /// Holds no state of its own; the only state is the StringBuilder passed from WriteFile into
    /// each helper, so separate calls do not interact.
    /// </summary>
    public static class WriteCtl2
    {
        /// <summary>
        /// The row order of the output follows the order of the calls below, so moving a call moves
        /// its rows within the file.
        /// </summary>
        public static void WriteFile(string outputFileName, DataFile dataFile, Func<PointMeasurement, IPropertyBagSerializable> pointMeasurementDetailsProvider, bool localize)
        {
            StringBuilder result = new StringBuilder();
            // Every helper receives this same separator, which keeps the column layout consistent
            // across all rows.
            string separator = ExportText.GetSeparator(localize);
            //Software version
            result.AppendLine(ExportText.GetSoftwareBuildString(localize));

            result.AppendLine(((localize) ? Lang.PC_Export_NumberOfStations : "Number_Of_Stations") + separator + separator + dataFile.Stations.Count);
            // The stored time is shifted by LocalTimeUtcOffset before formatting with the "u"
            // pattern, which gives yyyy-MM-dd HH:mm:ss followed by Z.
            result.AppendLine(((localize) ? Lang.PC_Export_StartTime : "Start_Time") + separator + separator + (dataFile.Properties.StartTime + dataFile.Properties.LocalTimeUtcOffset).ToString("u") );
            result.AppendLine(((localize) ? Lang.PC_Export_EndTime : "End_Time") + separator + separator + (dataFile.Properties.EndTime + dataFile.Properties.LocalTimeUtcOffset).ToString("u"));
            // The offset is written as hours with four decimals; for example, an offset of minus 5
            // h 30 min gives -5.5000.
            result.AppendLine(((localize) ? Lang.PC_Export_LocalTimeUtcOffsetHours : "Local_Time_UTC_Offset_Hours") + separator + separator + dataFile.Properties.LocalTimeUtcOffset.TotalHours.ToString(@"F4"));

            // Handheld rows and the wading rod row come straight after the header rows; this may
            // call the provider for many point measurements before one with handheld info is
            // found.
            WriteHandheldInfo(dataFile, pointMeasurementDetailsProvider, result, localize, separator);

            // NaN comes back when no point measurement carries probe info; it then passes through
            // the conversion and F2 format and appears as NaN text.
            double systemFrequency = GetSystemFrequency(dataFile, pointMeasurementDetailsProvider);
            result.AppendLine(((localize) ? Lang.PC_Export_AdvSystemFrequency : "ADV_System_Frequency") + separator + Frequency.DisplayUnit.Abbreviation + separator + Frequency.ConvertToDisplayUnit(systemFrequency).ToString(@"F2"));

            // Writes one block of rows for each distinct probe serial number found across all
            // stations.
            WriteAllProbeInfo(dataFile.Stations, result, localize, separator);

            WriteUserInfo(dataFile, result, localize, separator);

            ExportText.WriteFileIfWritable(outputFileName, result);
        }

        /// <summary>
        /// Returns the system frequency in Hz from the raw configuration of the first probe info
        /// found. The search goes station by station and, within a station, point measurement by
        /// point measurement. The provider is called and its serialized output rebuilt into
        /// PointMeasurementDetails for each point measurement visited.
        /// </summary>
        private static double GetSystemFrequency(DataFile dataFile, Func<PointMeasurement, IPropertyBagSerializable> pointMeasurementDetailsProvider)
        {
            double systemFrequency = double.NaN;
            // The inner break only leaves the foreach, so this condition is what ends the search.
            // If the value read is NaN, the search moves on to the next station.
            for (int i = 0; double.IsNaN(systemFrequency) && (i < dataFile.Stations.Count); ++i)
            {
                //find the first probe info
                foreach (PointMeasurement pm in dataFile.Stations[i].PointMeasurements)
                {
                    PointMeasurementDetails pmDetails = new PointMeasurementDetails(pointMeasurementDetailsProvider(pm).Serialize());
                    // The first point measurement in a station whose details carry probe info
                    // decides the result for that station; later ones are not examined.
                    if (pmDetails.ProbeInfo != null)
                    {
                        try
                        {
                            // Reads the nested bags Info, then advInfo, then the systemFrequency
                            // (Hz) entry; any exception along this path is handled below.
                            PropertyBag configurationBag = pmDetails.ProbeInfo.RawConfiguration.GetPropertyBag("Info");
                            PropertyBag advInfo = configurationBag.GetPropertyBag("advInfo");
                            systemFrequency = advInfo.GetDouble("systemFrequency (Hz)");
                            break;
                        }
                        catch (Exception)
                        {
                            // Falls back to 10,000,000 Hz when the bags cannot be read. This value
                            // is not NaN, so the outer loop stops too.
                            systemFrequency = 10000000.0f;
                            break;
                        }
                    }
                }
            }

            // NaN here means either no point measurement had probe info or every value read was
            // NaN.
            return systemFrequency;
        }

        /// <summary>
        /// Returns the unit and value columns for the velocity methods row. It starts with one
        /// separator for the empty unit column, then adds separator plus name for each enabled flag
        /// in the order below. With 0.2/0.6/0.8 and Kreps enabled and no localizing, the result is
        /// sep, sep, 0.2/0.6/0.8, sep, Kreps. With no flag enabled, only the leading separator is
        /// returned.
        /// </summary>
        private static string VelocityMethodsString(VelocityMethodsConfiguration velocityMethods,
            bool localize, string separator)
        {
            string methodString = separator;
            if (velocityMethods.TwoTenthsSixTenthsEightTenths)
            {

                // Under a culture whose decimal separator is a comma, every period in this text is
                // replaced, so 0.2/0.6/0.8 becomes 0,2/0,6/0,8; this also applies to the localized
                // text.
                string getPointMethodString = localize ?
                    Lang.PC_Export_Measurement_VelocityMethod_TwoTenthsSixTenthsEightTenths : "0.2/0.6/0.8";
                //if comma(",") is decimal point, replace "."
                 if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
                      getPointMethodString = getPointMethodString.Replace(".", ",");
                methodString += separator + getPointMethodString;
            }
            // The flags are independent, so several methods can appear in one row; the order of
            // these checks fixes their column order.
            if (velocityMethods.Kreps)
            {
                methodString += separator + ((localize) ? Lang.PC_Export_Measurement_VelocityMethod_Kreps : "Kreps");

            }
            if (velocityMethods.FivePoint)
            {
                methodString += separator + ((localize) ? Lang.PC_Export_Measurement_VelocityMethod_FivePoint : "5-Point");

            }
            if (velocityMethods.SixPoint)
            {
                methodString += separator + ((localize) ? Lang.PC_Export_Measurement_VelocityMethod_SixPoint : "6-Point");

            }
            if (velocityMethods.VerticalVelocityCurve)
            {
                methodString += separator + ((localize) ? Lang.PC_Export_Measurement_VelocityMethod_VerticalVelocityCurve : "Multi-Point");

            }
            return methodString;

        }

        /// <summary>
        /// Collects probe summaries keyed by serial number. The first summary seen for a serial is
        /// kept, and later ones with the same serial are ignored even if their contents differ.
        /// </summary>
        private static void WriteAllProbeInfo(IList<Station> stations, StringBuilder result, bool localize, string separator)
        {
            Dictionary<string, ProbeInfoSummary> allProbeInfo = new Dictionary<string, ProbeInfoSummary>();
            //find all different probe info
            foreach (Station station in stations)
            {
                foreach (PointMeasurement pm in station.PointMeasurements)
                {
                    // Uses the summary already on the PointMeasurement rather than the provider,
                    // so no details are rebuilt here.
                    if (!allProbeInfo.ContainsKey(pm.ProbeInfo.SerialNumber))
                        allProbeInfo.Add(pm.ProbeInfo.SerialNumber, pm.ProbeInfo);
                }
            }

            // Blocks are written in the dictionary's enumeration order.
            allProbeInfo.ToList().ForEach(x =>
            {
                WriteOneProbeInfo(x.Value, result, localize, separator);
            });
        }

        /// <summary>
        /// Writes three single-value rows, then noise level, peak position and peak level rows with
        /// one value per beam, each converted to the display unit.
        /// </summary>
        private static void WriteOneProbeInfo(ProbeInfoSummary pInfo, StringBuilder result, bool localize, string separator)
        {
            result.AppendLine(((localize) ? Lang.PC_Export_AdvSerialNumber : "ADV_Serial_Number") + separator + separator + pInfo.SerialNumber);
            result.AppendLine(((localize) ? Lang.PC_Export_AdvFirmwareVersion : "ADV_Firmware_Version") + separator + separator + pInfo.FirmwareVersion);
            result.AppendLine(((localize) ? Lang.PC_Export_AdvNumberOfBeams : "ADV_Number_Of_Beams") + separator + separator + pInfo.NumberOfBeams);

            string advNoiseLevel = ((localize) ? Lang.PC_Export_AdvNoiseLevel : "ADV_Noise_Level");
            advNoiseLevel += separator + Counts.DisplayUnit.Abbreviation;
            // One counter serves all three loops; each for statement resets it to zero.
            int i;
            // Requires NominalBeamStatistics to hold at least NumberOfBeams entries.
            for (i = 0; i < pInfo.NumberOfBeams; i++)
            {
                advNoiseLevel += separator + Counts.ConvertToDisplayUnitAndFormatShowNaN(pInfo.NominalBeamStatistics[i].NoiseLevel);
            }
            // A two-beam probe gets one extra NaN value, so the row has three value columns; for
            // example: label, unit, v0, v1, NaN. Other beam counts are not padded.
            if (pInfo.NumberOfBeams == 2)
            {
                advNoiseLevel += separator + double.NaN.ToString("F2");
            }
            result.AppendLine(advNoiseLevel);

            string advPeakPosition = ((localize) ? Lang.PC_Export_AdvPeakPosition : "ADV_Peak_Position");
            advPeakPosition += separator + Distance.DisplayUnit.Abbreviation;
            for (i = 0; i < pInfo.NumberOfBeams; i++)
            {
                advPeakPosition += separator + Distance.ConvertToDisplayUnitAndFormatShowNaN(pInfo.NominalBeamStatistics[i].PeakPosition);
            }
            if (pInfo.NumberOfBeams == 2)
            {
                advPeakPosition += separator + double.NaN.ToString("F2");
            }
            result.AppendLine(advPeakPosition);

            string advPeakLevel = ((localize) ? Lang.PC_Export_AdvPeakLevel : "ADV_Peak_Level");
            advPeakLevel += separator + Snr.DisplayUnit.Abbreviation;
            for (i = 0; i < pInfo.NumberOfBeams; i++)
            {
                advPeakLevel += separator + Snr.ConvertToDisplayUnitAndFormatShowNaN(pInfo.NominalBeamStatistics[i].PeakLevel);
            }
            if (pInfo.NumberOfBeams == 2)
            {
                advPeakLevel += separator + double.NaN.ToString("F2");
            }
            result.AppendLine(advPeakLevel);
        }

        /// <summary>
        /// Writes five handheld rows from the first point measurement whose details carry handheld
        /// info, then a wading rod row.
        /// </summary>
        private static void WriteHandheldInfo(DataFile dataFile, Func<PointMeasurement, IPropertyBagSerializable> pointMeasurementDetailsProvider, StringBuilder result, bool localize, string separator)
        {
            // Unknown remains only when no station has any point measurement.
            WadingRod wadingRod = WadingRod.Unknown;
            bool handheldInfoFound = false;
            //find the first handheld info
            for (int i = 0; !handheldInfoFound && (i < dataFile.Stations.Count); ++i)
            {
                foreach (PointMeasurement pm in dataFile.Stations[i].PointMeasurements)
                {
                    // Set for every point measurement visited. If none has handheld info in its
                    // details, the row reports the wading rod of the last one visited.
                    wadingRod = pm.HandheldInfo.WadingRod;
                    PointMeasurementDetails pmDetails = new PointMeasurementDetails(pointMeasurementDetailsProvider(pm).Serialize());
                    if (pmDetails.HandheldInfo != null)
                    {
                        result.AppendLine(((localize) ? Lang.PC_Export_HandheldSerialNumber : "Handheld_Serial_Number") + separator + separator + pmDetails.HandheldInfo.SerialNumber);
                        result.AppendLine(((localize) ? Lang.PC_Export_HandheldCpuSerialNumber : "Handheld_CPU_Serial_Number") + separator + separator + pmDetails.HandheldInfo.CpuSerialNumber);
                        result.AppendLine(((localize) ? Lang.PC_Export_HandheldBoardsInfo : "Handheld_Boards_Info") + separator + separator + pmDetails.HandheldInfo.BoardsInfo);
                        result.AppendLine(((localize) ? Lang.PC_Export_HandheldSoftwareVersion : "Handheld_Software_Version") + separator + separator + pmDetails.HandheldInfo.SoftwareVersion);
                        result.AppendLine(((localize) ? Lang.PC_Export_HandheldOperatingSystem : "Handheld_Operating_System") + separator + separator + pmDetails.HandheldInfo.OperatingSystem);
                        wadingRod = pm.HandheldInfo.WadingRod;
                        handheldInfoFound = true;
                        // Leaves the inner loop; handheldInfoFound then ends the outer loop.
                        break;
                    }
                }
            }
            // Writes NaN text in place of each value, so the same five rows appear whether or not
            // handheld info was found.
            if (!handheldInfoFound)
            {
                result.AppendLine(((localize) ? Lang.PC_Export_HandheldSerialNumber : "Handheld_Serial_Number") + separator + separator + double.NaN);
                result.AppendLine(((localize) ? Lang.PC_Export_HandheldCpuSerialNumber : "Handheld_CPU_Serial_Number") + separator + separator + double.NaN);
                result.AppendLine(((localize) ? Lang.PC_Export_HandheldBoardsInfo : "Handheld_Boards_Info") + separator + separator + double.NaN);
                result.AppendLine(((localize) ? Lang.PC_Export_HandheldSoftwareVersion : "Handheld_Software_Version") + separator + separator + double.NaN);
                result.AppendLine(((localize) ? Lang.PC_Export_HandheldOperatingSystem : "Handheld_Operating_System") + separator + separator + double.NaN);
            }
            // Written in both cases, using the text form of the WadingRod value.
            result.AppendLine(((localize) ? Lang.PC_Export_WadingRod : "Wading Rod") + separator + separator + wadingRod);
        }

        /// <summary>
        /// Writes the collection configuration, quality control thresholds and discharge settings.
        /// Each measured value is converted to its display unit by the matching Measurements
        /// helper.
        /// </summary>
        private static void WriteUserInfo(DataFile dataFile, StringBuilder result, bool localize, string separator)
        {
            result.AppendLine(((localize) ? Lang.PC_Export_ConfigurationDataCollectionMode : "Configuration_Data_Collection_Mode") + separator + separator + dataFile.Configuration.DataCollectionMode);
            // The averaging time is passed in seconds. Measurements.TimeSpan is qualified because
            // the using System directive also brings in System.TimeSpan.
            result.AppendLine(((localize) ? Lang.PC_Export_ConfigurationAveragingTime : "Configuration_Averaging_Time") + separator + Measurements.TimeSpan.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Configuration.AveragingTime.TotalSeconds, separator));
            result.AppendLine(((localize) ? Lang.PC_Export_ConfigurationSamplingRate : "Configuration_Sampling_Rate") + separator + Frequency.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Configuration.SamplingRate, separator));
            result.AppendLine(((localize) ? Lang.PC_Export_ConfigurationSalinity : "Configuration_Salinity") + separator + Salinity.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Configuration.Salinity, separator));
            result.AppendLine(((localize) ? Lang.PC_Export_ConfigurationTemperature : "Configuration_Temperature") + separator + Temperature.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Configuration.Temperature, separator));
            result.AppendLine(((localize) ? Lang.PC_Export_ConfigurationSoundSpeed : "Configuration_Sound_Speed") + separator + SoundSpeed.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Configuration.SoundSpeed, separator));
            result.AppendLine(((localize) ? Lang.PC_Export_ConfigurationMountingCorrection : "Configuration_Mounting_Correction") + separator + FractionPercent.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Configuration.MountingCorrection, separator));

            result.AppendLine(((localize) ? Lang.PC_Export_ConfigurationQualityControlSnrThreshold : "Configuration_Quality_Control_SNR_Threshold") + separator + Snr.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Configuration.QualityControl.SnrThreshold, separator));
            result.AppendLine(((localize) ? Lang.PC_Export_ConfigurationQualityControlStdErrorThreshold : "Configuration_Quality_Control_Std_Error_Threshold") + separator + WaterSpeed.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Configuration.QualityControl.StdErrorThreshold, separator));
            result.AppendLine(((localize) ? Lang.PC_Export_ConfigurationQualityControlSpikeThreshold : "Configuration_Quality_Control_Spike_Threshold") + separator + FractionPercent.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Configuration.QualityControl.SpikeThreshold, separator));
            result.AppendLine(((localize) ? Lang.PC_Export_ConfigurationQualityControlVelocityAngleForWarning : "Configuration_Quality_Control_Velocity_Angle_For_Warning") + separator + Angle.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Configuration.QualityControl.VelocityAngleForWarning, separator));
            result.AppendLine(((localize) ? Lang.PC_Export_ConfigurationQualityControlTiltAngleForWarning : "Configuration_Quality_Control_Tilt_Angle_For_Warning") + separator + Angle.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Configuration.QualityControl.TiltAngleForWarning, separator));

            // Without discharge settings, all six discharge rows read None. The three percentage
            // rows still write the unit abbreviation, so they keep the label, unit, value layout.
            if (dataFile.Configuration.Discharge == null)
            {
                result.AppendLine(((localize) ? Lang.PC_Export_ConfigurationDischargeEquation : "Configuration_Discharge_Equation") + separator + separator + ((localize) ? Lang.PC_Export_None : "None"));
                result.AppendLine(((localize) ? Lang.PC_Export_ConfigurationDischargeReference : "Configuration_Discharge_Reference") + separator + separator + ((localize) ? Lang.PC_Export_None : "None"));
                result.AppendLine(((localize) ? Lang.PC_Export_ConfigurationDischargeQualityControlMaxStationDischargeForWarning : "Configuration_Discharge_Quality_Control_Max_Station_Discharge_For_Warning") + separator + FractionPercent.DisplayUnit.Abbreviation + separator + ((localize) ? Lang.PC_Export_None : "None"));
                result.AppendLine(((localize) ? Lang.PC_Export_ConfigurationDischargeQualityControlMaxDepthChangeForWarning : "Configuration_Discharge_Quality_Control_Max_Depth_Change_For_Warning") + separator + FractionPercent.DisplayUnit.Abbreviation + separator + ((localize) ? Lang.PC_Export_None : "None"));
                result.AppendLine(((localize) ? Lang.PC_Export_ConfigurationDischargeQualityControlMaxSpacingChangeForWarning : "Configuration_Discharge_Quality_Control_Max_Spacing_Change_For_Warning") + separator + FractionPercent.DisplayUnit.Abbreviation + separator + ((localize) ? Lang.PC_Export_None : "None"));
                result.AppendLine(((localize) ? Lang.PC_Export_ConfigurationDischargeVelocityMethods : "Configuration_Discharge_Velocity_Methods") + separator + separator + ((localize) ? Lang.PC_Export_None : "None"));
            }
            else
            {
                result.AppendLine(((localize) ? Lang.PC_Export_ConfigurationDischargeEquation : "Configuration_Discharge_Equation") + separator + separator + dataFile.Configuration.Discharge.DischargeEquation);
                result.AppendLine(((localize) ? Lang.PC_Export_ConfigurationDischargeReference : "Configuration_Discharge_Reference") + separator + separator + dataFile.Configuration.Discharge.DischargeReference);
                result.AppendLine(((localize) ? Lang.PC_Export_ConfigurationDischargeQualityControlMaxStationDischargeForWarning : "Configuration_Discharge_Quality_Control_Max_Station_Discharge_For_Warning") + separator + FractionPercent.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Configuration.Discharge.MaxStationDischargeForWarning, separator));
                result.AppendLine(((localize) ? Lang.PC_Export_ConfigurationDischargeQualityControlMaxDepthChangeForWarning : "Configuration_Discharge_Quality_Control_Max_Depth_Change_For_Warning") + separator + FractionPercent.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Configuration.Discharge.MaxDepthChangeForWarning, separator));
                result.AppendLine(((localize) ? Lang.PC_Export_ConfigurationDischargeQualityControlMaxSpacingChangeForWarning : "Configuration_Discharge_Quality_Control_Max_Spacing_Change_For_Warning") + separator + FractionPercent.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(dataFile.Configuration.Discharge.MaxSpacingChangeForWarning, separator));
                // No separator follows the label here because VelocityMethodsString begins with
                // its own.
                result.AppendLine(((localize) ? Lang.PC_Export_ConfigurationDischargeVelocityMethods : "Configuration_Discharge_Velocity_Methods") + VelocityMethodsString(dataFile.Configuration.Discharge.VelocityMethods,
                    localize, separator));
            }
        }
    }
}
