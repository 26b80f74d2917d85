using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Components3;
using csmatio.io;
using csmatio.types;
using Moq;
using Talrarel.BusinessLogic.Export;
using Xunit;

namespace Talrarel.BusinessLogic.Devices.Tests
{
    /// <summary>
    /// Profile (CSV) and MATLAB export of data the tests build. A recorded file's tables come from
    /// the Components3 server, which these machines lack, so the tables are built here.
    /// </summary>
    public class ExportTests : FolderTests
    {
        private const double Blanking = 0.1;
        private const double PulseLength = 0.4;

        /// <summary>
        /// A subsample table whose subsample 0 holds, per beam (4 is the vertical beam), a header
        /// with no cell size and the beam's velocity profile, and the good-cell counts.
        /// </summary>
        private static YdfTable SubsampleTable(double[][] velocities, ushort[] goodCells)
        {
            var table = new Mock<YdfTable>();
            var subsample = new Mock<YdfSample>();
            table.Setup(t => t.get_Samples(0u)).Returns(subsample.Object);
            for (var beam = 0; beam < 5; beam++)
            {
                var header = new Mock<YdfSample>();
                header.Setup(h => h.ReadFieldEx(It.IsAny<string>(), 0u, It.IsAny<string>(), It.IsAny<byte>()))
                    .Returns((string f, uint i, string u, byte t) => f == "PingMethod" ? (object)(byte)1 : f == "BlankingDistance" ? Blanking : f == "PulseLength" ? PulseLength : 0.0);
                subsample.Setup(s => s.get_SubSamples(beam == 4 ? "VB" : "PrfHeader-" + beam)).Returns(header.Object);

                var values = velocities[beam];
                var column = new Mock<YdfColumn>();
                column.Setup(c => c.ReadSafeArray(0u, (uint)values.Length, It.IsAny<string>())).Returns(() => values.ToArray());
                var cells = new Mock<YdfTable>();
                cells.Setup(t => t.SampleCount).Returns((uint)values.Length);
                cells.Setup(t => t.Loaded).Returns(true);
                cells.Setup(t => t.GetColumn(ProfileFields.VelocityBeam.NativeName, 0u)).Returns(column.Object);
                var bursts = new Mock<YdfBurstTable>();
                bursts.Setup(b => b.get_Bursts(0u)).Returns(cells.Object);
                table.Setup(t => t.get_BurstTables(beam == 4 ? "VbProfile" : "Profile-" + beam)).Returns(bursts.Object);
            }

            var flow = new Mock<YdfSample>();
            flow.Setup(s => s.ReadFieldEx("NumberGoodCells", It.IsAny<uint>(), "", 6)).Returns((string f, uint i, string u, byte t) => goodCells[i]);
            subsample.Setup(s => s.get_SubSamples("UswFlow")).Returns(flow.Object);
            return table.Object;
        }

        [Fact]
        public void ProfileExportGivesEachBeamsCellsAtTheirDepthsCorrectedForSoundSpeed()
        {
            var velocities = new[] { new[] { 0.5, 0.6 }, new[] { 0.1, 0.2 }, new[] { 0.3 }, new[] { 0.4, 0.4 }, new[] { 0.9, 0.8 } };
            var exporter = new ProfileExporter
            {
                FlowSubsampleTable = SubsampleTable(velocities, new ushort[] { 2, 2, 1, 0 }),
                SoundSpeedRatio = new[] { 1.5 },
                correctForSoundSpeedChange = true
            };

            Assert.True(exporter.GetProfileData(0, null, ProfileDerivedData.DerivedDataType.Amp, ProfileFields.GetSingleFieldToLoad(ProfileFields.VelocityBeam), true, ProfileFields.VelocityBeam.FieldIndex, false, true));

            // No cell size recorded: cells are half a pulse long (0.2 m), centred 0.2 and 0.4 m
            // down; the four slanted beams' depths scale by the ratio, the vertical beam's not.
            Assert.Equal(new[] { 0.5, 0.6 }, exporter.Data[0].Select(p => p.X));
            Assert.Equal(new[] { 0.3, 0.6 }, exporter.Data[0].Select(p => Math.Round(p.Y, 9)));
            Assert.Equal(new[] { 0.2, 0.4 }, exporter.Data[4].Select(p => Math.Round(p.Y, 9)));
            Assert.Equal(new ushort[] { 2, 2, 1, 0 }, exporter.GoodCells);
        }

        [Fact]
        public void BeamVelocitiesTransformBackToTheFlowThatMadeThem()
        {
            // Beams 1 and 2 look 25 degrees up, forward and backward; a flow of x = 0.3 m/s,
            // z = -0.1 m/s gives each beam sin(el)cos(az)x + cos(el)z.
            var el = 25 * Math.PI / 180;
            var info = new Mock<PeldetroFixedValue>();
            info.Setup(i => i.Get(It.IsAny<string>(), "rad", (byte)FastArrayType.FAT_DOUBLE))
                .Returns((string path, string unit, byte type) => path.EndsWith("beamElevation") ? el : path.Contains("[1]") ? Math.PI : 0.0);
            var sensorInfo = new Mock<YssSensorInfo>();
            sensorInfo.Setup(s => s.get_Structures("Info")).Returns(info.Object);
            var session = new Mock<YdfDataSession>();
            session.Setup(s => s.SensorInfo).Returns(sensorInfo.Object);
            Func<double, double> beam = cosAz => Math.Sin(el) * cosAz * 0.3 + Math.Cos(el) * -0.1;
            var velocities = new[] { new[] { beam(1), double.NaN }, new[] { beam(-1), beam(-1) }, new[] { 0.0 }, new[] { 0.0 }, new[] { 0.0 } };
            var beams = Enumerable.Range(0, 5).Select(b => new ProfileDataPerBeam(SubsampleTable(velocities, new ushort[4]), 0, b, ProfileFields.GetSingleFieldToLoad(ProfileFields.VelocityBeam))).ToArray();

            var matrix = (Func<YdfDataSession, double, double[,]>)Delegate.CreateDelegate(typeof(Func<YdfDataSession, double, double[,]>),
                typeof(ProfileDerivedData).GetMethod("GetTransformationMatrix", BindingFlags.NonPublic | BindingFlags.Static));
            var xyz = ProfileDerivedData.GetVelocityXyz(beams, matrix(session.Object, 1));
            var reversed = ProfileDerivedData.GetVelocityXyz(beams, matrix(session.Object, -1));

            Assert.Equal(0.3, xyz[0][0].X, 9);
            Assert.Equal(-0.1, xyz[1][0].X, 9);
            Assert.Equal(-0.3, reversed[0][0].X, 9);
            // A cell missing in either beam is missing in both results.
            Assert.True(double.IsNaN(xyz[0][1].X) && double.IsNaN(xyz[1][1].X));
        }

        [Fact]
        public void MatlabExportBuildsItsUnitsAndSystemStructuresFromTheConfiguration()
        {
            // Export reads the recorded file through the Components3 server, which these machines
            // lack; the structures it builds from the device configuration are built here by the
            // exporter's own methods, as Export calls them.
            var configuration = FilesTests.NewConfiguration(_folder);
            Func<string, object[], MLStructure> part = (name, args) => (MLStructure)typeof(MatlabExporter).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
            var units = part("GetUnitsSetupMatlabStructure", new object[0]);
            var systemId = part("GetSystemIdMatlabStructure", new object[] { configuration });

            Assert.Equal("Data_Units", units.Name);
            Assert.All(new[] { "FlowData_Depth", "FlowData_Flow", "FlowData_Vel", "FlowData_InstrumentHeight", "Profile_X_Vel" }, name => Assert.IsType<MLChar>(units[name]));
            Assert.Equal("System_Id", systemId.Name);
            Assert.All(new[] { "InstrumentType", "InstrumentVersion", "SerialNumber", "InstrumentSubType" }, name => Assert.IsType<MLChar>(systemId[name]));
            // The configuration has the elite option, so the sub-type written is IQ Plus (IQ Std
            // without it).
            var path = Path.Combine(_folder, "export.mat");
            new MatFileWriter(path, new[] { systemId["InstrumentSubType"] }, false);
            Assert.Contains("IQ Plus", Encoding.Unicode.GetString(System.IO.File.ReadAllBytes(path)));
        }
    }
}
