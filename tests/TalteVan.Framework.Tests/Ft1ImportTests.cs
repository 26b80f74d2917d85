/*
 * Tests reading a FlowTracker1 wading measurement that Write exports as .ctl, .dis, .sum and .dat
 * text files beside an empty .wad. Ft1ImportAsIs keeps the exported results, while
 * Ft1ImportRecalculated recomputes the section from the samples. Expected values come from the
 * same Points and StationFlow tables in feet and cfs, and are converted to SI with Ft and Cfs
 * before comparing. Some tests alter the written files before importing: a deleted table, a
 * mismatched serial, extra lines or an added BeamCheck block. One test writes the import back as a
 * handheld .ft file and reads it again.
 */
using System;
using System.IO;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Framework.FlowTracker1.ReadExported;
using Xunit;
using static TalteVan.Framework.Tests.HandheldData;

namespace TalteVan.Framework.Tests
{
    /// <summary>
    /// A FlowTracker1 wading measurement in English units, exported as .dis/.sum/.ctl/.dat: banks
    /// at 0 and 8 ft, 0.6 points at 2 and 6 ft, a 0.2/0.8 vertical at 4 ft, four samples a point.
    /// </summary>
    public class Ft1ImportTests : TempFolderTest
    {
        /// <summary>
        /// Ft converts feet to metres, and Cfs (Ft cubed) converts cubic feet per second to cubic
        /// metres per second, because the imported file holds SI values.
        /// </summary>
        private const double Ft = 0.3048, Cfs = Ft * Ft * Ft;

        // Station, %Dep, MeasD, depth, location, velocity (ft/s), temperature (deg F); banks have no samples.
        private static readonly (int St, double Dep, double MeasD, double Depth, double Loc, double Vel, double Temp)[] Points =
        {
            (0, 0.0, 0.0, 0.5, 0, 0, 60), (1, 0.6, 0.9, 1.5, 2, 1.0, 60), (2, 0.2, 0.4, 2.0, 4, 1.5, 61),
            (2, 0.8, 1.6, 2.0, 4, 1.1, 59), (3, 0.6, 0.9, 1.5, 6, 0.8, 60), (4, 0.0, 0.0, 0.5, 8, 0, 60),
        };

        // Mid-section per station: width x depth x velocity, the banks taking their neighbour's.
        private static readonly double[] StationFlow = { 1 * 0.5 * 1.0, 2 * 1.5 * 1.0, 2 * 2.0 * 1.3, 2 * 1.5 * 0.8, 1 * 0.5 * 0.8 };

        /// <summary>
        /// Writes the four exports and then the empty .wad, and returns the .wad path. serialInCtl
        /// changes only the handheld serial in the .ctl, so any value other than A123 disagrees
        /// with the serial in the .dis.
        /// </summary>
        private string Write(string serialInCtl = "A123")
        {
            var wad = Path.Combine(Folder, "CREEK.WAD");
            // Only points with a velocity get samples. Both banks have Vel 0, so measured holds
            // the four open-water points, and each keeps its index in Points (1 to 4) as its
            // record number.
            var measured = Points.Select((p, i) => (P: p, Number: i)).Where(x => x.P.Vel > 0).ToArray();
            // The total is 0.5 + 3 + 5.2 + 2.4 + 0.4 = 11.5, written below as Total_Discharge
            // 11.500 cfs.
            var total = StationFlow.Sum();
            File.WriteAllLines(Path.ChangeExtension(wad, ".ctl"), new[]
            {
                "File_Name CREEK.WAD",
                "FlowTracker_Handheld_ADV_Hardware_Configuration",
                "Serial_# " + serialInCtl, "System_Frequency 10", "Software_Ver 3.7", "CPU_Firmware_Version 3.7", "CPU_Board_Rev B",
                "FlowTracker_Handheld_ADV_User_Setup",
                "Default_Temperature 20.0 degC", "Default_Salinity 0.0", "Temperature_Mode MEASURED", "Default_Sound_Speed 1481.0 m/s",
                "Sample_Interval 1", "Samples_Per_Burst 40", "Keypad_Mode KEYPAD DISCHARGE", "Mounting_Correction 0.65%",
                "Adv_Probe_Configuration",
                "Serial_# P77", "Probe_Type 3D Side-Looking", "Number_of_Beams 3",
            });
            // The .dis has one row per point. Only the first row of each station carries MeanV,
            // Area, Flow and %Q; any later row of the same station writes zeros there.
            File.WriteAllLines(Path.ChangeExtension(wad, ".dis"), new[]
            {
                "File_Name CREEK.WAD", "Start_Date_and_Time 2008/07/15 10:00:00", "Site_Name Creek at Ford", "Operator(s) JD",
                "Sensor_Type FlowTracker", "Serial_# A123", "Software_Ver 3.7", "CPU_Firmware_Version 3.7", "Mounting_Correction 0.65%",
                "Unit_System English", "Discharge_Equation Mid-Section", "Start_Edge LEW", "#_Stations 4",
                "Total_Width 8.00 ft", "Total_Area 11.000 ft^2", $"Total_Discharge {total:F3} cfs", "Mean_Depth 1.375 ft",
                "Mean_Velocity 1.045 ft/s", "Mean_SNR 30.0 dB", "Mean_Verr 0.020 ft/s", "Mean_Temp 60.0 deg F", "Mean_Bnd 0 Best",
                "Discharge_Uncertainty_(ISO)", "Overall 5.2 %", "Accuracy 1.0 %",
                "Discharge_Uncertainty_(Statistical)", "Overall 3.1 %",
                "St Clock Loc Depth %Dep MeasD Npts Spike Vel SNR Angle Verr Bnd Temp CorrFact MeanV Area Flow %Q",
                "() (hh:mm) (ft) (ft) () (ft) () () (ft/s) (dB) (deg) (ft/s) () (F) () (ft/s) (ft^2) (cfs) (%)",
            }.Concat(Points.Select((p, i) =>
            {
                // For station 2, the 0.2 point (i = 2) is first and the 0.8 point (i = 3) is not.
                var first = i == 0 || Points[i - 1].St != p.St;
                var flow = StationFlow[p.St];
                // Points with a velocity report 4 samples (Npts). For station 2, area = 2 × 2.0 =
                // 4, MeanV = 5.2 / 4 = 1.300 and %Q = 100 × 5.2 / 11.5 ≈ 45.2. A bank uses area
                // 0.5, so the left bank's MeanV is 0.5 / 0.5 = 1.000.
                return $"{p.St} 10:{i:D2} {p.Loc:F2} {p.Depth:F2} {p.Dep:F1} {p.MeasD:F2} {(p.Vel > 0 ? 4 : 0)} 0 {p.Vel:F3} 30.0 2.9 0.020 0 {p.Temp:F1} 1.00 "
                    + (first ? $"{flow / (p.St == 0 || p.St == 4 ? 0.5 : p.St == 2 ? 4 : 3):F3} {(p.St == 0 || p.St == 4 ? 0.5 : 2 * p.Depth):F3} {flow:F3} {100 * flow / total:F1}" : "0 0 0 0");
            })));
            // The .sum has one summary row per measured point. Method is 2 for station 2's
            // two-point vertical and 1 elsewhere, and each row carries its own point's mean VelX
            // and temperature.
            File.WriteAllLines(Path.ChangeExtension(wad, ".sum"), new[]
            {
                "#  St Method %Dep MeasD Npts Spike CorrFact Loc Depth VelX VelY VelZ VxErr VyErr VzErr SNR1 SNR2 SNR3 ASD1 ASD2 ASD3 Temp Batt",
                "() () () () (ft) () () () (ft) (ft) (ft/s) (ft/s) (ft/s) (ft/s) (ft/s) (ft/s) (dB) (dB) (dB) (dB) (dB) (dB) (F) (V)",
            }.Concat(measured.Select(x =>
                $"{x.Number} {x.P.St} {(x.P.St == 2 ? 2 : 1)} {x.P.Dep:F1} {x.P.MeasD:F2} 4 0 1.00 {x.P.Loc:F2} {x.P.Depth:F2} {x.P.Vel:F3} 0.050 0.000 0.020 0.010 0.010 30.0 30.0 30.0 0.5 0.5 0.5 {x.P.Temp:F1} 12.1")));
            // The .dat has four raw samples per measured point, with VelX alternating +0.02 and
            // -0.02 around Vel so the mean is exactly Vel. For example, station 2's 0.8 point (1.1
            // ft/s) gives 1.12, 1.08, 1.12, 1.08. The minute field carries the record number and
            // the second field carries the sample index.
            File.WriteAllLines(Path.ChangeExtension(wad, ".dat"), new[]
            {
                "#  Year Month Day Hour Minute Second VelX VelY VelZ SNR1 SNR2 SNR3",
                "() () () () () () () (ft/s) (ft/s) (ft/s) (dB) (dB) (dB)",
            }.Concat(measured.SelectMany(x => Enumerable.Range(0, 4).Select(s =>
                $"{x.Number} 2008 7 15 10 {x.Number} {s} {x.P.Vel + (s % 2 == 0 ? 0.02 : -0.02):F3} 0.050 0.000 30 30 30"))));
            File.WriteAllText(wad, "");
            return wad;
        }

        [Fact]
        public void ExportedFlowTracker1FileIsImportedAsRecorded()
        {
            // The second argument is the UTC offset in hours; it is checked below as
            // LocalTimeUtcOffset.
            var import = new Ft1ImportAsIs(Write(), -6);
            var file = import.DataFile;
            Assert.Equal(StationFlow.Sum() * Cfs, file.Calculations.Discharge, 6);
            Assert.Equal(0.020 * Ft, file.Calculations.VelocityStandardError.X, 9);
            // The .dis gives "Overall 5.2 %" and "Mounting_Correction 0.65%"; the import holds
            // these as the fractions 0.052 and 0.0065.
            Assert.Equal(0.052, file.Calculations.UncertaintyIso.Overall, 9);
            Assert.Equal(0.0065, file.Configuration.MountingCorrection, 9);
            Assert.Equal(TimeSpan.FromHours(-6), file.Properties.LocalTimeUtcOffset);
            // The six .dis rows form five stations, because the two 4 ft rows share station number
            // 2.
            Assert.Equal(new[] { StationType.LeftBank, StationType.OpenWater, StationType.OpenWater, StationType.OpenWater, StationType.RightBank },
                file.Stations.Select(s => s.StationType).ToArray());
            Assert.Equal(VelocityMethod.TwoTenthsEightTenths, file.Stations[2].VelocityMethod);
            Assert.Equal(4 * Ft, file.Stations[2].Location, 9);
            Assert.Equal(StationFlow[2] * Cfs, file.Stations[2].Calculations.Discharge, 6);
            var point = file.Stations[2].PointMeasurements[1];
            Assert.Equal(0.8, point.FractionalDepth);
            // The samples come from that point's .dat rows. They are converted back to ft/s and
            // rounded to 9 places so the unit conversion's floating error does not matter.
            Assert.Equal(new[] { 1.12, 1.08, 1.12, 1.08 }, import.GetPointMeasurementDetails(point).Samples.Select(s => Math.Round(s.Adv.Velocity.X / Ft, 9)));

            // The import is kept as a handheld file.
            var ft = Path.Combine(Folder, "CREEK.ft");
            import.WriteDataFileComplete(ft);
            var reader = new DataFileComplete(ft);
            var copy = reader.GetDataFile();
            Assert.Equal(file.Calculations.Discharge, copy.Calculations.Discharge, 12);
            Assert.Equal(4, reader.GetPointMeasurementDetails(copy.Stations[2].PointMeasurements[1]).Samples.Count);
        }

        [Fact]
        public void RecalculatedImportComputesTheSectionFromTheSamples()
        {
            var import = new Ft1ImportRecalculated(Write(), 0);
            var file = import.DataFile;
            // The ValidationFailed flag must be clear, meaning the recalculation's checks pass on
            // this data.
            Assert.False(file.Calculations.Warnings.HasFlag(Data.Calculations.QualityControlWarnings.ValidationFailed));
            // Same mid-section from the sample means, with the 0.65 % mounting correction applied.
            Assert.Equal(StationFlow.Sum() * Cfs * 1.0065, file.Calculations.Discharge, 6);
            // Station 2's mean in the vertical is (1.5 + 1.1) / 2 = 1.3 ft/s, raised by the 0.65 %
            // mounting correction.
            Assert.Equal(1.3 * Ft * 1.0065, file.Stations[2].Calculations.MeanVelocityInVertical.X, 6);
        }

        [Fact]
        public void EachPointKeepsTheTemperatureOfItsOwnSummaryRecord()
        {
            var wad = Write();
            foreach (var import in new Ft1Import[] { new Ft1ImportAsIs(wad, 0), new Ft1ImportRecalculated(wad, 0) })
            {
                // These are station 2's 0.2 and 0.8 points, whose .sum rows give 61 and 59 deg F.
                var points = import.DataFile.Stations[2].PointMeasurements;
                // The sensor temperature is in degrees Celsius; × 9/5 + 32 turns it back to
                // Fahrenheit, so 16.111… gives 61.0.
                Assert.Equal(new[] { 61.0, 59.0 }, points.Select(p => Math.Round(import.PointMeasurementDetailsProvider(p).Samples[0].Sensors.Temperature * 9 / 5 + 32, 6)));
            }
        }

        [Theory]
        [InlineData("missing")]
        [InlineData("mismatch")]
        public void IncompleteOrInconsistentExportsAreRefused(string fault)
        {
            // "mismatch" changes only the .ctl serial, so it disagrees with A123 in the .dis.
            // "missing" writes consistent files and then deletes the .sum.
            var wad = Write(fault == "mismatch" ? "A999" : "A123");
            if (fault == "missing")
                File.Delete(Path.ChangeExtension(wad, ".sum"));
            // Record.Exception returns the thrown exception, or null if nothing is thrown, so its
            // type and inner message can be checked afterwards.
            var error = Record.Exception(() => new Ft1ImportAsIs(wad, 0));
            Assert.IsType<IOException>(error);
            if (fault == "missing")
                Assert.Equal("SUM", error.InnerException.Message);
        }

        [Theory]
        [InlineData("spaces")]
        [InlineData("note")]
        public void ExportsWithExtraLinesAreReadPast(string extra)
        {
            var wad = Write();
            var sum = Path.ChangeExtension(wad, ".sum");
            // A trailing line of spaces in each table, or a note above the summary table.
            if (extra == "note")
                File.WriteAllLines(sum, new[] { "FlowTracker summary of CREEK.WAD" }.Concat(File.ReadAllLines(sum)));
            else
                foreach (var ext in new[] { ".dis", ".sum", ".dat" })
                    File.AppendAllText(Path.ChangeExtension(wad, ext), "    " + Environment.NewLine);
            // The discharge must match the one read from the unaltered files.
            Assert.Equal(StationFlow.Sum() * Cfs, new Ft1ImportAsIs(wad, 0).DataFile.Calculations.Discharge, 6);
        }

        [Fact]
        public void BeamCheckRecordedInTheExportIsImported()
        {
            var wad = Write();
            var dis = Path.ChangeExtension(wad, ".dis");
            var lines = File.ReadAllLines(dis).ToList();
            // The BeamCheck block goes just above the table header line that starts with "St ",
            // and only the noise level check fails.
            lines.InsertRange(lines.FindIndex(l => l.StartsWith("St ")), new[]
            {
                "Automatic_Quality_Control_Test_(BeamCheck)", "7/15/2008 9:55:00 AM",
                "Noise_level_check Fail", "SNR_check Pass", "Peak_location_check Pass", "Peak_shape_check Pass",
            });
            File.WriteAllLines(dis, lines);
            var file = new Ft1ImportAsIs(wad, 0).DataFile;
            var noise = Data.Calculations.QualityControlWarnings.NoiseLevel;
            // Single() also asserts that exactly one beam check was imported. Its warnings are
            // exactly NoiseLevel, and the same flag reaches the file's overall warnings.
            Assert.Equal(noise, file.BeamChecks.Single().AutoQualityControlWarnings);
            Assert.True(file.Calculations.Warnings.HasFlag(noise));
        }
    }
}
