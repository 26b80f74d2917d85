using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using csmatio.types;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.AppLogic.Tests;
using TalteVan.Framework.Tests.Rsq;
using TalteVan.Clients.Wpf.Export;
using TalteVan.Clients.Wpf.Screens.MovingBoat.DataEditing.ExtractSubsection;
using TalteVan.Framework.Data.MovingBoat;
using Xunit;

namespace TalteVan.RSQ.Tests
{
    /// <summary>
    /// The exports of a post-processed moving-boat session of two simulated 26-sample transects
    /// (flow from the 1/6 power law, the boat crossing at 1 m/s).
    /// </summary>
    [Collection(TestPlatform.Collection)]
    public class MovingBoatExportTests
    {
        private static void WithSession(Action<TestPlatform, MovingBoatDataSessionModel> test)
        {
            using (var platform = TestPlatform.Use())
            {
                var file = Crossings.SavedSession(platform.InternalDataFolder, Crossings.Samples(26), Crossings.Samples(26));
                using (var session = new MovingBoatDataSessionModel(MovingBoatDataSession.OpenPostProcessingSession(file)))
                {
                    foreach (var measurement in session.AdcpMeasurements)
                        measurement.LoadSamples();
                    test(platform, session);
                }
            }
        }

        // The per-transect ASCII files are named with a backslash before the file name, so without
        // path mapping they land beside the data folder, named after it: found either way.
        private static string[] TransectFile(TestPlatform platform, string name) =>
            File.ReadAllLines(Directory.GetFiles(Directory.GetParent(platform.InternalDataFolder).FullName, "*" + name, SearchOption.AllDirectories)
                .Single(f => f.Contains(Path.GetFileName(platform.InternalDataFolder))));

        [Fact]
        public void MatlabExportWritesOneStructurePerParameterGroup()
        {
            WithSession((platform, session) =>
            {
                var arrays = new MatlabExporter(session.AdcpMeasurements[0]).Export();
                Assert.All(arrays, a => Assert.IsType<MLStructure>(a));
                // The stand-in keeps a double array's values in its private field.
                double[] Values(string structure, string field) => (double[])typeof(MLDouble).GetField("_real", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(((MLStructure)arrays.Single(a => a.Name == structure))[field]);
                // Every sample of the flat channel is 4.2 m deep; the instrument sits 0.2 m deep.
                Assert.Equal(Enumerable.Repeat(Crossings.Depth, 26), Values("Summary", "Depth"));
                Assert.Equal(new[] { SimulatedAdcp.TransducerDepth }, Values("Setup", "sensorDepth"));
            });
        }

        [Fact]
        public void AsciiExportsWriteTheSummaryAndOneFilePerTransect()
        {
            WithSession((platform, session) =>
            {
                var discharge = session.AdcpMeasurements[0].Summary.TotalDischarge;
                var summary = new AsciiSummaryExporter(session).Export();
                Assert.Contains(summary, l => l.StartsWith("1\t01-Transect\t"));
                Assert.Contains(summary, l => l.StartsWith("2\t02-Transect\t"));
                Assert.Contains("Total Q (m³/s);" + Math.Round(discharge, 4).ToString(CultureInfo.CurrentCulture), summary);

                // As "ASCII export all" writes them beside the summary (Site.dis): Site_T01.XYZ.vel,
                // Site_T01.snr and Site_T01.sum for the first transect.
                var dis = Path.Combine(platform.InternalDataFolder, "Site.dis");
                new AsciiMovingBoatSnrCellExporter(session).ExportFile(Path.ChangeExtension(dis, ".snr"));
                new AsciiMovingBoatVelocityCellExporter(session).ExportFile(dis);
                new AsciiMovingBoatTransectSummaryExporter(session).ExportFile(Path.ChangeExtension(dis, ".sum"));

                var velocities = TransectFile(platform, "Site_T01.XYZ.vel");
                Assert.Equal(27, velocities.Length);
                Assert.StartsWith("Station number,Date/Time,Frequency (MHz),Profile type,Depth (m)", velocities[0]);
                // Cell 1 east velocity over ground: the simulated flow's mean over the cell.
                var cell1 = double.Parse(velocities[1].Split(',')[8], CultureInfo.CurrentCulture);
                Assert.Equal(SimulatedAdcp.CellMean(SimulatedAdcp.PowerLaw(0.9), Crossings.Depth, 0), cell1, 6);
                Assert.Equal(27, TransectFile(platform, "Site_T02.XYZ.vel").Length);

                var snr = TransectFile(platform, "Site_T01.snr");
                Assert.Contains("Cell1 SNR1 (dB)", snr[0]);
                Assert.Equal("30", snr[1].Split(',')[7]);

                var transect = TransectFile(platform, "Site_T01.sum");
                Assert.Equal(27, transect.Length);
                Assert.Equal(Crossings.Depth.ToString(CultureInfo.CurrentCulture), transect[1].Split(',')[4]);
            });
        }

        /// <summary>
        /// With the instrument turned 45° to the flow, the velocity file's direction is -45° and the
        /// normal velocity, speed times the cosine of that direction, equals the first component.
        /// </summary>
        [Fact]
        public void VelocityExportTakesTheNormalVelocityFromTheDirectionInDegrees()
        {
            using (var platform = TestPlatform.Use())
            {
                var samples = Enumerable.Range(1, 26).Select(n => SimulatedAdcp.Sample(n, Crossings.Depth, SimulatedAdcp.PowerLaw(0.9), 0, -1, heading: 45)).ToArray();
                using (var session = new MovingBoatDataSessionModel(MovingBoatDataSession.OpenPostProcessingSession(Crossings.SavedSession(platform.InternalDataFolder, samples))))
                {
                    session.AdcpMeasurements[0].LoadSamples();
                    new AsciiMovingBoatVelocityCellExporter(session).ExportFile(Path.Combine(platform.InternalDataFolder, "Site.dis"));
                    // Cell 1: Vel1 is column 8, Dir column 13 and NVel column 14.
                    var cell1 = TransectFile(platform, "Site_T01.XYZ.vel")[1].Split(',').Select(v => double.TryParse(v, NumberStyles.Float, CultureInfo.CurrentCulture, out var d) ? d : double.NaN).ToArray();
                    Assert.Equal(-45, cell1[13], 3);
                    Assert.Equal(cell1[8], cell1[14], 6);
                }
            }
        }

        /// <summary>
        /// A boat weaving across (1 m/s across, 1 m/s up or down the flow in turn): each sample adds
        /// √2 m of track but about 1 m of distance made good, both counted from the end of the
        /// three start-edge samples.
        /// </summary>
        [Fact]
        public void TransectSummaryExportKeepsTrackAndMadeGoodDistancesApart()
        {
            using (var platform = TestPlatform.Use())
            {
                var samples = Enumerable.Range(1, 26).Select(n => SimulatedAdcp.Sample(n, Crossings.Depth, SimulatedAdcp.PowerLaw(0.9), n % 2 == 0 ? 1 : -1, -1)).ToArray();
                using (var session = new MovingBoatDataSessionModel(MovingBoatDataSession.OpenPostProcessingSession(Crossings.SavedSession(platform.InternalDataFolder, samples))))
                {
                    session.AdcpMeasurements[0].LoadSamples();
                    new AsciiMovingBoatTransectSummaryExporter(session).ExportFile(Path.Combine(platform.InternalDataFolder, "Site.sum"));
                    // Track is column 16, DMG column 17.
                    var last = TransectFile(platform, "Site_T01.sum").Last().Split(',');
                    Assert.Equal(23 * Math.Sqrt(2), double.Parse(last[16], CultureInfo.CurrentCulture), 2);
                    Assert.Equal(Math.Sqrt(23 * 23 + 1), double.Parse(last[17], CultureInfo.CurrentCulture), 2);
                }
            }
        }

        /// <summary>With a decimal comma, every FlowPack row keeps its eight comma-separated columns.</summary>
        [Fact]
        public void FlowPackExportKeepsItsColumnsUnderADecimalComma()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                WithSession((platform, session) =>
                {
                    var flowPack = new FlowPackCsvExporter(session).Export();
                    Assert.All(flowPack, row => Assert.Equal(8, row.Split(',').Length));
                    Assert.Equal(session.AdcpMeasurements[0].Summary.TotalDischarge, double.Parse(flowPack[1].Split(',').Last(), CultureInfo.InvariantCulture), 3);
                });
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void FlowPackAndAgilaExportsListTheTransectsAndTheirSamples()
        {
            WithSession((platform, session) =>
            {
                var flowPack = new FlowPackCsvExporter(session).Export();
                Assert.Equal("Year,Month,Day,Hour,Minute,Seconds,Duration (s),Discharge (m3/s)", flowPack[0]);
                Assert.Equal(3, flowPack.Count);
                Assert.Equal(session.AdcpMeasurements[1].Summary.TotalDischarge, double.Parse(flowPack[2].Split(',').Last(), CultureInfo.InvariantCulture), 3);

                var agila = new AgilaExporter(session).Export(session.AdcpMeasurements[0]);
                // Per sample a time line (yy MM dd HH mm ss ff, sample, error flag, ...) among its lines.
                Assert.Equal(26, agila.Count(l => l != null && l.StartsWith("20 06 01 10 00 ")));
                Assert.Contains(agila, l => l != null && l.StartsWith("20 06 01 10 00 26 00 26 1 "));
            });
        }

        /// <summary>
        /// Extract subsection, through the dialog's screen model: edits not yet saved (site name,
        /// minimum SNR) reach the new measurement together with the dialog's edge distance.
        /// </summary>
        [Fact]
        public void ExtractedSubsectionCarriesTheUnsavedEdits()
        {
            WithSession((platform, session) =>
            {
                var transect = session.AdcpMeasurements[0];
                var setup = transect.TransectSetup;
                transect.TransectSetup = setup.CloneWithChanges(siteInformation: setup.SiteInformation.CloneWithChanges(siteName: "Weir 3"),
                    calculationThresholds: setup.CalculationThresholds.CloneWithChanges(minBeamSnr: 60));
                var dialog = new ExtractSubsectionDialogModel(transect);
                dialog.LeftBankDistance.Text = "5";
                Assert.True(Task.Run(dialog.Extract).Result);
                var extracted = session.AdcpMeasurements[2].TransectSetup;
                Assert.Equal("Weir 3", extracted.SiteInformation.SiteName);
                Assert.Equal(60, extracted.CalculationThresholds.MinBeamSnr);
                Assert.Equal(5, extracted.EdgeConfiguration.LeftBank.DistanceToBank);
            });
        }

        [Fact]
        public void SummaryReportShowsTheSessionResults()
        {
            WithSession((platform, session) =>
            {
                var report = new SummaryReportModel(session);
                Assert.Equal("SIM-1", report.SerialNumber);
                Assert.Contains("01-Transect", report.TransectNames);
                Assert.Contains("02-Transect", report.TransectNames);
                Assert.Equal(2, report.EnabledSessionSummaryItems.Count(i => i.Measurement != null));
                Assert.StartsWith(Math.Round(session.AdcpMeasurements[0].Summary.TotalDischarge, 2).ToString(CultureInfo.CurrentCulture).Substring(0, 4), report.TotalQ);
            });
        }
    }
}
