/*
 * Builds in-memory data sessions from hand-made sample structures, writes field values in units
 * other than the stored ones, and checks what the typed readers return. Session, Field and Struct
 * are small builders. Each test fills samples through YdfSample.WriteField and reads them back
 * through an RS2 ADP session, its column parser or an ADV session. Fields the structure lacks come
 * back as NaN or empty, and the last test checks unit conversions with offsets and large values.
 */
using System;
using CALDAREX.Peldetro;
using CALDAREX.SessionModel;
using CALDAREX.Systems.Adv;
using CALDAREX.Systems.Rs2;
using CALDAREX.Ydf;
using Xunit;

namespace CALDAREX.Tests
{
    public class SampleParsingTests
    {
        /// <summary>
        /// Base time for the instrument info and the sample times.
        /// </summary>
        static readonly DateTime Start = new DateTime(2021, 6, 1, 12, 0, 0);

        /// <summary>
        /// The session has an empty type set and an empty configuration list, so only the sample
        /// tables matter.
        /// </summary>
        static DataSession Session(string instrumentType, ushort version, params YdfSampleStructure[] tables)
        {
            var info = new InstrumentInfo("Family", instrumentType, "", instrumentType, version, "SN7", Start);
            return new DataSession(info, new PeldetroTypeSet(), new PeldetroStructureList(), tables, "");
        }

        /// <summary>
        /// Defaults are multiplier 1 and one element. Count makes the field an array.
        /// </summary>
        static YdfFieldInfo Field(string name, PeldetroDataType type, string unit = "", float mul = 1, ushort count = 1)
        {
            return new YdfFieldInfo(name, type, unit, mul, count, 0xFF);
        }

        /// <summary>
        /// A null bursts argument becomes an empty array, while null sub-structures are passed on
        /// as null.
        /// </summary>
        static YdfSampleStructure Struct(string name, ushort sin, YdfFieldInfo[] fields, YdfSampleStructure[] subs = null, YdfSampleStructure[] bursts = null)
        {
            return new YdfSampleStructure(name, name, sin, fields, subs, bursts ?? new YdfSampleStructure[0]);
        }

        [Fact]
        public void AdpSampleIsParsedWithUnitsProfilesAndMissingFieldsAsBad()
        {
            // The burst holds three beams per cell: velocity stored in mm/s, and SNR as a byte
            // with a 0.5 multiplier.
            var profile = Struct("AdpProfile#0", 2, new[] { Field("Vel", PeldetroDataType.Short, "mm/s", 1, 3), Field("Snr", PeldetroDataType.Byte, "dB", 0.5f, 3) });
            // The Sensors and Compass sub-structures are addressed below with dotted names such as
            // "Sensors.Temperature".
            var root = Struct("Sample", 1,
                new[] { Field("SampleNumber", PeldetroDataType.DWord), Field("SampleTime", PeldetroDataType.Time64) },
                new[] { Struct("Sensors", 0, new[] { Field("Temperature", PeldetroDataType.Short, "C", 0.01f) }),
                        Struct("Compass", 0, new[] { Field("Heading", PeldetroDataType.Word, "deg", 0.1f) }) },
                new[] { profile });
            DataSession session = Session("RS2", 40, root);
            for (int n = 1; n <= 2; n++)
            {
                YdfSample s = session.Tables[0].NewSample();
                s.WriteField("SampleNumber", "", 0, (PeldetroVariant)(uint)n);
                s.WriteField("SampleTime", "", 0, (PeldetroVariant)Start.AddSeconds(n));
                // This gives 21.5 and 22.5 for samples 1 and 2.
                s.WriteField("Sensors.Temperature", "C", 0, (PeldetroVariant)(20.5 + n));
                // Sample 2 gets a heading of 180.
                s.WriteField("Compass.Heading", "deg", 0, (PeldetroVariant)(90.0 * n));
                YdfBurstData cells = s.Bursts[0];
                // Two cells per sample, each written below beam by beam.
                cells.AddSamples(2);
                for (int c = 0; c < 2; c++)
                    for (int b = 0; b < 3; b++)
                    {
                        // Written in m/s into a mm/s field. For sample 2, cell 1, beams 0 to 2 get
                        // 0.001 × (200 + 10 + b) = 0.210, 0.211 and 0.212 m/s.
                        cells.Samples[c].WriteField("Vel", "m/s", b, (PeldetroVariant)(0.001 * (100 * n + 10 * c + b)));
                        // 10.5, 11.5 and 12.5 dB lie on the field's 0.5 step, so they read back
                        // exactly.
                        cells.Samples[c].WriteField("Snr", "dB", b, (PeldetroVariant)(10.5 + b));
                    }
            }

            var adp = new Rs2AdpDataSession(session);
            // Index 1 is the second sample, so n = 2.
            AdpSample sample = adp.SampleTable[1];

            Assert.Equal(2u, sample.sampleNumber);
            Assert.Equal(Start.AddSeconds(2), sample.sampleTime);
            Assert.Equal(22.5f, sample.sensors.temperature_C, 3);
            Assert.Equal(180f, sample.compass.heading_deg, 3);
            // Battery is not in the structure, so it reads NaN and not 0.
            Assert.True(float.IsNaN(sample.sensors.battery_V));
            Assert.Equal(2, sample.adpProfile_0.Length);
            Assert.Equal(new[] { 0.210f, 0.211f, 0.212f }, sample.adpProfile_0[1].vel_mps);
            Assert.Equal(new[] { 10.5f, 11.5f, 12.5f }, sample.adpProfile_0[1].snr_db);
            // No second profile burst exists, so its array is empty.
            Assert.Empty(sample.adpProfile_1);

            // The parser returns columns across all samples instead of one object per sample.
            AdpSampleData data = new AdpSampleParser(root).ParseSampleData(session.Tables[0]);
            Assert.Equal(new uint[] { 1, 2 }, data.sampleNumber);
            Assert.Equal(new[] { 21.5f, 22.5f }, data.sensors_Temperature_C);
            // Sample 1, cell 1, beam 2 → 0.212 m/s, the same value as the row-wise read.
            Assert.Equal(0.212f, data.adpProfile_0_Vel_mps[1][1, 2], 3);
        }

        [Fact]
        public void AdvSessionNeedsAdvInstrumentAndParsesSamples()
        {
            // ADV samples carry sensor readings and three-component velocity, standard deviation
            // and SNR.
            var samples = Struct("Samples", 1,
                new[] { Field("SampleNumber", PeldetroDataType.DWord), Field("Time", PeldetroDataType.DWord, "ms") },
                new[] { Struct("Sensors", 0, new[] {
                            Field("Voltage", PeldetroDataType.Word, "V", 0.01f), Field("Temp", PeldetroDataType.Short, "C", 0.01f),
                            Field("SoundSpeed", PeldetroDataType.Word, "m/s", 0.1f), Field("Pressure", PeldetroDataType.ShortReal, "dbar"),
                            Field("RawPressure", PeldetroDataType.DWord, "count"), Field("accelerometer", PeldetroDataType.Short, "", 1, 3),
                            Field("Pitch", PeldetroDataType.Short, "deg", 0.1f), Field("Roll", PeldetroDataType.Short, "deg", 0.1f) }),
                        Struct("ADV", 0, new[] {
                            Field("Vel", PeldetroDataType.Short, "mm/s", 1, 3), Field("VelStd", PeldetroDataType.Short, "mm/s", 1, 3),
                            Field("SNR", PeldetroDataType.Byte, "dB", 0.25f, 3) }) });
            // A second table whose records each hold a profile burst.
            var aux = Struct("Aux", 3, new[] { Field("SampleNumber", PeldetroDataType.DWord) }, null,
                new[] { Struct("AuxProfile", 4, new[] { Field("Snr", PeldetroDataType.Byte, "dB"), Field("Range", PeldetroDataType.Word, "cm") }) });

            // The same tables under an RS2 instrument type fail with NotSupported.
            Assert.Equal(ErrorCode.NotSupported, Assert.Throws<C4Exception>(() => new AdvDataSession(Session("RS2", 40, samples, aux))).Code);

            DataSession session = Session("ADV", 10, samples, aux);
            YdfSample s = session.Tables[0].NewSample();
            s.WriteField("SampleNumber", "", 0, (PeldetroVariant)7u);
            // 1500 ms becomes a time since start of 1.5 s.
            s.WriteField("Time", "", 0, (PeldetroVariant)1500u);
            s.WriteField("Sensors.Temp", "C", 0, (PeldetroVariant)18.25);
            s.WriteField("Sensors.Pressure", "dbar", 0, (PeldetroVariant)1.5f);
            for (int i = 0; i < 3; i++)
            {
                // Written in cm/s: −1, 0.5 and 2 cm/s, stored as −10, 5 and 20 mm/s and read back
                // in cm/s.
                s.WriteField("ADV.Vel", "cm/s", i, (PeldetroVariant)(1.5 * i - 1));
                // 20, 20.25 and 20.5 dB lie on the 0.25 step of the SNR field.
                s.WriteField("ADV.SNR", "dB", i, (PeldetroVariant)(20 + 0.25 * i));
            }

            AdvSample sample = new AdvDataSession(session).SampleTable[0];

            Assert.Equal(7u, sample.sampleNumber);
            Assert.Equal(TimeSpan.FromSeconds(1.5), sample.timeSinceStart);
            Assert.Equal(18.25f, sample.tempC, 3);
            Assert.Equal(1.5f, sample.pressureDbar);
            Assert.Equal(new[] { -1f, 0.5f, 2f }, sample.velCms);
            Assert.Equal(new[] { 20f, 20.25f, 20.5f }, sample.snrDb);
        }

        [Fact]
        public void UnitConversionsKeepOffsetsAndLargeIntegers()
        {
            // The offset must be applied: (300 − 273.15) × 9/5 + 32 = 80.33 °F.
            Assert.Equal(80.33, PeldetroUnit.Convert(300.0, "K", 1, "F", 1).ToDouble(), 2);
            // 3.6 × 10⁹ µs is above the 32-bit signed integer range, so the conversion must not
            // overflow.
            Assert.Equal(3600000000.0, PeldetroUnit.Convert(3600, "s", 1, "us", 1).ToDouble());
        }
    }
}
