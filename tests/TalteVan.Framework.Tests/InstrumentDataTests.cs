/*
 * Tests three instrument-facing paths: parsing a RiverSurveyor sample table into moving-boat and
 * stationary sensor records, flattening a sensor configuration structure into a JSON property bag,
 * and the range check on a probe's velocity range. Session wraps a fixed instrument description
 * and the given tables in a DataSession. RiverSample fills a one-sample table whose single Sensors
 * burst row holds five single-precision readings followed by a beam-noise array. NoProbePort lets
 * ProbeCommunicator be built without hardware: opening the port throws, and every other member
 * does nothing or returns a fixed value.
 */
using System;
using System.Linq;
using CALDAREX.IO;
using CALDAREX.Peldetro;
using CALDAREX.SessionModel;
using CALDAREX.Ydf;
using TalteVan.Framework.Communication.Probe;
using TalteVan.Framework.Data.OldRiverSurveyorData.MovingBoat;
using TalteVan.Framework.Data.OldRiverSurveyorData.Stationary;
using TalteVan.Framework.HardwareDriver.C4Lib;
using Xunit;

namespace TalteVan.Framework.Tests
{
    public class InstrumentDataTests
    {
        static DataSession Session(PeldetroStructureList configuration, params YdfSampleStructure[] tables)
        {
            var info = new InstrumentInfo("River", "RiverSurveyor", "", "RiverSurveyor", 1, "SN1", new DateTime(2020, 1, 2));
            return new DataSession(info, new PeldetroTypeSet(), configuration, tables, "");
        }

        /// <summary>A RiverSurveyor sample with one sensors burst: temperature 21.5, roll 2, then the beam noise.</summary>
        static DataSession RiverSample(ushort noiseElements)
        {
            var names = new[] { "Temperature", "Salinity", "Heading", "Pitch", "Roll" };
            // The Sensors structure lists the five single-precision fields first and then
            // BeamNoise as a Short array of noiseElements entries.
            var sensors = new YdfSampleStructure("Sensors", "Sensors", 0x89,
                names.Select(n => new YdfFieldInfo(n, PeldetroDataType.ShortReal)).Concat(new[] { new YdfFieldInfo("BeamNoise", PeldetroDataType.Short, "", 1, noiseElements, 0xFF) }).ToArray(),
                null, new YdfSampleStructure[0]);
            var session = Session(new PeldetroStructureList(), new YdfSampleStructure("Sample", "Sample", 0x82,
                new[] { new YdfFieldInfo("SampleNumber", PeldetroDataType.DWord) }, null, new[] { sensors }));
            // NewSample adds the parent row; AddSamples(1) must run before row is read, because
            // the Sensors burst starts with no rows.
            YdfSample sample = session.Tables[0].NewSample();
            sample.WriteField("SampleNumber", "", 0, (PeldetroVariant)1u);
            sample.Bursts[0].AddSamples(1);
            YdfSample row = sample.Bursts[0].Samples[0];
            for (int i = 0; i < names.Length; i++)
                row.WriteField(names[i], "", 0, (PeldetroVariant)(i == 0 ? 21.5f : 2f));
            for (int b = 0; b < noiseElements; b++)
                row.WriteField("BeamNoise", "", b, (PeldetroVariant)(short)(40 + b));
            return session;
        }

        /// <summary>
        /// One element exercises a single-value field and four exercise an array field.
        /// </summary>
        [Theory]
        [InlineData(1)]
        [InlineData(4)]
        public void RiverSurveyorSensorsKeepTheTemperatureAndTheBeamNoise(ushort noiseElements)
        {
            var noise = Enumerable.Range(40, noiseElements).Select(n => (short)n).ToArray();
            var moving = new RivSampleParser(DateTime.MinValue);
            // Each parser gets its own freshly built session, so neither parser reads a table the
            // other has already consumed.
            moving.ParseTabledProcessedItem(RiverSample(noiseElements).Tables[0]);
            var stationary = new RiverStationarySampleParser(DateTime.MinValue);
            stationary.ParseTabledProcessedItem(RiverSample(noiseElements).Tables[0]);

            Assert.Equal(21.5f, moving.GetSamples().Single().adpSensors.temperatureInDegC);
            Assert.Equal(noise, moving.GetSamples().Single().adpSensors.beamNoiseLevelInCounts);
            Assert.Equal(21.5f, stationary.GetSamples().Single().adpSensors.temperatureInDegC);
            Assert.Equal(noise, stationary.GetSamples().Single().adpSensors.beamNoiseLevelInCounts);
        }

        [Fact]
        public void UnsignedSensorConfigurationValuesAreReadAsNumbers()
        {
            var type = new PeldetroStructureType("Setup", "",
                new PeldetroMemberDef("Count", new PeldetroType(PeldetroDataType.DWord, ""), 0),
                new PeldetroMemberDef("Range", new PeldetroType(PeldetroDataType.DWord, "m", 0.001f), 4));
            var setup = new PeldetroValue(type);
            // 3000000000 is above int.MaxValue, so reading it through a signed 32-bit type would
            // give a negative number; the expected JSON keeps it positive.
            setup["Count"].Set(3000000000u);
            setup["Range"].Set("m", 12.5);
            var configuration = new PeldetroStructureList();
            configuration.Add(setup);

            var bag = C4Helper.ParseAdcpRawSessionInfo(Session(configuration)).GetPropertyBag("SensorConfiguration").GetPropertyBag("Setup");
            // The unit of a member is appended to its name in parentheses, and Range comes back as
            // 12.5 in that unit.
            Assert.Equal("{\"Count\":3000000000,\"Range (m)\":12.5}", bag.ToString());
        }

        private sealed class NoProbePort : IProbeCommunicatorPlatformDependencies
        {
            public bool IsRunningOnDesktop => false;
            public bool IsLabAdv => true;
            public ICommunicationStreamRS232 OpenProbePort() => throw new InvalidOperationException("no probe port");
            public void CpuSpeedDriverProbeClient(bool probeOn) { }
            public void ClosePort(ICommunicationStreamRS232 port) { }
            public void SendSystemNotification(string message) { }
            public void SendSystemNotification(string message, int timeout) { }
            public void SetMostRecentProbeInfoForCrashReportingPurposes(string info) { }
            public void ProbePowerOn() { }
            public void ProbePowerOff() { }
            public bool CheckProbeAttached() => false;
            public bool GetEnableDiagnostics() => false;
            public string GetProbeFirmwarePath() => "";
        }

        [Fact]
        public void ProbeVelocityRangeOutsideZeroToFiveIsRefused()
        {
            using (var probe = new ProbeCommunicator(new NoProbePort()))
            {
                // 5 is the top of the accepted range; 6 and -1 must throw, and after both failed
                // sets the property still holds 5.
                probe.VelocityRange = 5;
                Assert.Throws<ArgumentException>(() => probe.VelocityRange = 6);
                Assert.Throws<ArgumentException>(() => probe.VelocityRange = -1);
                Assert.Equal(5, probe.VelocityRange);
            }
        }
    }
}
