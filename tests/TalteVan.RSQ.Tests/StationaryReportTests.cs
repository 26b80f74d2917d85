using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TalteVan.AppLogic;
using TalteVan.AppLogic.Screens.Stationary.DataSession;
using TalteVan.AppLogic.Tests;
using TalteVan.Clients.Wpf.Export;
using TalteVan.Clients.Wpf.Screens.Stationary.Reporting;
using TalteVan.Clients.Wpf.Tools.PrintableReports.ReportGeneration;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Framework.Tests.Rsq;
using TalteVan.Localization;
using TalteVan.Units;
using TalteVan.Units.Tools;
using Xunit;

namespace TalteVan.RSQ.Tests
{
    [Collection(TestPlatform.Collection)]
    public class StationaryReportTests
    {
        /// <summary>
        /// A section of two banks and one measured station, collected from the simulated
        /// instrument: its discharge summary report prints the station's discharge and its
        /// difference from the rated discharge (the same in English units), and is saved as HTML
        /// and as PDF; the SNR cell export heads each station's row with its number. A blank gauge
        /// height on the first station leaves it out of the mean gauge height, and with no used
        /// station the report leaves out its discharge results.
        /// </summary>
        [Fact]
        public void DischargeSummaryReportIsSavedAsHtmlAndPdf()
        {
            using (var platform = TestPlatform.Use())
            {
                var recording = Crossings.Recording(platform.InternalDataFolder, Crossings.Samples(200, 25));
                Station Station(StationType type, double location) => Framework.Data.Stationary.Station.Blank.CloneWithChanges(
                    stationType: type, location: location, transducerDepth: 0.2, enableCompass: false,
                    velocityMethod: VelocityMethod.FixedOrXyz, stationAveragingInterval: 10,
                    gaugeHeight: type == StationType.LeftBank ? double.NaN : location);
                using (var session = platform.Invoke(() =>
                       {
                           AppLogicContext.Connection.ConnectionDriver = new SimulatedConnection(() => File.OpenRead(recording));
                           return new StationaryDataSessionModel(StationaryDataSession.CreateRealTimeSession(
                               Path.Combine(platform.InternalDataFolder, "Collecting"), AppLogicContext.Connection.ConnectionDriver.AdcpSessionInfo));
                       }))
                {
                    platform.Invoke(() => session.AddStation(Station(StationType.LeftBank, 0), double.NaN, ProfileType.Invalid));
                    platform.Invoke(() => session.DataCollectionMode = StationaryDataCollectionMode.PreviewSampling);
                    platform.WaitUntil(() => session.DataCollectionHelperAdcpMeasurement.Samples.Count >= 4);
                    platform.Invoke(() =>
                    {
                        Assert.True(session.CheckConditionsAcceptableToStartDataCollection(Station(StationType.OpenWater, 5), out _, out var depthLock, out var profileLock));
                        session.AddStation(Station(StationType.OpenWater, 5), depthLock, profileLock);
                    });
                    platform.WaitUntil(() => session.RealTimeNumberOfSamplesLeft == 0);
                    platform.Invoke(() => session.FinishStationDataCollection(true));
                    platform.Invoke(() => session.AddStation(Station(StationType.RightBank, 10), double.NaN, ProfileType.Invalid));

                    platform.Invoke(() => session.StationarySetup = session.StationarySetup.CloneWithChanges(
                        qualityConfiguration: session.StationarySetup.QualityConfiguration.CloneWithChanges(ratedDischarge: 20)));
                    var report = platform.Invoke(() => session.GenerateReport(false));
                    var html = BasicHtmlReportGenerator.ToHtml(report, "Section");
                    Assert.Contains("<title>Section</title>", html);
                    Assert.Contains(Lang.Common_Stations, html);
                    // The station stands for 5 m between the banks, each metre carrying the flow of
                    // the 1/6 power law over the 4.2 m depth; the rated discharge is 20 m3/s.
                    var discharge = 5 * SimulatedAdcp.PowerLaw(0.9)(Crossings.Depth);
                    Assert.Equal(discharge, double.Parse(Row(html, Lang.Parameters_Summary_TotalDischarge), CultureInfo.CurrentCulture), 3);
                    var differenceQ = (100 * (discharge - 20) / 20).ToString("F2", CultureInfo.CurrentCulture);
                    Assert.Equal(differenceQ, Row(html, Lang.Parameters_Stationary_PercentDifferenceQ));
                    Assert.Equal(7.5, double.Parse(Row(html, Lang.Common_Stationary_MeanWeightedGaugeHeight), CultureInfo.CurrentCulture), 3);
                    // The same percentage in English units, as the settings switch them.
                    Measurements.SaveDisplayUnits(MeasurementDisplayDefaults.GetDefaultUnits(UnitType.English));
                    GlobalLibraryInitializer.ReinitializeAllLibraries();
                    Assert.Equal(differenceQ, Row(BasicHtmlReportGenerator.ToHtml(platform.Invoke(() => session.GenerateReport(false)), "Section"), Lang.Parameters_Stationary_PercentDifferenceQ));

                    var pdf = Path.Combine(platform.InternalDataFolder, "Section.pdf");
                    PrintUtilities.SaveReportAsync(pdf, report).Wait();
                    Assert.StartsWith("%PDF-", File.ReadAllText(pdf).Substring(0, 5));

                    // Station numbers 1 to 3, not their 10-sample averaging interval.
                    var snr = Path.Combine(platform.InternalDataFolder, "Section.snr");
                    platform.Invoke(() => new AsciiStationarySnrCellExporter(session).ExportFile(snr));
                    Assert.Equal(new[] { "1", "2", "3" }, File.ReadAllLines(snr).Skip(1).Select(l => l.Split(',')[0]));

                    platform.Invoke(() => { foreach (var s in session.Stations) s.UseStation = false; });
                    html = BasicHtmlReportGenerator.ToHtml(platform.Invoke(() => session.GenerateReport(false)), "Section");
                    Assert.DoesNotContain(Lang.Common_DischargeResults, html);
                }
            }
        }

        private static string Row(string html, string name) => Regex.Match(html, "<td>" + Regex.Escape(name) + "</td><td>([^<]*)</td>").Groups[1].Value;
    }
}
