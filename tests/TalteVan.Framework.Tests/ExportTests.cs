/*
 * Writes the .dat, .sum, .ctl and .dis exports of the section built by
 * HandheldData.ComputedSection into this test's own folder. It then reads them back as split rows
 * and checks their record counts and setup values, with columns looked up by header name. Exported
 * numbers are compared with the section's computed results. A second test writes the .sum under
 * German culture and checks its separators.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using TalteVan.Framework.Data;
using TalteVan.Framework.Export;
using Xunit;
using static TalteVan.Framework.Tests.HandheldData;

namespace TalteVan.Framework.Tests
{
    public class ExportTests : TempFolderTest
    {
        private static double Number(string field) => double.Parse(field, CultureInfo.InvariantCulture);

        /// <summary>The rows of an export, each split into its fields.</summary>
        private string[][] Rows(string name, char separator = ',') =>
            File.ReadAllLines(Path.Combine(Folder, name)).Select(l => l.Split(separator)).ToArray();

        /// <summary>The value of a "name,unit,value" line of a setup or overview section.</summary>
        private string Value(string name, string key) => Rows(name).First(r => r[0] == key).Last();

        [Fact]
        public void FlowTrackerExportsDescribeTheSection()
        {
            // Invariant culture makes the writers produce '.' decimals and ',' separators, which
            // Rows and Number rely on.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            var file = ComputedSection();
            // With UTC−5, T0 (09:00 UTC) shows as 04:00 local, the hour seen in the .dat time
            // fields and the .dis Clock column.
            file.Properties.LocalTimeUtcOffset = TimeSpan.FromHours(-5);
            WriteDat2.WriteFile(Path.Combine(Folder, "Creek.dat"), file, DetailsOf, false, false);
            WriteSum2.WriteFile(Path.Combine(Folder, "Creek.sum"), file, true, false);
            WriteCtl2.WriteFile(Path.Combine(Folder, "Creek.ctl"), file, DetailsOf, false);
            WriteDis2.WriteFile(Path.Combine(Folder, "Creek.dis"), file, DetailsOf, true, false);

            // .dat: one record per sample, station number, local time, velocities, SNR,
            // accelerometer and temperature.
            var dat = Rows("Creek.dat");
            // There are 600 samples from the long 0.6 point, plus 20 each from the 0.2, 0.8 and 3
            // m points, giving 660 rows. Row 620 is therefore the first sample of the 0.8 point.
            Assert.Equal(600 + 3 * 20, dat.Length);
            var first08 = dat[600 + 20];
            Assert.Equal(new[] { "02", "2021", "05", "04", "04", "16", "00" }, first08.Take(7));
            // The first sample has index 0, which is even, so its X velocity is mean + spread: 0.4
            // + 0.02.
            Assert.Equal(0.4 + 0.02, Number(first08[7]), 4);
            Assert.Equal(15, Number(first08[16]));

            // .sum: one record per point measurement.
            var sum = Rows("Creek.sum");
            var header = sum[1];
            // The first three rows are skipped as header rows. Column 1 holds the station number
            // and column 3 the fractional depth.
            var point08 = sum.Skip(3).Single(r => r[1] == "002" && r[3] == "0.8");
            string Sum(string column) => point08[Array.IndexOf(header, column)];
            Assert.Equal("0.2/0.8", Sum("Method"));
            Assert.Equal(0.8 - 0.1, Number(Sum("MeasD")), 9);
            Assert.Equal(20, Number(Sum("Npts")));
            Assert.Equal(0.4, Number(Sum("VelX")), 9);
            // StandardError(0.02, 20) = √(20·0.0004/19)/√20 ≈ 0.00459.
            Assert.Equal(StandardError(0.02, 20), Number(Sum("VxErr")), 4);
            // Only stations 1, 2 (twice) and 3 have points; the banks have none, so there are four
            // records, numbered 000–003.
            Assert.Equal(4, sum.Length - 3);
            Assert.Equal(new[] { "000", "001", "002", "003" }, sum.Skip(3).Select(r => r[0]));

            // .ctl: the setup.
            Assert.Equal("5", Value("Creek.ctl", "Number_Of_Stations"));
            Assert.Equal("2021-05-04 04:00:00Z", Value("Creek.ctl", "Start_Time"));
            Assert.Equal("FT2H1234", Value("Creek.ctl", "Handheld_Serial_Number"));
            Assert.Equal("P2045", Value("Creek.ctl", "ADV_Serial_Number"));
            // The probe configuration's 10e6 Hz is exported in MHz with two decimals.
            Assert.Equal(new[] { "ADV_System_Frequency", "MHz", "10.00" }, Rows("Creek.ctl").First(r => r[0] == "ADV_System_Frequency"));
            Assert.Equal("MidSection", Value("Creek.ctl", "Configuration_Discharge_Equation"));

            // .dis: the results, then one record per point measurement (stations without any
            // get one record too); the station results stand on its first record.
            Assert.Equal(file.Calculations.Discharge, Number(Value("Creek.dis", "Total_Discharge")), 4);
            Assert.Equal(file.Calculations.Area, Number(Value("Creek.dis", "Total_Area")), 5);
            // The section's overall uncertainty is a fraction, while the export gives it in
            // percent.
            Assert.Equal(100 * file.Calculations.UncertaintyIso.Overall, Number(Rows("Creek.dis").First(r => r[0] == "Overall").Last()), 2);
            // The station table starts at the "St" header row. Skip(2) passes that header and the
            // row after it.
            var dis = Rows("Creek.dis").SkipWhile(r => r[0] != "St").ToArray();
            var stations = dis.Skip(2).ToArray();
            string Dis(string[] row, string column) => row[Array.IndexOf(dis[0], column)];
            Assert.Equal(new[] { "000", "001", "002", "002", "003", "004" }, stations.Select(r => r[0]));
            Assert.Equal("04:15:00", Dis(stations[2], "Clock"));
            // Row 3 is the second record of station 002; station results stand only on a station's
            // first record.
            Assert.Equal(file.Stations.Select(s => Math.Round(s.Calculations.Discharge, 4)), stations.Where((r, i) => i != 3).Select(r => Number(Dis(r, "Flow"))));
            Assert.Equal("NaN", Dis(stations[3], "Flow"));
            Assert.Equal(100, stations.Where((r, i) => i != 3).Sum(r => Number(Dis(r, "%Q"))), 1);
        }

        [Fact]
        public void LocalizedExportsUseTheCultureSeparators()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var file = ComputedSection();
                WriteSum2.WriteFile(Path.Combine(Folder, "Creek.sum"), file, true, true);
                var sum = Rows("Creek.sum", ';');
                Assert.All(sum.Skip(1), r => Assert.Equal(sum[1].Length, r.Length));
                // sum[5] is record 002, the 0.8 point, so its depth column shows a German decimal
                // comma.
                Assert.Equal("0,8", sum[5][3]);
            }
            finally
            {
                // The culture is restored for whatever runs next on this thread.
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            }
        }
    }
}
