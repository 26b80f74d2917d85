/*
 * Converts synthetic sonar files written by DxFile and checks the HSX text and result files the
 * converter writes. Run writes a parameter file whose first line is PATH= the test folder, points
 * the form at it through a LOGFILE= argument, and blocks in Application.Run until the form closes;
 * Record and Values then pick records out and count their values. Each test gets its own temporary
 * folder, made in the constructor and removed with its contents by Dispose.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace PingDSPConverter.Tests
{
    /// <summary>
    /// Runs the converter as a host program does: a LOGFILE= parameter file, the form's
    /// ProcessCommandLine, then Application.Run until the form closes itself.
    /// </summary>
    public class ConverterTests : IDisposable
    {
        /// <summary>
        /// A fresh name per instance, and xUnit builds one instance per test, so tests never share
        /// output files.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "pingdsp-" + Guid.NewGuid().ToString("N"));

        public ConverterTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        string Dir(string name)
        {
            return Path.Combine(_dir, name);
        }

        /// <summary>
        /// On the command line LOGFILE= names this parameter file; a LOGFILE= line inside it names
        /// a separate file that lists the written outputs.
        /// </summary>
        void Run(params string[] parameterLines)
        {
            string parameters = Dir("params.txt");
            File.WriteAllLines(parameters, new[] { "PATH=" + _dir }.Concat(parameterLines));
            PingConverter form = new PingConverter();
            Assert.True(form.ProcessCommandLine(new[] { "LOGFILE=" + parameters }));
            // Blocks until the form closes itself; a form that never closes would hang the test.
            Application.Run(form);
            // The converter is expected to delete the parameter file once it has run.
            Assert.False(File.Exists(parameters));
        }

        static string[] Record(string[] lines, string keyword, int count = 0)
        {
            // Matching the keyword plus a space keeps a longer keyword with the same start from
            // matching; with count 2 the RSS header and its two data lines are returned.
            int at = Array.FindIndex(lines, l => l.StartsWith(keyword + " "));
            Assert.True(at >= 0, keyword + " record missing");
            return lines.Skip(at).Take(count + 1).ToArray();
        }

        static int Values(string line)
        {
            // Empty tokens are dropped, so repeated or trailing spaces don't change the count.
            return line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Length;
        }

        [Fact]
        public void RemoteRunConvertsFilesInParallelAndWritesResultFile()
        {
            DxFile.Write(Dir("north.3dss-dx"), 20);
            DxFile.Write(Dir("south.3dss-dx"), 30, lat: -45);
            Run("FILE=north.3dss-dx", "FILE=south.3dss-dx", "LOGFILE=" + Dir("log.txt"), "BINNINGINFO=1=0=0=0=0=0=0");

            string[] result = File.ReadAllLines(Dir("~pingDspResult.txt"));
            // One result line per converted input; the pings reported are one more than the count
            // passed to DxFile.Write (20 gives 21), while 20 POS records are written.
            Assert.Equal(2, result.Length);
            Assert.EndsWith("north.3dss-dx  Pings: 21  Zone: 20 N", result[0]);
            Assert.EndsWith("south.3dss-dx  Pings: 31  Zone: 20 S", result[1]);
            // Sorted because the log need not list the parallel outputs in FILE order.
            Assert.Equal(new[] { "north.HSX", "south.HSX" }, File.ReadAllLines(Dir("log.txt")).Select(Path.GetFileName).OrderBy(n => n));

            string[] hsx = File.ReadAllLines(Dir("north.HSX"));
            Assert.Equal(new[] { "FTP NEW 2", "HSX", "TND 13:05:07 5/17/2020 ", "INF \"\" \"\" \"\" \"\" 0.00 0.00 1500" }, hsx.Take(4));
            Assert.Equal("MBI 2 2 204 1081 40 40 0.000 0.000", Record(hsx, "MBI")[0]);
            Assert.Equal(20, hsx.Count(l => l.StartsWith("POS 0 ")));
            // 45N on the central meridian of UTM zone 20 (63W)
            Assert.Equal("POS 0 47107.250 500000 4982950.4", Record(hsx, "POS")[0]);
            // The southern northing is 10000000 - 4982950.4 = 5017049.6, counted from the
            // southern-hemisphere false northing.
            Assert.Equal("POS 0 47107.250 500000 5017049.6", Record(File.ReadAllLines(Dir("south.HSX")), "POS")[0]);
            Assert.Equal("GYR 1 47107.250 87.5", Record(hsx, "GYR")[0]);
            Assert.Equal("HCP 1 47107.25 -0.12 1.23 -0.45", Record(hsx, "HCP")[0]);

            // 3D samples below the 20 degree tilt: 32 of 40 on each side
            string[] rss = Record(hsx, "RSS", 2);
            Assert.StartsWith("RSS 2 47107.250 0 32 32 1500.00 1 0.0 ", rss[0]);
            Assert.Equal(32, Values(rss[1]));
            Assert.Equal(32, Values(rss[2]));
            string[] rmb = Record(hsx, "RMB", 3);
            // 64 beams are the 32 port plus 32 starboard samples of the RSS header.
            Assert.Equal("RMB 2 47107.250 2 204 1081 64 1500 1", rmb[0]);
            Assert.All(rmb.Skip(1), l => Assert.Equal(64, Values(l)));
            // Tokens 31 and 32 are the last of the first 32 values and the first of the second 32.
            Assert.Equal(new[] { "35.62", "-35.62" }, rmb[2].Split(' ').Skip(31).Take(2)); // port angles positive, starboard negative
        }

        /// <summary>
        /// BINNINGINFO holds seven '='-separated fields; MBI gives beams per side and RMB their
        /// total, e.g. 0.5-degree bins out to 60 degrees make 60 / 0.5 = 120 per side and 240
        /// beams.
        /// </summary>
        [Theory]
        [InlineData("1=0=0=0=0=0=0", 40, 64)]       // no binning: every used 3D sample
        [InlineData("0=1=0=0=0=0=0", 8, 16)]        // the sonar's own bathymetry
        [InlineData("0=0=1=0.5=60=0=0", 120, 240)]  // equal-angle bins of 0.5 degrees to 60 degrees
        [InlineData("0=0=0=0=0=50=25", 100, 200)]   // downsampling: range 50, track 25
        public void BinningModesSetTheBeams(string binning, int mbiPerSide, int beams)
        {
            DxFile.Write(Dir("a.3dss-dx"), 3);
            Run("FILE=a.3dss-dx", "BINNINGINFO=" + binning);

            string[] hsx = File.ReadAllLines(Dir("a.HSX"));
            Assert.Equal("MBI 2 2 204 1081 " + mbiPerSide + " " + mbiPerSide + " 0.000 0.000", Record(hsx, "MBI")[0]);
            string[] rmb = Record(hsx, "RMB", 3);
            // Token 6 of the RMB header is the beam count, as in "RMB 2 47107.250 2 204 1081 64".
            Assert.Equal(beams.ToString(), rmb[0].Split(' ')[6]);
            Assert.All(rmb.Skip(1), l => Assert.Equal(beams, Values(l)));
            Assert.Contains(rmb[1].Split(' '), v => v != "0" && v != "");
        }

        [Fact]
        public void SizeLimitSplitsOutputAtRecords()
        {
            DxFile.Write(Dir("big.3dss-dx"), 60, samples3D: 2000);
            Run("FILE=big.3dss-dx", "FILESIZELIMIT=1", "LOGFILE=" + Dir("log.txt"), "BINNINGINFO=1=0=0=0=0=0=0");

            // Ordering by path length first puts big.HSX before big_1.HSX and big_10.HSX after
            // big_9.HSX.
            string[] parts = Directory.GetFiles(_dir, "big*.HSX").OrderBy(f => f.Length).ThenBy(f => f).ToArray();
            Assert.True(parts.Length > 1);
            // The log holds a single line, naming big_(n-1).HSX where n is the number of parts
            // found.
            Assert.Equal(Dir("big_" + (parts.Length - 1) + ".HSX"), File.ReadAllLines(Dir("log.txt")).Single().Replace('\\', '/'));
            int pings = 0;
            foreach (string part in parts)
            {
                string[] lines = File.ReadAllLines(part);
                // FILESIZELIMIT=1 bounds each part at 1024 * 1024 bytes with 1024 bytes of slack.
                Assert.True(new System.IO.FileInfo(part).Length <= 1024 * 1024 + 1024, part);
                Assert.Equal("FTP NEW 2", lines[0]);
                // Each part starts with its own header, and the line after EOH opens a
                // three-letter record, so splits fall between records.
                Assert.Matches("^[A-Z]{3} ", lines[Array.IndexOf(lines, "EOH") + 1]);
                pings += lines.Count(l => l.StartsWith("RMB "));
            }
            Assert.Equal(60, pings);
        }

        [Fact]
        public void LongFileOfSmallPingsIsConvertedToTheEnd()
        {
            // the first chunk of this file sizes the next at over 2000 pings, whose text would size the third past int range
            DxFile.Write(Dir("long.3dss-dx"), 2500, samples3D: 50);
            Run("FILE=long.3dss-dx", "BINNINGINFO=1=0=0=0=0=0=0");

            Assert.Equal(2500, File.ReadLines(Dir("long.HSX")).Count(l => l.StartsWith("RMB ")));
        }

        [Fact]
        public void MissingAndEmptyInputsGiveNoResult()
        {
            File.WriteAllBytes(Dir("empty.3dss-dx"), new byte[0]);
            DxFile.Write(Dir("good.3dss-dx"), 2);
            Run("FILE=missing.3dss-dx", "FILE=empty.3dss-dx", "FILE=good.3dss-dx");

            Assert.False(File.Exists(Dir("missing.HSX")));
            // An empty input still leaves a zero-byte HSX while a missing one leaves none; neither
            // gets a result line.
            Assert.Equal(0, new System.IO.FileInfo(Dir("empty.HSX")).Length);
            Assert.EndsWith("good.3dss-dx  Pings: 3  Zone: 20 N", File.ReadAllLines(Dir("~pingDspResult.txt")).Single());
        }

        [Fact]
        public void InputThatIsNotSonarDataLeavesTheOtherFilesConverting()
        {
            File.WriteAllText(Dir("bad.3dss-dx"), "not sonar data");
            DxFile.Write(Dir("good.3dss-dx"), 2);
            // A Windows Forms timer ticks on the loop Application.Run pumps; after 60 s it ends
            // that loop, so a stalled conversion fails the asserts instead of hanging.
            using (Timer hang = new Timer { Interval = 60000 })
            {
                hang.Tick += (s, e) => Application.ExitThread();
                hang.Start();
                Run("FILE=bad.3dss-dx", "FILE=good.3dss-dx");
            }

            Assert.EndsWith("good.3dss-dx  Pings: 3  Zone: 20 N", File.ReadAllLines(Dir("~pingDspResult.txt")).Single());
        }

        [Theory]
        [InlineData("[Geodesy]\nZoneName=UTM 20 North, US survey feet\nUnit=0.3048006096012192\nScale=0.9996\nRefLon=-63\nFEast=1640416.6667\n", true)]
        [InlineData("[Survey]\nUnit=1\n", false)]
        public void ProjectIniGivesTheProjection(string ini, bool loads)
        {
            // In the first case 1640416.6667 survey feet × 0.3048006096 ≈ 500000 m, the same
            // easting as the default, so the POS line matches the first test's.
            File.WriteAllText(Dir("project.ini"), ini);
            DxFile.Write(Dir("a.3dss-dx"), 2);
            Run("HYPACKINI=" + Dir("project.ini"), "FILE=a.3dss-dx");

            // positions are written in metres whatever the project's work unit
            if (loads)
                Assert.Equal("POS 0 47107.250 500000 4982950.4", Record(File.ReadAllLines(Dir("a.HSX")), "POS")[0]);
            else
                Assert.False(File.Exists(Dir("a.HSX")));
            // The ini without a Geodesy section converts nothing and leaves the result file empty.
            Assert.Equal(loads ? 1 : 0, File.ReadAllLines(Dir("~pingDspResult.txt")).Length);
        }
    }
}
