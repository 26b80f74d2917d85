using Talrarel.Globals.Structures;
using Xunit;

namespace Talrarel.BusinessLogic.Devices.Tests
{
    /// <summary>
    /// The configuration checks that run without an instrument (reading and writing the
    /// configuration itself goes through the Components3 server, which these machines lack).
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
    }
}
