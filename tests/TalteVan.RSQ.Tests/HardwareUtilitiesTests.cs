using System.IO;
using TalteVan.AppLogic;
using TalteVan.AppLogic.Screens.Shared.HardwareUtilities;
using TalteVan.AppLogic.Tests;
using TalteVan.Clients.Wpf;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Globals;
using TalteVan.Localization;
using Xunit;

namespace TalteVan.RSQ.Tests
{
    [Collection(TestPlatform.Collection)]
    public class HardwareUtilitiesTests
    {
        /// <summary>
        /// The main tool bar's hardware utilities dialog starts on its screen model, which refuses,
        /// with its own message, when nothing is connected and on the connect dialog's simulated
        /// connection; the tool bar shows that message.
        /// </summary>
        [Fact]
        public void HardwareUtilitiesRefuseWithoutAnInstrument()
        {
            using (var platform = TestPlatform.Use())
            {
                Assert.Equal(Lang.Common_InstrumentNotConnected, Assert.Throws<IOException>(() => platform.Invoke(() => new HardwareUtilitiesScreenModel())).Message);

                platform.Invoke(() => AppLogicContext.Connection.ConnectionDriver = new SimulatedConnection(() => File.OpenRead(PortableIO.PathCombine(WpfConstants.ApplicationExeFolder, "SupportFiles", "SimulatedData.jsonlog"))));
                Assert.Equal(ConnectionState.Connected, AppLogicContext.Connection.Status.State);
                Assert.Equal(Lang.Common_SimulatedConnectionDoesNotSupportUtilities, Assert.Throws<IOException>(() => platform.Invoke(() => new HardwareUtilitiesScreenModel())).Message);
            }
        }
    }
}
