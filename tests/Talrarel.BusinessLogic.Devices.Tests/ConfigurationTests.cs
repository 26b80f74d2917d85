using System;
using System.Collections.Generic;
using Components3;
using Moq;
using Taltevan.C3;
using Talrarel.Globals.Structures;
using Xunit;

namespace Talrarel.BusinessLogic.Devices.Tests
{
    /// <summary>
    /// The configuration checks that run without an instrument (reading and writing the
    /// configuration itself goes through the Components3 server, which these machines lack, so
    /// the instrument is mocked where it is written).
    /// </summary>
    public class ConfigurationTests : FolderTests
    {
        [Fact]
        public void InstrumentMustSitInsideTheSurveyedChannel()
        {
            // A V-shaped open channel 10 m wide and 3 m deep: the bottom of the V is inside, a
            // point beside it within the survey's extent is in the bank.
            var channel = new[] { new PositionYzz2(0, 0), new PositionYzz2(5, -3), new PositionYzz2(10, 0) };
            Assert.True(DeviceConfigurationHelper.CheckInstrumentInsideIrregularShapedChannel(FilesTests.NewConfiguration(_folder, ChannelType.Irregular, channel, new PositionYzz2(5, -2.5))));
            Assert.False(DeviceConfigurationHelper.CheckInstrumentInsideIrregularShapedChannel(FilesTests.NewConfiguration(_folder, ChannelType.Irregular, channel, new PositionYzz2(1, -2.5))));

            // A pipe runs along its bottom (z) and back along its top (z2).
            var pipe = new[] { new PositionYzz2(0, 0, 0), new PositionYzz2(2, -1, 1), new PositionYzz2(4, 0, 0) };
            Assert.True(DeviceConfigurationHelper.CheckInstrumentInsideIrregularShapedChannel(FilesTests.NewConfiguration(_folder, ChannelType.IrregularPipe, pipe, new PositionYzz2(2, 0.5))));
            Assert.False(DeviceConfigurationHelper.CheckInstrumentInsideIrregularShapedChannel(FilesTests.NewConfiguration(_folder, ChannelType.IrregularPipe, pipe, new PositionYzz2(0.2, 0.8))));
        }

        [Fact]
        public void MeanVelocityMethodsFollowTheInstrumentAndChannel()
        {
            // Open-channel instruments with the Elite option: index anywhere, the other methods in
            // open channels only; pipe instruments: the other methods in closed channels only.
            Assert.True(DeviceConfigurationHelper.IsMeanVelocityEquationTypeSupported(IqType.OpenChannel, true, ChannelType.Irregular, MeanVelocityEquationType.Theoretical));
            Assert.True(DeviceConfigurationHelper.IsMeanVelocityEquationTypeSupported(IqType.OpenChannel, true, ChannelType.IrregularPipe, MeanVelocityEquationType.Index));
            Assert.False(DeviceConfigurationHelper.IsMeanVelocityEquationTypeSupported(IqType.OpenChannel, true, ChannelType.IrregularPipe, MeanVelocityEquationType.Theoretical));
            Assert.True(DeviceConfigurationHelper.IsMeanVelocityEquationTypeSupported(IqType.Pipe, true, ChannelType.IrregularPipe, MeanVelocityEquationType.Theoretical));
            Assert.False(DeviceConfigurationHelper.IsMeanVelocityEquationTypeSupported(IqType.OpenChannel, false, ChannelType.Irregular, MeanVelocityEquationType.Index));
        }

        /// <summary>
        /// Saves the configuration to a mocked instrument with the given firmware and returns the
        /// IQSetup values written, by key.
        /// </summary>
        private static Dictionary<string, object> SaveToDevice(DeviceConfiguration configuration, ushort firmware)
        {
            var written = new Dictionary<string, object>();
            var iqSetup = new Mock<PeldetroFixedValue>();
            iqSetup.Setup(s => s.Set(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<object>())).Callback((string key, string unit, object value) => written[key] = value);
            var systemInfo = new Mock<YcpSystemInfo>();
            systemInfo.Setup(i => i.InstrumentType).Returns("IQ");
            systemInfo.Setup(i => i.InstrumentVersion).Returns(firmware);
            var sensorInfo = new Mock<YssSensorInfo>();
            sensorInfo.Setup(s => s.SystemInfo).Returns(systemInfo.Object);
            sensorInfo.Setup(s => s.get_Structures("IQSetup")).Returns(iqSetup.Object);
            sensorInfo.Setup(s => s.get_Structures("Setup")).Returns(new Mock<PeldetroFixedValue>().Object);
            var ycp = new Mock<YcpMaster>();
            ycp.Setup(y => y.SystemInfo).Returns(systemInfo.Object);
            ycp.Setup(y => y.SetVarValue(It.IsAny<string>(), It.IsAny<PeldetroFixedValue>(), It.IsAny<uint>())).Returns(true);
            configuration.SaveToDevice(new RealtimeSession { ycp = ycp.Object, sensorInfo = sensorInfo.Object });
            return written;
        }

        [Fact]
        public void SaveToDeviceWritesOnlyTheSettingsTheFirmwareReadsAndTheChosenSoundSpeedMode()
        {
            // Indexing, deploy start, temperature and sound speed are read from firmware 2201 on;
            // an older instrument keeps its own.
            var configuration = FilesTests.NewConfiguration(_folder);
            var older = SaveToDevice(configuration, 2151);
            Assert.DoesNotContain("indexingModeInfo.isIndexing", older.Keys);
            Assert.DoesNotContain("basicSetup.startSampleDate", older.Keys);

            // Switched from a fixed speed to computed: 0 tells the instrument to compute it.
            configuration.WaterSoundSpeed = 1480;
            configuration.WaterSoundSpeedMode = IqSoundSpeedMode.Computed;
            Assert.Equal(0, SaveToDevice(configuration, 2201)["advancedSetup.fixedSoundSpeed"]);
        }

        [Fact]
        public void SavedConfigurationKeepsTheDeployAndIndexStartTimesOfDay()
        {
            var configuration = FilesTests.NewConfiguration(_folder);
            configuration.DeployStartingDateTime = new DateTime(2024, 5, 1, 14, 30, 0);
            configuration.IndexStartTime = new DateTime(2024, 5, 2, 6, 15, 0);
            var path = System.IO.Path.Combine(_folder, "saved.iqc");
            configuration.SaveToFile(path);

            var read = new DeviceConfiguration(path);

            Assert.Equal(configuration.DeployStartingDateTime, read.DeployStartingDateTime);
            Assert.Equal(configuration.IndexStartTime, read.IndexStartTime);
        }
    }
}
