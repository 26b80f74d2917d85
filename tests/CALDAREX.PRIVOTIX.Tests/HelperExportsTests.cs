/*
 * Drives the HelperExports entry points as a native host would, through integer handles and
 * pointers into pinned arrays. WriteRecording saves a recording to the temp folder with one sample
 * table and a beam-set configuration, and the first two tests open it through a handle from
 * CreateHelper. They then read counts, beam angles, raw samples, JSON structure descriptions and a
 * converted river sample. Expected values come from the same inputs, such as Elevations and
 * Azimuth, and finally blocks delete the files.
 */
using System;
using System.IO;
using System.Linq;
using CALDAREX.Peldetro;
using CALDAREX.Processing;
using CALDAREX.SessionModel;
using CALDAREX.Ydf;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CALDAREX.PRIVOTIX.Tests
{
    /// <summary>
    /// Plays the native host's part: every call goes through the static HelperExports entry points.
    /// </summary>
    public class HelperExportsTests
    {
        /// <summary>
        /// Elevations of the four beam slots; every beam set the recording writes gets these, and
        /// the tests compare against them.
        /// </summary>
        static readonly float[] Elevations = { 0.4f, 0.41f, 0.42f, 0.43f };

        // A recording as the CALDAREX writer saves it: a sample table (with the given bursts, each
        // sample filled by fill) and a sensor configuration holding beamSets beam sets in
        // Info.BeamSetInfo: 4 beams each but set 1 (the vertical beam), each set turned 45 degrees.
        static string WriteRecording(int sampleCount, string table = "Sample", YdfSampleStructure[] bursts = null, Action<YdfSample> fill = null, int beamSets = 1)
        {
            // The Depth field's "mm" units are what the JSON check later reads back as Fields[1].
            var structure = new YdfSampleStructure(table, table, 1, new[]
            {
                new YdfFieldInfo("SampleNumber", PeldetroDataType.DWord),
                new YdfFieldInfo("Depth", PeldetroDataType.Word, "mm", 1, 1, 0xFF),
            }, null, bursts);
            // Four angles in radians, the array type used for both elevation and azimuth.
            var angles = new PeldetroArrayType(new PeldetroType(PeldetroDataType.ShortReal, "rad"), 4);
            // The third arguments place members one after another: BeamCount (a byte) at 0, four
            // ShortReal elevations from 1, and azimuths from 17, which is 1 plus four 4-byte
            // values.
            var beamSet = new PeldetroStructureType("BeamSet", "",
                new PeldetroMemberDef("BeamCount", new PeldetroType(PeldetroDataType.Byte), 0),
                new PeldetroMemberDef("beamElevation", angles, 1),
                new PeldetroMemberDef("beamAzimuth", angles, 17));
            // Info holds an array of beamSets BeamSet structures.
            var infoType = new PeldetroStructureType("Info", "", new PeldetroMemberDef("BeamSetInfo", new PeldetroArrayType(beamSet, (ushort)beamSets), 0));
            var info = new PeldetroValue(infoType);
            for (int s = 0; s < beamSets; s++)
            {
                // Set 1 reports a single beam and the others four, yet all four angle slots are
                // filled for every set.
                info["BeamSetInfo"][s]["BeamCount"].Set((byte)(s == 1 ? 1 : 4));
                for (int b = 0; b < 4; b++)
                {
                    info["BeamSetInfo"][s]["beamElevation"][b].Set(Elevations[b]);
                    // Example: set 2, beam 1 gets azimuth π/2 + 2π/4 = π.
                    info["BeamSetInfo"][s]["beamAzimuth"][b].Set(Azimuth(s, b));
                }
            }
            // The type set and structure list carry this configuration into the session, so the
            // saved file holds it beside the sample table.
            var types = new PeldetroTypeSet();
            types.Add(beamSet);
            types.Add(infoType);
            var structs = new PeldetroStructureList();
            structs.Add(info);
            // The session has one table, the structure built above, so Tables[0] below is that
            // table.
            var session = new DataSession(new InstrumentInfo("Family", "HS", "Sub", "HS Sub", 120, "SN7", new DateTime(2021, 5, 6)), types, structs, new[] { structure }, "");
            for (int i = 0; i < sampleCount; i++)
            {
                var sample = session.Tables[0].NewSample();
                // SampleNumber counts from 1, and Depth goes 2.5, 3.5, 4.5 and so on.
                sample.WriteField("SampleNumber", "", 0, (PeldetroVariant)(uint)(i + 1));
                sample.WriteField("Depth", "m", 0, (PeldetroVariant)(2.5 + i));
                // fill runs after the common fields, so callers can add bursts or more fields to
                // the same sample.
                fill?.Invoke(sample);
            }
            // A GUID file name keeps tests from sharing a file; callers delete it.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ydff");
            session.SaveYdffFile(path);
            return path;
        }

        /// <summary>
        /// Beams lie 90 degrees apart and each set adds 45 degrees: set 0 beam 2 gives π, set 2
        /// beam 0 gives π/2.
        /// </summary>
        static float Azimuth(int beamSet, int beam) => (float)(beam * Math.PI / 2 + beamSet * Math.PI / 4);

        [Fact]
        public unsafe void HostOpensRecordingCountsReadsRawSampleWritesJsonAndDestroysHelper()
        {
            // The JSON path is derived from the recording's, so the finally block can delete both.
            string path = WriteRecording(3), json = path + ".json";
            try
            {
                int h = HelperExports.CreateHelper();
                Assert.True(h >= 1);
                Assert.True(HelperExports.OpenFile(h, path));
                Assert.Equal(3, HelperExports.GetSampleCount(h));

                // The helper writes through pointers, so the arrays are pinned; with one beam set
                // only the first four elevations are compared.
                var elevation = new double[12];
                var azimuth = new double[12];
                fixed (double* e = elevation, a = azimuth)
                    HelperExports.GetBeamAngles(h, e, a);
                Assert.Equal(Elevations.Select(x => (double)x), elevation.Take(4));
                // azimuth[2] is set 0, beam 2: 2 × π/2 = π, compared to five places because the
                // angle was stored as a float.
                Assert.Equal(Math.PI, azimuth[2], 5);

                // The raw sample is its byte count followed by its bytes, as recorded.
                DataSession.LoadYdffFile(path).Tables[0][0].RawData.GetRawBuffer(out byte[] data, out int pos, out int cnt);
                // The size counts a 4-byte length prefix ahead of the sample's bytes.
                int size = HelperExports.GetRawSampleDataSize(h);
                Assert.Equal(cnt + 4, size);
                var raw = new byte[size];
                fixed (byte* p = raw)
                    Assert.True(HelperExports.GetRawSampleData(h, p, size));
                // The first four bytes hold cnt; the rest must match the recorded bytes starting
                // at pos.
                Assert.Equal(cnt, BitConverter.ToInt32(raw, 0));
                Assert.Equal(data.Skip(pos).Take(cnt), raw.Skip(4));
                // Reading the raw sample consumed it, so the count falls from 3 to 2.
                Assert.Equal(2, HelperExports.GetSampleCount(h));

                Assert.True(HelperExports.StructureAsJSON(h, json));
                // Single() requires exactly one structure, the Sample table.
                JToken structure = JObject.Parse(File.ReadAllText(json))["Structures"].Single();
                Assert.Equal("Sample", (string)structure["Name"]);
                Assert.Equal(new[] { "SampleNumber", "Depth" }, structure["Fields"].Select(f => (string)f["Name"]));
                Assert.Equal("mm", (string)structure["Fields"][1]["Units"]);

                // The structure travels to a second helper as raw bytes: the first call with no
                // room tells the size, the second fills the buffer.
                int rawSize = 0;
                // With a null buffer the call fails but writes the needed size into rawSize.
                Assert.False(HelperExports.StructureToRaw(h, null, ref rawSize));
                var structureRaw = new byte[rawSize];
                fixed (byte* p = structureRaw)
                    Assert.True(HelperExports.StructureToRaw(h, p, ref rawSize));
                int h2 = HelperExports.CreateHelper();
                // The second helper has no file open; it learns the structure only from these
                // bytes, and its JSON must still list Depth second.
                Assert.True(HelperExports.InitalizeStruture(h2, structureRaw, rawSize));
                Assert.True(HelperExports.StructureAsJSON(h2, json));
                Assert.Equal("Depth", (string)JObject.Parse(File.ReadAllText(json))["Structures"][0]["Fields"][1]["Name"]);

                // A destroyed handle reaches no helper any more.
                HelperExports.DestroyHelper(h);
                // A destroyed handle gives a count of 0 and makes OpenFile fail rather than throw.
                Assert.Equal(0, HelperExports.GetSampleCount(h));
                Assert.False(HelperExports.OpenFile(h, path));
            }
            finally
            {
                File.Delete(path);
                File.Delete(json);
            }
        }

        [Fact]
        public unsafe void HostConvertsRiverSample()
        {
            // A river sample whose cell burst holds no cells, profiling with beam set 0 and
            // tracking the bottom with beam set 2.
            var cells = new YdfSampleStructure("AdpCells", "AdpCells", 2, new[]
            {
                new YdfFieldInfo("Vel", PeldetroDataType.ShortReal, "mm/s", 1, 4),
                new YdfFieldInfo("Amp", PeldetroDataType.Word, "", 1, 4),
            });
            // The bursts are indexed 0, 1, 2 in the order passed to WriteRecording: cells,
            // profile, bottom track.
            var profile = new YdfSampleStructure("AdpProfile", "AdpProfile", 3, new[]
            {
                new YdfFieldInfo("TransducerType", PeldetroDataType.Byte),
                new YdfFieldInfo("CellSize", PeldetroDataType.Word, "mm"),
                new YdfFieldInfo("BlankDistance", PeldetroDataType.Word, "mm"),
                new YdfFieldInfo("TransmitLength", PeldetroDataType.Word, "mm"),
            });
            var bottom = new YdfSampleStructure("AdpBtrack", "AdpBtrack", 4, new[]
            {
                new YdfFieldInfo("TransducerType", PeldetroDataType.Byte),
                new YdfFieldInfo("BeamRange", PeldetroDataType.Word, "mm", 1, 4),
                new YdfFieldInfo("vel", PeldetroDataType.ShortReal, "mm/s", 1, 4),
            });
            var btVel = new float[] { 300, 100, -200, 50 };
            // Three beam sets are written so that set 2 exists for bottom tracking.
            string path = WriteRecording(1, "RiverSample", new[] { cells, profile, bottom }, sample =>
            {
                // Bursts[0], the cells, gets no samples, which is why no_cells comes back 0.
                sample.Bursts[1].AddSamples(1);
                sample.Bursts[2].AddSamples(1);
                sample.Bursts[2][0].WriteField("TransducerType", "", 0, (PeldetroVariant)(byte)1);
                for (int b = 0; b < 4; b++)
                    sample.Bursts[2][0].WriteField("vel", "", b, (PeldetroVariant)btVel[b]);
            }, 3);
            try
            {
                int h = HelperExports.CreateHelper();
                Assert.True(HelperExports.OpenFile(h, path));
                var vels = new ulong[4];
                var amps = new ulong[4];
                // no_cells starts at 9 so the later check for 0 proves the helper overwrote it;
                // maxCells is the room in vels and amps.
                var m9 = new M9Sample { maxCells = 4, no_cells = 9 };
                // The pointers are valid only inside fixed, so GetSample must run within the
                // block.
                fixed (ulong* v = vels, a = amps)
                {
                    m9.vels = v;
                    m9.amps = a;
                    Assert.True(HelperExports.GetSample(h, &m9));
                }
                Assert.Equal(0, m9.no_cells);
                Assert.Equal(2, m9.bt_beam_set);
                // Set 2's azimuths are π/2, π, 3π/2 and 2π; the transformed btVel values are
                // truncated to int to match the sample's beam velocity fields.
                var expected = CoordinateSystems.TransformVelocity(btVel, CoordinateSystems.SetupBeamToXyzMatrix(4, Elevations,
                    Enumerable.Range(0, 4).Select(b => Azimuth(2, b)).ToArray(), SystemOrientation.Up));
                Assert.Equal(expected.Select(x => (int)x), new[] { m9.beam1Vel, m9.beam2Vel, m9.beam3Vel, m9.beam4Vel });
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void RawSampleSizeWithoutSamplesIsZero()
        {
            // No file is open, so there is no sample and the size is 0, not 4 for a bare prefix.
            int h = HelperExports.CreateHelper();

            Assert.Equal(0, HelperExports.GetRawSampleDataSize(h));
        }

        [Fact]
        public void CallsFailWithoutAPortAFileOrAValidHandle()
        {
            int h = HelperExports.CreateHelper();
            // No such serial port: the port provider refuses to open it and Connect returns false.
            Assert.False(HelperExports.ConnectCom(h, 250));
            // A fresh GUID name in the temp folder names no file, so OpenFile fails.
            Assert.False(HelperExports.OpenFile(h, Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ydff")));
            Assert.False(HelperExports.ConnectToDevice(0));
            // h + 100 names no helper created here, so the call fails instead of writing JSON.
            Assert.False(HelperExports.StructureAsJSON(h + 100, "unused.json"));
        }
    }
}
