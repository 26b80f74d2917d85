using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Components3;
using Moq;
using Xunit;

namespace Taltevan.C3.Tests
{
    public class TraceConfigurationTests
    {
        [Fact]
        public void ASwitchTheDeviceDidNotConfirmIsSentAgainOnTheNextWrite()
        {
            // The switch cache (a Components3 collection, which these machines cannot create)
            // stands in as a dictionary; the device never answers.
            var cache = new Dictionary<object, object>();
            var collection = new Mock<Collection>();
            collection.Setup(c => c.GetItemValue(It.IsAny<object>(), It.IsAny<object>())).Returns((object k, object d) => cache.TryGetValue(k, out var v) ? v : d);
            collection.SetupSet(c => c[It.IsAny<object>()] = It.IsAny<object>()).Callback((object k, object v) => cache[k] = v);
            var trace = (TraceConfiguration)FormatterServices.GetUninitializedObject(typeof(TraceConfiguration));
            var fields = BindingFlags.NonPublic | BindingFlags.Instance;
            typeof(TraceConfiguration).GetField("colReadCfg", fields).SetValue(trace, collection.Object);
            typeof(TraceConfiguration).GetField("modules", fields).SetValue(trace, new List<TraceConfiguration.Module>());
            var ycp = new Mock<YcpMaster>();
            byte port = 0;

            // Switching errors on fails, and so does the retry, which must send the switch again.
            trace.ErrorsEnabled = true;
            Assert.False(trace.Write(ycp.Object));
            Assert.False(trace.Write(ycp.Object));
            ycp.Verify(y => y.SendCommand("T:E=1", 0, ref port, It.IsAny<uint>()), Times.Exactly(2));
        }
    }
}
