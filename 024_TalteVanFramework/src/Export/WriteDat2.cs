/*
 * Writes every sample of every point measurement as one row of a delimited text file, optionally
 * preceded by a build line, a column-name row and a unit row. For each point measurement, the
 * provider is called and its serialized output rebuilt into PointMeasurementDetails to reach the
 * samples. Rows build up in one StringBuilder, which ExportText.WriteFileIfWritable writes once at
 * the end.
 */
using System;
using System.Globalization;
using TalteVan.Globals.Persistence;
using TalteVan.Framework.Data;
using System.Text;
using TalteVan.Localization;
using TalteVan.Units;
using static TalteVan.Units.Measurements;

namespace TalteVan.Framework.Export
{
    public static class WriteDat2
    {
        /// <summary>
        /// showHeaders controls only the three header lines; data rows are written either way.
        /// </summary>
        public static void WriteFile(string outputFileName, DataFile dataFile, Func<PointMeasurement, IPropertyBagSerializable> pointMeasurementDetailsProvider, bool showHeaders, bool localize)
        {
            StringBuilder result = new StringBuilder();
            string separator = ExportText.GetSeparator(localize);

            if (showHeaders)
            {
                //Software version
                result.AppendLine(ExportText.GetSoftwareBuildString(localize));

                // The leading # column heads the station index that starts each data row; the
                // names follow the data column order.
                result.AppendLine("#" + separator + ((localize) ? Lang.PC_Export_Header_Year : "Year") + separator + ((localize) ? Lang.PC_Export_Header_Month : "Month") + separator +
                                               ((localize) ? Lang.PC_Export_Header_Day : "Day") + separator + ((localize) ? Lang.PC_Export_Header_Hour : "Hour") + separator +
                                               ((localize) ? Lang.PC_Export_Header_Minute : "Minute") + separator + ((localize) ? Lang.PC_Export_Header_Second : "Second") + separator +
                                               ((localize) ? Lang.PC_Export_Header_VelX : "VelX") + separator + ((localize) ? Lang.PC_Export_Header_VelY  : "VelY") + separator +
                                               ((localize) ? Lang.PC_Export_Header_VelZ : "VelZ") + separator + ((localize) ? Lang.PC_Export_Header_Snr1 : "SNR1") + separator +
                                               ((localize) ? Lang.PC_Export_Header_Snr2 : "SNR2") + separator + ((localize) ? Lang.PC_Export_Header_Snr3  : "SNR3") + separator +
                                               ((localize) ? Lang.PC_Export_Header_AccX : "AccX") + separator + ((localize) ? Lang.PC_Export_Header_AccY : "AccY") + separator +
                                               ((localize) ? Lang.PC_Export_Header_AccZ : "AccZ") + separator + ((localize) ? Lang.PC_Export_Header_Temp : "Temp"));

                // Seven empty unit cells cover the station index and the six date and time
                // columns; the units after them match the names above in order.
                result.AppendLine("()" + separator + "()" + separator + "()" + separator + "()" + separator + "()" + separator + "()" + separator + "()" + separator +
                                               "(" + WaterSpeed.DisplayUnit.Abbreviation + ")" + separator + "(" + WaterSpeed.DisplayUnit.Abbreviation + ")" + separator +
                                               "(" + WaterSpeed.DisplayUnit.Abbreviation + ")" + separator + "(" + Snr.DisplayUnit.Abbreviation + ")" + separator +
                                               "(" + Snr.DisplayUnit.Abbreviation + ")" + separator + "(" + Snr.DisplayUnit.Abbreviation + ")" + separator +
                                               "(" + Counts.DisplayUnit.Abbreviation + ")" + separator + "(" + Counts.DisplayUnit.Abbreviation + ")" + separator +
                                               "(" + Counts.DisplayUnit.Abbreviation + ")" + separator + "(" + Temperature.DisplayUnit.Abbreviation + ")");
            }

            // Incremented once per station, after all its samples, so it always equals i; every
            // sample from one station shares this zero-based index.
            int stationIndex = 0;           
            for (int i = 0; i < dataFile.Stations.Count; ++i)
            {
                foreach (PointMeasurement pm in dataFile.Stations[i].PointMeasurements)
                {
                    //Finish reading raw data and Produce a PointMeasurementDetails
                    PointMeasurementDetails pmDetails = new PointMeasurementDetails(pointMeasurementDetailsProvider(pm).Serialize());

                    //Save the raw file
                    foreach (Data.Probe.Sample sample in pmDetails.Samples)
                    {
                        // Each sample time is shifted by the file's LocalTimeUtcOffset before it
                        // is split into fields.
                        DateTime dt = sample.Time + dataFile.Properties.LocalTimeUtcOffset;
                        // Padded to two digits, so station 3 gives 03; index 100 or more prints
                        // three digits.
                        string lineData = String.Format(NumberFormatInfo.InvariantInfo, "{0}", stationIndex.ToString("D2"));
                        lineData += separator + dt.Year.ToString("D4");
                        lineData += separator + dt.Month.ToString("D2");
                        lineData += separator + dt.Day.ToString("D2");
                        lineData += separator + dt.Hour.ToString("D2");
                        lineData += separator + dt.Minute.ToString("D2");
                        // Only whole seconds are written, so samples within the same second share
                        // identical time columns.
                        lineData += separator + dt.Second.ToString("D2");
                        lineData += separator + WaterSpeed.ConvertToDisplayUnitAndFormatShowNaN(sample.Adv.Velocity.X);
                        lineData += separator + WaterSpeed.ConvertToDisplayUnitAndFormatShowNaN(sample.Adv.Velocity.Y);
                        lineData += separator + WaterSpeed.ConvertToDisplayUnitAndFormatShowNaN(sample.Adv.Velocity.Z);
                        // Beam0 to Beam2 fill the SNR1 to SNR3 columns.
                        lineData += separator + Snr.ConvertToDisplayUnitAndFormatShowNaN(sample.Adv.Snr.Beam0);
                        lineData += separator + Snr.ConvertToDisplayUnitAndFormatShowNaN(sample.Adv.Snr.Beam1);
                        lineData += separator + Snr.ConvertToDisplayUnitAndFormatShowNaN(sample.Adv.Snr.Beam2);
                        // Accelerometer axes are written in counts, matching the AccX to AccZ
                        // columns.
                        lineData += separator + Counts.ConvertToDisplayUnitAndFormatShowNaN(sample.Sensors.Accelerometer.X);
                        lineData += separator + Counts.ConvertToDisplayUnitAndFormatShowNaN(sample.Sensors.Accelerometer.Y);
                        lineData += separator + Counts.ConvertToDisplayUnitAndFormatShowNaN(sample.Sensors.Accelerometer.Z);
                        lineData += separator + Temperature.ConvertToDisplayUnitAndFormatShowNaN(sample.Sensors.Temperature);
                        result.AppendLine(lineData);
                    }
                }
                stationIndex++;
            }

            ExportText.WriteFileIfWritable(outputFileName, result);
        }
    }
}
