using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using TalteVan.AppLogic.Tests;
using TalteVan.Clients.Wpf;
using TalteVan.Framework.Data;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Globals;
using Xunit;

namespace TalteVan.RSQ.Tests
{
    [Collection(TestPlatform.Collection)]
    public class SimulatedConnectionTests
    {
        /// <summary>
        /// The simulated connection of the connect dialog replays the recording shipped beside the
        /// program: a 30-sample crossing of the simulated instrument.
        /// </summary>
        [Fact]
        public void SimulatedConnectionReplaysTheShippedRecording()
        {
            using (var platform = TestPlatform.Use())
            using (var connection = new SimulatedConnection(() => File.OpenRead(PortableIO.PathCombine(WpfConstants.ApplicationExeFolder, "SupportFiles", "SimulatedData.jsonlog"))))
            {
                Assert.Equal(ConnectionState.Connected, connection.Status.State);
                Assert.Equal("SIM-1", connection.DeviceName);
                using (var driver = connection.CreateSamplingDriver())
                {
                    platform.Invoke(() => driver.StartSampling(new AdcpSamplingConfiguration(true, 0, double.NaN, double.NaN, AdvancedDataCollectionSettings.Blank)));
                    var received = new List<SampleDetails>();
                    for (var wait = 0; received.Count < 3 && wait < 100; wait++)
                    {
                        Thread.Sleep(100);
                        received.AddRange(platform.Invoke(() => driver.ReadSamples()));
                    }
                    platform.Invoke(() => driver.StopSampling(false)).DiscardFiles();

                    Assert.Equal(new[] { 1, 2, 3 }, received.Take(3).Select(s => s.RiverSample.SampleNumber));
                    // The crossing starts near the right bank, shallower than mid-river.
                    Assert.True(received[0].RiverSample.Bt.Range.Average() < 2);
                }
            }
        }
    }
}
