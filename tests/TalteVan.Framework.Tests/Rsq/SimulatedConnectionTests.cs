using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using TalteVan.Framework.Data;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Framework.HardwareDriver.Data;
using Xunit;

namespace TalteVan.Framework.Tests.Rsq
{
    [Collection(DesktopPlatform.Collection)]
    public class SimulatedConnectionTests
    {
        /// <summary>
        /// Three samples recorded to a .jsonlog are replayed by the simulated connection as an
        /// instrument would send them, recorded again while sampling, and read back from that
        /// recording.
        /// </summary>
        [Fact]
        public void RecordedSamplesAreReplayedAndRecordedAgain()
        {
            using (DesktopPlatform.Use())
            {
                var instrument = SimulatedAdcp.Session();
                var recorded = Enumerable.Range(1, 3).Select(n => SimulatedAdcp.Sample(n, 4.2, SimulatedAdcp.PowerLaw(0.9), 0, -1)).ToArray();
                var path = AdcpDataPaths.CreateInTemporaryStorage(false, true).JsonLogDataPath;
                using (var writer = new AdcpJsonLogDataWriter(path))
                    writer.WriteSamples(recorded.Select(s => new SampleDetails(instrument, s)));

                using (var connection = new SimulatedConnection(() => File.OpenRead(path)))
                {
                    Assert.Equal(ConnectionState.Connected, connection.Status.State);
                    Assert.Equal("SIM-1", connection.DeviceName);
                    using (var driver = connection.CreateSamplingDriver())
                    {
                        // One instrument, one sampling driver at a time.
                        Assert.Throws<IOException>(() => connection.CreateSamplingDriver());

                        driver.StartSampling(new AdcpSamplingConfiguration(true, 0, double.NaN, double.NaN, AdvancedDataCollectionSettings.Blank));
                        var received = new List<SampleDetails>();
                        for (var wait = 0; received.Count < 3 && wait < 100; wait++)
                        {
                            Thread.Sleep(100);
                            received.AddRange(driver.ReadSamples());
                        }
                        // Stopped while the replay pauses before starting over, after the third
                        // sample has been recorded.
                        Thread.Sleep(200);
                        var recording = driver.StopSampling(false);

                        Assert.Equal(new[] { 1, 2, 3 }, received.Select(s => s.RiverSample.SampleNumber));
                        Assert.Equal(recorded[1].ProfileBeams[2].CellVelocity, received[1].RiverSample.ProfileBeams[2].CellVelocity);
                        var data = AdcpDataReader.LoadFromJsonLog(recording.JsonLogDataPath, true);
                        Assert.Equal("SIM-1", data.AdcpSessionInfo.SystemInfo.SerialNumber);
                        Assert.Equal(received.Select(s => s.RiverSample.SampleNumber), data.Samples.Select(s => s.SampleNumber));
                        Assert.Equal(recorded[2].Bt.Velocity, data.Samples[2].Bt.Velocity);
                        recording.DiscardFiles();
                    }

                    // Closing a driver that is still sampling frees the instrument for the next one.
                    var sampling = connection.CreateSamplingDriver();
                    sampling.StartSampling(new AdcpSamplingConfiguration(false, 0, double.NaN, double.NaN, AdvancedDataCollectionSettings.Blank));
                    sampling.Dispose();
                    connection.CreateSamplingDriver().Dispose();
                }

                // A file without a session configuration leaves the connection unconnected.
                File.WriteAllText(path, "");
                using (var connection = new SimulatedConnection(() => File.OpenRead(path)))
                    Assert.NotEqual(ConnectionState.Connected, connection.Status.State);
                File.Delete(path);
            }
        }
    }
}
