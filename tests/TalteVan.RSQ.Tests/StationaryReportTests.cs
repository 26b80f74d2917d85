using System.IO;
using System.Linq;
using TalteVan.AppLogic;
using TalteVan.AppLogic.Screens.Stationary.DataSession;
using TalteVan.AppLogic.Tests;
using TalteVan.Clients.Wpf.Screens.Stationary.Reporting;
using TalteVan.Clients.Wpf.Tools.PrintableReports.ReportGeneration;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Framework.HardwareDriver.Connection;
using Xunit;

namespace TalteVan.RSQ.Tests
{
    [Collection(TestPlatform.Collection)]
    public class StationaryReportTests
    {
        /// <summary>
        /// A section of two banks and one measured station, collected from the simulated
        /// instrument: its discharge summary report is saved as HTML and as PDF.
        /// </summary>
        [Fact]
        public void DischargeSummaryReportIsSavedAsHtmlAndPdf()
        {
            using (var platform = TestPlatform.Use())
            {
                var recording = Crossings.Recording(platform.InternalDataFolder, Crossings.Samples(200, 25));
                Station Station(StationType type, double location) => Framework.Data.Stationary.Station.Blank.CloneWithChanges(
                    stationType: type, location: location, transducerDepth: 0.2, enableCompass: false,
                    velocityMethod: VelocityMethod.FixedOrXyz, stationAveragingInterval: 10);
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

                    var report = platform.Invoke(() => session.GenerateReport(false));
                    var html = BasicHtmlReportGenerator.ToHtml(report, "Section");
                    Assert.Contains("<title>Section</title>", html);
                    Assert.Contains(Localization.Lang.Common_Stations, html);
                    var discharge = platform.Invoke(() => session.Stations.Last().CalculationsResultsData.StationMeasurementResults.TotalDischarge);
                    Assert.True(discharge > 0);

                    var pdf = Path.Combine(platform.InternalDataFolder, "Section.pdf");
                    PrintUtilities.SaveReportAsync(pdf, report).Wait();
                    Assert.StartsWith("%PDF-", File.ReadAllText(pdf).Substring(0, 5));
                }
            }
        }
    }
}
