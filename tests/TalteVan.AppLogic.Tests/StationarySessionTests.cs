using System.IO;
using System.Linq;
using TalteVan.AppLogic.Screens.Stationary.DataSession;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Framework.HardwareDriver.Connection;
using Xunit;

namespace TalteVan.AppLogic.Tests
{
    [Collection(TestPlatform.Collection)]
    public class StationarySessionTests
    {
        /// <summary>
        /// A stationary section: left bank, one station measured from the (simulated) instrument
        /// after its ready check, right bank. The station gets its samples and a discharge, the
        /// display helper one sample per station, and the saved session gives the same back.
        /// </summary>
        [Fact]
        public void StationIsMeasuredAfterReadyCheckAndSessionSaved()
        {
            using (var platform = TestPlatform.Use())
            {
                var recording = Crossings.Recording(platform.InternalDataFolder,
                    Crossings.Samples(200, 25));
                var file = Path.Combine(platform.InternalDataFolder, "Section.rsqst");
                Station Station(StationType type, double location) => Framework.Data.Stationary.Station.Blank.CloneWithChanges(
                    stationType: type, location: location, transducerDepth: 0.2, enableCompass: false,
                    velocityMethod: VelocityMethod.FixedOrXyz, stationAveragingInterval: 10);

                double discharge = 0;
                using (var session = platform.Invoke(() =>
                       {
                           AppLogicContext.Connection.ConnectionDriver = new SimulatedConnection(() => File.OpenRead(recording));
                           return new StationaryDataSessionModel(StationaryDataSession.CreateRealTimeSession(
                               Path.Combine(platform.InternalDataFolder, "Collecting"), AppLogicContext.Connection.ConnectionDriver.AdcpSessionInfo));
                       }))
                {
                    platform.Invoke(() => session.AddStation(Station(StationType.LeftBank, 0), double.NaN, ProfileType.Invalid));

                    platform.Invoke(() => session.DataCollectionMode = StationaryDataCollectionMode.PreviewSampling);
                    // The ready check waits for samples and then locks the depth seen by the bottom track.
                    Assert.False(platform.Invoke(() => session.CheckConditionsAcceptableToStartDataCollection(Station(StationType.OpenWater, 5), out _, out _, out _)));
                    platform.WaitUntil(() => session.DataCollectionHelperAdcpMeasurement.Samples.Count >= 4);
                    platform.Invoke(() =>
                    {
                        Assert.True(session.CheckConditionsAcceptableToStartDataCollection(Station(StationType.OpenWater, 5), out var message, out var depthLock, out var profileLock));
                        Assert.Null(message);
                        Assert.Equal(Crossings.Depth - 0.2, depthLock, 6);
                        session.AddStation(Station(StationType.OpenWater, 5), depthLock, profileLock);
                    });
                    platform.WaitUntil(() => session.RealTimeNumberOfSamplesLeft == 0);
                    platform.Invoke(() => session.FinishStationDataCollection(true));
                    platform.Invoke(() => session.AddStation(Station(StationType.RightBank, 10), double.NaN, ProfileType.Invalid));

                    platform.Invoke(() =>
                    {
                        Assert.Equal(new[] { StationType.LeftBank, StationType.OpenWater, StationType.RightBank }, session.Stations.Select(s => s.Station.StationType).ToArray());
                        Assert.Equal(new[] { 1, 2, 3 }, session.Stations.Select(s => s.Station.StationNumber).ToArray());
                        Assert.Equal(2, session.NumberOfEdges);
                        Assert.True(session.Stations[1].CalculationsHelperData.Samples.Count >= 10);
                        discharge = session.Stations.Last().CalculationsResultsData.StationMeasurementResults.TotalDischarge;
                        Assert.True(discharge > 0);
                        Assert.Equal(3, session.DisplayHelperAdcpMeasurement.Samples.Count);
                        session.SaveAs(file);
                    });
                }

                using (var reopened = new StationaryDataSessionModel(StationaryDataSession.OpenPostProcessingSession(file)))
                {
                    Assert.Equal(3, reopened.Stations.Count);
                    Assert.Equal(discharge, reopened.Stations.Last().CalculationsResultsData.StationMeasurementResults.TotalDischarge, 6);
                }
            }
        }
    }
}
