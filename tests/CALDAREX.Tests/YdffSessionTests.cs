/*
 * Tests the YDFF file format by building a small data session in memory, saving it, loading it
 * back and checking the instrument info, sensor configuration, samples and unit conversions.
 * MakeSession supplies the same session for each format version the theory runs. A separate test
 * round-trips a burst structure through a binary buffer and checks that its table role survives.
 */
using System;
using System.IO;
using CALDAREX.Peldetro;
using CALDAREX.SessionModel;
using CALDAREX.Ydf;
using CALDAREX.Ydff;
using Xunit;

namespace CALDAREX.Tests
{
    public class YdffSessionTests
    {
        /// <summary>
        /// Builds one table of four fields and one configuration struct "cfg" with range 12.5;
        /// sample i, counted from 0, gets number i + 1, depth 1.5 + i in metres, temperature 20.25
        /// + i and velocities 100 b - i for b from 0 to 2.
        /// </summary>
        static DataSession MakeSession(int sampleCount)
        {
            var structure = new YdfSampleStructure("Sample", "Sample", 1, new[]
            {
                new YdfFieldInfo("SampleNumber", PeldetroDataType.DWord),
                new YdfFieldInfo("Depth", PeldetroDataType.Word, "mm", 1, 1, 0xFF),
                new YdfFieldInfo("Temperature", PeldetroDataType.ShortReal, "C"),
                new YdfFieldInfo("Velocity", PeldetroDataType.Short, "mm/s", 1, 3),
            });
            var cfgType = new PeldetroStructureType("cfg", "", new PeldetroMemberDef("range", new PeldetroType(PeldetroDataType.ShortReal, "m"), 0));
            var cfg = new PeldetroValue(cfgType);
            // The struct's type goes into the type set and its value into the structure list, and
            // both are passed to DataSession.
            cfg["range"].Set(12.5f);
            var types = new PeldetroTypeSet();
            types.Add(cfgType);
            var structs = new PeldetroStructureList();
            structs.Add(cfg);
            var info = new InstrumentInfo("Family", "Profiler", "Sub", "Profiler Sub", 120, "SN42", new DateTime(2020, 1, 2, 3, 4, 5));
            var session = new DataSession(info, types, structs, new[] { structure }, "");
            for (int i = 0; i < sampleCount; i++)
            {
                var sample = session.Tables[0].NewSample();
                sample.WriteField("SampleNumber", "", 0, (PeldetroVariant)(uint)(i + 1));
                // Depth is written in m while its field is declared in mm, so 1.5 is expected to
                // be stored as 1500.
                sample.WriteField("Depth", "m", 0, (PeldetroVariant)(1.5 + i));
                sample.WriteField("Temperature", "", 0, (PeldetroVariant)(20.25f + i));
                for (int b = 0; b < 3; b++)
                    sample.WriteField("Velocity", "", b, (PeldetroVariant)(short)(100 * b - i));
            }
            return session;
        }

        [Theory]
        [InlineData(YdffFormatVersion.Default)]
        [InlineData(YdffFormatVersion.YdffYdfPeldetroV6ExperimentalWithCompression)]
        public void WrittenSessionReadsBackWithSamplesFieldsAndUnits(YdffFormatVersion version)
        {
            // A unique temporary path, deleted in finally even when an assertion fails.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ydff");
            try
            {
                MakeSession(4).SaveYdffFile(path, version);
                DataSession read = DataSession.LoadYdffFile(path);

                Assert.Null(read.Error);
                Assert.Equal("SN42", read.InstrumentInfo.SerialNumber);
                Assert.Equal(12.5f, read.SensorConfiguration.FindStructByName("cfg")["range"].Get<float>());
                YdfTable table = Assert.Single(read.Tables);
                Assert.Equal(4, table.SampleCount);
                Assert.Equal(new uint[] { 1, 2, 3, 4 }, table.ReadField<uint>(table.Structure.GetFieldAccess("SampleNumber")));
                // Reading in m converts the stored mm back, so the written depths come back
                // exactly.
                Assert.Equal(new[] { 1.5, 2.5, 3.5, 4.5 }, table.ReadField<double>(table.Structure.GetFieldAccess("Depth", "m")));
                // Without a unit the stored value comes back: sample 1 was written as 2.5 m and
                // reads as 2500.
                Assert.Equal(2500, table[1].ReadField("Depth").ToInt());
                Assert.Equal(21.25f, table[1].ReadField("Temperature").ToFloat());
                // Row 3 of the 2D read: 100 b - 3 for b = 0, 1, 2 gives -3, 97, 197.
                Assert.Equal(new short[] { -3, 97, 197 }, Row(table.ReadField2D<short>(table.Structure.GetFieldAccess("Velocity")), 3));
                // The expected -0.003 is -3 mm/s, the first velocity of sample 3, read in m/s and
                // compared to 6 decimals.
                Assert.Equal(-0.003, table[3].ReadField("Velocity", "m/s").ToDouble(), 6);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void BurstBeforeMasterReadsBackWithItsRole()
        {
            var burst = new YdfSampleStructure("Burst", "Burst", 2, new[] { new YdfFieldInfo("Range", PeldetroDataType.Word) }, YdfStructureRole.BurstBeforeMaster, 0, 1);
            var buffer = new CALDAREX.Collections.BinaryStreamBuffer();
            burst.WriteToBuffer(buffer, 2);
            // The structure is written and read straight back from the buffer's bytes, and only
            // its role is checked.
            Assert.Equal(YdfStructureRole.BurstBeforeMaster, YdfSampleStructure.ReadFromBuffer(buffer.Data).TableRole);
        }

        /// <summary>
        /// Copies one row of a 2D array; the row length is the array's second dimension.
        /// </summary>
        static T[] Row<T>(T[,] values, int row)
        {
            var result = new T[values.GetLength(1)];
            for (int i = 0; i < result.Length; i++)
                result[i] = values[row, i];
            return result;
        }
    }
}
