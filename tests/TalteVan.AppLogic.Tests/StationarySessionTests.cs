using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TalteVan.AppLogic.DataCollection;
using TalteVan.AppLogic.Screens.Stationary.DataEditing;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.Parameters;
using TalteVan.AppLogic.Screens.Stationary.DataSession;
using TalteVan.AppLogic.Screens.Stationary.Reporting;
using TalteVan.AppLogic.Tools;
using DataCollectionProcess = TalteVan.Framework.Data.DataCollectionProcess;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Framework.Tests.Rsq;
using Xunit;

namespace TalteVan.AppLogic.Tests
{
    [Collection(TestPlatform.Collection)]
    public class StationarySessionTests
    {
        /// <summary>
        /// A stationary section is collected from the program's simulated connection, which
        /// replays the recording shipped with it, station by station as the program's add-station
        /// handler does it: the instrument's preview starts, the ready check waits for its samples,
        /// and the station is added; a station with data ends after its averaging interval, as
        /// the real-time toolbar ends it. Each station is set in the station dialog's screen model,
        /// built as the add-station handler builds it, which shows its distance from the station
        /// before it. Two edges and three stations get their discharge; one is edited in the dialog.
        /// Deleting the selected station, as the toolbar's delete does, removes it and its data;
        /// finishing saves the section, which reopens the same.
        /// </summary>
        [Fact]
        public void SectionIsCollectedStationByStationAndAStationDeleted()
        {
            using (var platform = TestPlatform.Use())
            {
                Station Station(StationType type, double location) => Framework.Data.Stationary.Station.Blank.CloneWithChanges(
                    stationType: type, location: location, transducerDepth: 0.2, enableCompass: false,
                    velocityMethod: VelocityMethod.FixedOrXyz, stationAveragingInterval: 3);

                double discharge = 0;
                using (var session = platform.Invoke(() =>
                       {
                           AppLogicContext.Connection.ConnectionDriver = new SimulatedConnection(() => File.OpenRead(Crossings.ShippedRecording));
                           DataCollectionSessionFilesManager.NewDataCollectionSession(DataCollectionProcess.Stationary);
                           return new StationaryDataSessionModel((StationaryDataSession)DataCollectionSessionFilesManager.DataSession);
                       }))
                {
                    StationConfigurationScreenModel Dialog(Station station, bool allowAddEdge) => new StationConfigurationScreenModel(station, allowAddEdge,
                        session.Stations.Select(s => s.Station).ToList(), session.StationarySetup.SystemConfiguration.GpsProjectionLine, false,
                        session.StationarySetup.SystemConfiguration.DischargeMethod);
                    double Distance(StationConfigurationScreenModel dialog) => double.Parse(dialog.Distance.Text, CultureInfo.CurrentCulture);

                    void Add(Station template, double distance)
                    {
                        // As a user would, after the instrument has finished the previous station.
                        platform.WaitUntil(() => !AppLogicContext.Connection.ConnectionDriver.IsSamplingOrUtilitiesOperationInProgress);
                        platform.Invoke(() => session.DataCollectionMode = StationaryDataCollectionMode.PreviewSampling);
                        var station = platform.Invoke(() =>
                        {
                            using (var dialog = Dialog(template, true))
                            {
                                Assert.Equal(distance, Distance(dialog));
                                Assert.True(dialog.Validate());
                                return dialog.GetResult();
                            }
                        });
                        // The ready check waits for the preview's samples.
                        Assert.False(platform.Invoke(() => session.CheckConditionsAcceptableToStartDataCollection(station, out _, out _, out _)));
                        var depthLock = double.NaN;
                        var profileLock = ProfileType.Invalid;
                        platform.WaitUntil(() => session.CheckConditionsAcceptableToStartDataCollection(station, out _, out depthLock, out profileLock));
                        platform.Invoke(() => session.AddStation(station, depthLock, profileLock));
                        if (station.StationType.IsBankOrIsland())
                            return;
                        platform.WaitUntil(() => session.RealTimeNumberOfSamplesLeft == 0);
                        platform.Invoke(() => session.FinishStationDataCollection(true));
                    }

                    Add(Station(StationType.LeftBank, 0), 0);
                    Add(Station(StationType.OpenWater, 4), 4);
                    Add(Station(StationType.OpenWater, 10), 6);
                    Add(Station(StationType.OpenWater, 17), 7);
                    Add(Station(StationType.RightBank, 20), 3);

                    platform.Invoke(() =>
                    {
                        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, session.Stations.Select(s => s.Station.StationNumber).ToArray());
                        Assert.Equal(2, session.NumberOfEdges);
                        Assert.All(session.Stations.Skip(1).Take(3), s => Assert.True(s.CalculationsHelperData.Samples.Count >= 3));
                        // The discharge adds up from bank to bank, each station adding its part.
                        var totals = session.Stations.Select(s => s.CalculationsResultsData.StationMeasurementResults.TotalDischarge).ToArray();
                        Assert.Equal(0, totals[0]);
                        Assert.All(Enumerable.Range(1, 3), i => Assert.True(totals[i] > totals[i - 1]));
                        Assert.Equal(totals[3], totals[4]);

                        // The true velocity chart draws the station's velocity: along the
                        // section as the true velocity parameter gives it, and across it of the
                        // same size.
                        var parameters = session.DisplayHelperAdcpMeasurement.DisplayData.Parameters;
                        var sample = session.DisplayHelperAdcpMeasurement.Samples[1];
                        double[] Velocity(MovingBoatParameter parameter) => new[] { 0, 1 }.Select(e => parameter.GetTimeSeriesData(sample, e)).ToArray();
                        var chart = Velocity(parameters.StationaryTrueVelocityForChartingOnly);
                        var trueVelocity = Velocity(parameters.NormalVelocity);
                        Assert.Equal(trueVelocity[1], chart[1], 6);
                        Assert.Equal(Math.Abs(trueVelocity[0]), Math.Abs(chart[0]), 6);

                        // Edit station: the fourth station, 7 m past the third, is moved to 16 m.
                        using (var dialog = Dialog(session.Stations[3].Station, false))
                        {
                            Assert.Equal(7, Distance(dialog));
                            dialog.Location.Text = "16";
                            Assert.Equal(6, Distance(dialog));
                            Assert.True(dialog.Validate());
                            session.UpdateStation(3, dialog.GetResult(), false, false, false, false, false);
                        }

                        session.DisplayHelperAdcpMeasurement.SelectedSampleIndex = 2;
                        var deleted = session.Stations[2].Station.AdcpDataId;
                        session.RemoveStation(session.DisplayHelperAdcpMeasurement.SelectedSampleIndex);
                        Assert.Equal(new[] { 0.0, 4, 16, 20 }, session.Stations.Select(s => s.Station.Location).ToArray());
                        Assert.Equal(new[] { 1, 2, 3, 4 }, session.Stations.Select(s => s.Station.StationNumber).ToArray());
                        Assert.ThrowsAny<IOException>(() => session.RawSession.LoadStationData(deleted));
                        discharge = session.Stations.Last().CalculationsResultsData.StationMeasurementResults.TotalDischarge;
                        DataCollectionSessionFilesManager.FinishNoRealtimeSessionDataCollection();
                    });
                }

                var file = Directory.GetFiles(AppLogicUtilities.GetRecordedFilesStorageFolderForProcess(DataCollectionProcess.Stationary), "*.rsqst", SearchOption.AllDirectories).Single();
                using (var reopened = new StationaryDataSessionModel(StationaryDataSession.OpenPostProcessingSession(file)))
                {
                    Assert.Equal(4, reopened.Stations.Count);
                    Assert.Equal(discharge, reopened.Stations.Last().CalculationsResultsData.StationMeasurementResults.TotalDischarge, 6);
                }
            }
        }

        /// <summary>
        /// The FT2 uncertainty of one station between two banks, its samples swaying across the
        /// flow by 10 cm/s either way: its velocity term is the mean square of every valid cell's
        /// Uvj: the table's 0.5 % for the 20 or so samples, with the cell's standard error in
        /// percent of its mean speed, squared over the sample count. The sway is the same in every
        /// cell, so the slower cells near the bed have the larger Uvj.
        /// </summary>
        [Fact]
        public void Ft2UncertaintyTakesEveryCellsVelocityTerm()
        {
            using (var platform = TestPlatform.Use())
            {
                var recording = Crossings.Recording(platform.InternalDataFolder, Enumerable.Range(1, 200).Select(n => SimulatedAdcp.Sample(
                    n, Crossings.Depth, SimulatedAdcp.PowerLaw(0.9), n % 2 == 0 ? 0.1 : -0.1, 0).CloneWithNewNumberAndTime(n, SimulatedAdcp.Start.AddMilliseconds(n * 25))).ToArray());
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
                    platform.Invoke(() =>
                    {
                        session.AddStation(Station(StationType.RightBank, 10), double.NaN, ProfileType.Invalid);
                        var station = session.Stations[1];
                        var sway = station.CalculationsHelperData.SamplesUsedForProfileAveraging.Select(p => p.Key.SampleNumber % 2 == 0 ? 0.1 : -0.1).ToArray();
                        var n = sway.Length;
                        var standardError = Math.Sqrt(sway.Sum(b => Math.Pow(b - sway.Average(), 2)) / (n - 1) / n);
                        var uvj2 = Enumerable.Range(0, station.CalculationsResultsData.StationRiverMoving.PResult.Extrapolation.ValidCellCount).Select(c =>
                            0.25 + Math.Pow(100 * standardError / (SimulatedAdcp.CellMean(SimulatedAdcp.PowerLaw(0.9), Crossings.Depth, c) - sway.Average()), 2) / n);
                        Assert.Equal(Math.Sqrt(uvj2.Average()) / 100, IsoUncertaintyCalculations.CalculateFT2Method(session).Velocity, 7);
                    });
                }
            }
        }

        /// <summary>
        /// A section without banks still keeps its stations numbered in the order of their
        /// locations: an island edge added between two others becomes the second station.
        /// </summary>
        [Fact]
        public void StationsWithoutBanksAreNumberedByLocation()
        {
            using (var platform = TestPlatform.Use())
            {
                using (var session = platform.Invoke(() =>
                       {
                           AppLogicContext.Connection.ConnectionDriver = new SimulatedConnection(() => File.OpenRead(Crossings.ShippedRecording));
                           DataCollectionSessionFilesManager.NewDataCollectionSession(DataCollectionProcess.Stationary);
                           return new StationaryDataSessionModel((StationaryDataSession)DataCollectionSessionFilesManager.DataSession);
                       }))
                {
                    platform.Invoke(() =>
                    {
                        foreach (var (number, location) in new[] { (1, 0.0), (2, 10.0), (3, 4.0) })
                            session.AddStation(Station.Blank.CloneWithChanges(stationType: StationType.IslandEdge, stationNumber: number, location: location),
                                double.NaN, ProfileType.Invalid);
                        Assert.Equal(new[] { 0.0, 4, 10 }, session.Stations.Select(s => s.Station.Location).ToArray());
                        Assert.Equal(new[] { 1, 2, 3 }, session.Stations.Select(s => s.Station.StationNumber).ToArray());
                    });
                }
            }
        }
    }
}
