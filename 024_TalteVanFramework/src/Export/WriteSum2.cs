/*
 * Writes a delimited text export with one row for each point measurement across every station of a
 * DataFile, optionally preceded by three header lines: a software build line, a column-name row
 * and a units row. The whole text is built in one StringBuilder and passed to
 * ExportText.WriteFileIfWritable in a single call at the end. Each row joins station-level fields
 * (velocity method, correction factor, locations, depths, ice) with the measurement's own
 * calculated velocity, errors, SNR and sensor averages. The localize flag chooses between Lang
 * resource strings and fixed English labels for the separator, headers and velocity-method names.
 * Values that carry a unit go through the display-unit converters, matching the abbreviations in
 * the units row.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TalteVan.Localization;
using TalteVan.Units;
using static TalteVan.Units.Measurements;
using TalteVan.Framework.Data;


namespace TalteVan.Framework.Export
{
    /// <summary>
    /// Stateless: everything comes from the arguments, so calls share nothing.
    /// </summary>
    public static class WriteSum2
    {
        /// <summary>
        /// outputFileName is used only in the final write. With no stations, or stations without
        /// point measurements, only the header lines are produced, or an empty text if showHeaders
        /// is false.
        /// </summary>
        public static void WriteFile(string outputFileName, DataFile dataFile, bool showHeaders, bool localize)
        {



            //build the csv file as a big string, then write it all at once


            StringBuilder s = new StringBuilder();

            // The same separator joins every header and data column, so the name row, the units
            // row and the data rows split into the same columns.
            string separator = ExportText.GetSeparator(localize);

            // Without headers the file holds only data rows, each starting with its running row
            // number.
            if (showHeaders == true)
            {
                // headers

                s.AppendLine(ExportText.GetSoftwareBuildString(localize));
                // 32 columns: "#" labels the row-number column and "St" the station index. This
                // order must match the order in which the data loop appends fields, because
                // nothing else ties a name to its value.
                s.AppendLine("#" +
                             separator + (localize ? Lang.PC_Export_Header_Station : "St") +
                             separator + (localize ? Lang.PC_Export_Header_VelocityMethod : "Method") +
                             separator + (localize ? Lang.PC_Export_Header_PercentDepth : "%Dep") +
                             separator + (localize ? Lang.PC_Export_Header_MeasD : "MeasD") +
                             separator + (localize ? Lang.PC_Export_Header_NPts : "Npts") +
                             separator + (localize ? Lang.PC_Export_Header_Spike : "Spike") +
                             separator + (localize ? Lang.PC_Export_Header_CorrFact : "CorrFact") +
                             separator + (localize ? Lang.PC_Export_Header_Loc : "Loc") +
                             separator + (localize ? Lang.PC_Export_Header_LocY : "LocY") +
                             separator + (localize ? Lang.PC_Export_Header_Depth1 : "Depth1") +
                             separator + (localize ? Lang.PC_Export_Header_Depth2 : "Depth2") +
                             separator + (localize ? Lang.PC_Export_Header_FinalD : "FinalD") +
                             separator + (localize ? Lang.PC_Export_Header_IceThickness : "IceD") +
                             separator + (localize ? Lang.PC_Export_Header_WaterSurfaceToBottomOfIce : "WsIceD") +
                             separator + (localize ? Lang.PC_Export_Header_WaterSurfaceToBottomOfSlush : "WsSlushD") +
                             separator + (localize ? Lang.PC_Export_Header_VelX : "VelX") +
                             separator + (localize ? Lang.PC_Export_Header_VelY : "VelY") +
                             separator + (localize ? Lang.PC_Export_Header_VelZ : "VelZ") +
                             separator + (localize ? Lang.PC_Export_Header_Angle : "Angle") +
                             separator + (localize ? Lang.PC_Export_Header_VxErr : "VxErr") +
                             separator + (localize ? Lang.PC_Export_Header_VyErr : "VyErr") +
                             separator + (localize ? Lang.PC_Export_Header_VzErr : "VzErr") +
                             separator + (localize ? Lang.PC_Export_Header_Snr1 : "SNR1") +
                             separator + (localize ? Lang.PC_Export_Header_Snr2 : "SNR2") +
                             separator + (localize ? Lang.PC_Export_Header_Snr3 : "SNR3") +
                             separator + (localize ? Lang.PC_Export_Header_SnrStd1 : "SNRStd1") +
                             separator + (localize ? Lang.PC_Export_Header_SnrStd2 : "SNRStd2") +
                             separator + (localize ? Lang.PC_Export_Header_SnrStd3 : "SNRStd3") +
                             separator + (localize ? Lang.PC_Export_Header_Temp : "Temp") +
                             separator + (localize ? Lang.PC_Export_Header_Batt : "Batt") +
                             separator + (localize ? Lang.PC_Export_Header_Tilt : "Tilt"));

                // One parenthesised abbreviation per column, in the same order as the name row.
                // "()" marks columns with no unit, such as the row number, station, method, point
                // count and spike count. Changing a converter in the data loop means changing the
                // matching entry here.
                s.AppendLine("()" +
                             separator + "()" +
                             separator + "()" +
                             separator + "(" + FractionDecimal.DisplayUnit.Abbreviation + ")" +
                             separator + "(" + Depth.DisplayUnit.Abbreviation + ")" +
                             separator + "()" +
                             separator + "()" +
                             separator + "(" + FractionDecimal.DisplayUnit.Abbreviation + ")" +
                             separator + "(" + Distance.DisplayUnit.Abbreviation + ")" +
                             separator + "(" + Distance.DisplayUnit.Abbreviation + ")" +
                             separator + "(" + Depth.DisplayUnit.Abbreviation + ")" +
                             separator + "(" + Depth.DisplayUnit.Abbreviation + ")" +
                             separator + "(" + Depth.DisplayUnit.Abbreviation + ")" +
                             separator + "(" + Distance.DisplayUnit.Abbreviation + ")" +
                             separator + "(" + Distance.DisplayUnit.Abbreviation + ")" +
                             separator + "(" + Distance.DisplayUnit.Abbreviation + ")" +
                             separator + "(" + WaterSpeed.DisplayUnit.Abbreviation + ")" +
                             separator + "(" + WaterSpeed.DisplayUnit.Abbreviation + ")" +
                             separator + "(" + WaterSpeed.DisplayUnit.Abbreviation + ")" +
                             separator + "(" + Angle.DisplayUnit.Abbreviation + ")" +
                             separator + "(" + WaterSpeed.DisplayUnit.Abbreviation + ")" +
                             separator + "(" + WaterSpeed.DisplayUnit.Abbreviation + ")" +
                             separator + "(" + WaterSpeed.DisplayUnit.Abbreviation + ")" +
                             separator + "(" + Snr.DisplayUnit.Abbreviation + ")" +
                             separator + "(" + Snr.DisplayUnit.Abbreviation + ")" +
                             separator + "(" + Snr.DisplayUnit.Abbreviation + ")" +
                             separator + "(" + Snr.DisplayUnit.Abbreviation + ")" +
                             separator + "(" + Snr.DisplayUnit.Abbreviation + ")" +
                             separator + "(" + Snr.DisplayUnit.Abbreviation + ")" +
                             separator + "(" + Temperature.DisplayUnit.Abbreviation + ")" +
                             separator + "(" + Voltage.DisplayUnit.Abbreviation + ")" +
                             separator + "(" + Angle.DisplayUnit.Abbreviation + ")"

                    );
            }

            // data
            int profileMeasCount = 0;
            // k is both the loop index and the value written in the station column, so stations
            // are numbered by their position in dataFile.Stations, starting at 000.
            for (int k = 0; k < dataFile.Stations.Count; k++)
            {
                // profileMeasCount is not reset per station. If station 0 holds 3 measurements,
                // the first measurement of station 1 gets row 003 with station 001.
                foreach (PointMeasurement progPm in dataFile.Stations[k].PointMeasurements)
                {
                    // The first column is profileMeasCount, the row's number in the file.
                    string line = string.Format(
                        CultureInfo.InvariantCulture.NumberFormat, "{0}", profileMeasCount.ToString("D3"));

                    // "D3" pads to at least three digits (7 becomes "007") and keeps longer
                    // numbers whole (1234 stays "1234").
                    line += separator + string.Format(
                        CultureInfo.InvariantCulture.NumberFormat, "{0}", k.ToString("D3"));

                    // The method is a station property, so every row of one station repeats the
                    // same label.
                    string s1 = TranslateVelocityMethod(
                        dataFile.Stations[k].VelocityMethod, localize);

                    // The fixed labels such as "0.6" and "0.2/0.8" contain dots. When the current
                    // culture uses a comma as decimal separator they become "0,6" and "0,2/0,8",
                    // so they read like the culture's other numbers. The replacement also applies
                    // to localized labels.
                    if (string.Equals(
                        System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator,
                        ","))
                    {
                        s1 = s1.Replace(".", ",");
                    }
                    // Method column, the third field after row number and station index.
                    line += separator + s1;

                    // Fractional depth of the point, for example 0.6 for a six-tenths point,
                    // before display conversion.
                    line += separator + FractionDecimal.ConvertToDisplayUnitAndFormatShowNaN(
                        progPm.FractionalDepth);

                    // MeasD is the point's depth below the surface: the station's final depth
                    // minus the point's distance from the bottom. For example, final depth 2.0
                    // with 0.8 from the bottom gives 1.2, before conversion to the Depth display
                    // unit.
                    line += separator + Depth.ConvertToDisplayUnitAndFormatShowNaN(
                        StationHelper.GetFinalDepth(dataFile.Stations[k]) - progPm.DistanceFromBottom);

                    // Npts and Spike are plain integer counts from the measurement's calculations,
                    // written without unit conversion.
                    line += separator + progPm.Calculations.Samples.ToString("D");

                    line += separator + progPm.Calculations.Spikes.ToString("D");

                    // Written with two decimals ("F2", so 0.9 becomes "0.90") in the current
                    // culture, not through a display-unit converter.
                    line += separator + dataFile.Stations[k].CorrectionFactor.ToString("F2");

                    // Loc and LocY are the station's position values, in the Distance display
                    // unit.
                    line += separator + Distance.ConvertToDisplayUnitAndFormatShowNaN(
                        dataFile.Stations[k].Location)
                        + separator + Distance.ConvertToDisplayUnitAndFormatShowNaN(
                        dataFile.Stations[k].LocationY);

                    // Depth1 and Depth2 are the two recorded station depths. FinalD is the
                    // StationHelper.GetFinalDepth result, the same value used for MeasD above.
                    line += separator + Depth.ConvertToDisplayUnitAndFormatShowNaN(
                        dataFile.Stations[k].Depth)
                        + separator + Depth.ConvertToDisplayUnitAndFormatShowNaN(
                        dataFile.Stations[k].Depth2)
                        + separator + Depth.ConvertToDisplayUnitAndFormatShowNaN(
                        StationHelper.GetFinalDepth(dataFile.Stations[k]));

                    // Ice thickness, then the distances from the water surface to the bottom of
                    // the ice and to the bottom of the slush, all in the Distance display unit.
                    line += separator + Distance.ConvertToDisplayUnitAndFormatShowNaN(
                        dataFile.Stations[k].IceThickness)
                        + separator + Distance.ConvertToDisplayUnitAndFormatShowNaN(
                        dataFile.Stations[k].WaterSurfaceToBottomOfIce)
                        + separator + Distance.ConvertToDisplayUnitAndFormatShowNaN(
                        dataFile.Stations[k].WaterSurfaceToBottomOfSlush);

                    // Calculated velocity components of this point, converted to the WaterSpeed
                    // display unit.
                    line += separator + WaterSpeed.ConvertToDisplayUnitAndFormatShowNaN(
                        progPm.Calculations.Velocity.X)
                        + separator + WaterSpeed.ConvertToDisplayUnitAndFormatShowNaN(
                        progPm.Calculations.Velocity.Y)
                        + separator + WaterSpeed.ConvertToDisplayUnitAndFormatShowNaN(
                        progPm.Calculations.Velocity.Z);

                    // Flow angle sits between the velocity and its errors, matching the Angle
                    // header position.
                    line += separator + Angle.ConvertToDisplayUnitAndFormatShowNaN(
                        progPm.Calculations.FlowAngle);

                    // Standard error for each velocity axis, in the same unit as VelX, VelY and
                    // VelZ.
                    line += separator + WaterSpeed.ConvertToDisplayUnitAndFormatShowNaN(
                        progPm.Calculations.VelocityStandardError.X)
                        + separator + WaterSpeed.ConvertToDisplayUnitAndFormatShowNaN(
                        progPm.Calculations.VelocityStandardError.Y)
                        + separator + WaterSpeed.ConvertToDisplayUnitAndFormatShowNaN(
                        progPm.Calculations.VelocityStandardError.Z);

                    // Beam0 to Beam2 fill SNR1 to SNR3, so zero-based beam names map to one-based
                    // headers.
                    line += separator + Snr.ConvertToDisplayUnitAndFormatShowNaN(
                        progPm.Calculations.Snr.Beam0)
                        + separator + Snr.ConvertToDisplayUnitAndFormatShowNaN(
                        progPm.Calculations.Snr.Beam1)
                        + separator + Snr.ConvertToDisplayUnitAndFormatShowNaN(
                        progPm.Calculations.Snr.Beam2);

                    // SNR standard deviations use the same beam-to-column mapping as the SNR
                    // columns.
                    line += separator + Snr.ConvertToDisplayUnitAndFormatShowNaN(
                        progPm.Calculations.SnrStandardDeviation.Beam0)
                        + separator + Snr.ConvertToDisplayUnitAndFormatShowNaN(
                        progPm.Calculations.SnrStandardDeviation.Beam1)
                        + separator + Snr.ConvertToDisplayUnitAndFormatShowNaN(
                        progPm.Calculations.SnrStandardDeviation.Beam2);

                    // Temperature, battery voltage and tilt are averages from the measurement's
                    // sample statistics rather than calculated flow values.
                    line += separator + Temperature.ConvertToDisplayUnitAndFormatShowNaN(
                        progPm.SampleStatistics.Temperature.Average);

                    line += separator + Voltage.ConvertToDisplayUnitAndFormatShowNaN(
                        progPm.SampleStatistics.BatteryVoltage.Average);

                    line += separator + Angle.ConvertToDisplayUnitAndFormatShowNaN(
                        progPm.SampleStatistics.Tilt.Average);

                    // AppendLine ends each row with the environment's newline.
                    s.AppendLine(line);
                    // Incremented only after the row is appended, so numbering starts at 000.
                    profileMeasCount++;
                }
            }

            // This method writes nothing before this call, so every row is built before any output
            // is attempted.
            ExportText.WriteFileIfWritable(outputFileName, s);
        }

        /// <summary>
        /// Maps a station's VelocityMethod to its export label: a Lang resource when localize is
        /// true, otherwise a short fixed English label such as "0.2/0.6/0.8" or "5-Point".
        /// </summary>
        private static string TranslateVelocityMethod(VelocityMethod method, bool localize)
        {
            string sMethod;

            switch (method)
            {
                case VelocityMethod.None:
                    sMethod = localize ? Lang.PC_Export_Measurement_VelocityMethod_None : "None";
                    break;
                case VelocityMethod.DepthOnly:
                    sMethod = localize ? Lang.PC_Export_Measurement_VelocityMethod_DepthOnly : "Depth Only";
                    break;
                case VelocityMethod.ManualEntry:
                    sMethod = localize ? Lang.PC_Export_Measurement_VelocityMethod_ManualEntry : "Manual";
                    break;
                case VelocityMethod.SixTenths:
                    sMethod = localize ? Lang.PC_Export_Measurement_VelocityMethod_SixTenths : "0.6";
                    break;
                case VelocityMethod.TwoTenthsEightTenths:
                    sMethod = localize ? Lang.PC_Export_Measurement_VelocityMethod_TwoTenthsEightTenths : "0.2/0.8";
                    break;
                case VelocityMethod.TwoTenthsSixTenthsEightTenths:
                    sMethod = localize ? Lang.PC_Export_Measurement_VelocityMethod_TwoTenthsSixTenthsEightTenths : "0.2/0.6/0.8";
                    break;
                case VelocityMethod.FiveTenths:
                    sMethod = localize ? Lang.PC_Export_Measurement_VelocityMethod_FiveTenths : "0.5";
                    break;
                case VelocityMethod.Kreps:
                    sMethod = localize ? Lang.PC_Export_Measurement_VelocityMethod_Kreps : "Kreps";
                    break;
                case VelocityMethod.FivePoint:
                    sMethod = localize ? Lang.PC_Export_Measurement_VelocityMethod_FivePoint : "5-Point";
                    break;
                case VelocityMethod.SixPoint:
                    sMethod = localize ? Lang.PC_Export_Measurement_VelocityMethod_SixPoint : "6-Point";
                    break;
                case VelocityMethod.VerticalVelocityCurve:
                    sMethod = localize ? Lang.PC_Export_Measurement_VelocityMethod_VerticalVelocityCurve : "Multi-Point";
                    break;
                // Any VelocityMethod value without a case here yields an empty Method column
                // instead of an exception.
                default:
                    sMethod = "";
                    break;
            }

            return sMethod;
        }
    }
}
