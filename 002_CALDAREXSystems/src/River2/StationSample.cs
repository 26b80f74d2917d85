/*
 * Describes a station record in two shapes: one row (StationSample) and parallel column arrays
 * (StationSampleData). StationSampleParser decodes both from a Ydf table. It resolves its four
 * field accessors by path once, in its constructor. ParseSample reads one row through them, and
 * ParseSampleData reads each column over a range of rows. River2Station uses startSample and
 * sampleCount to map its own indices onto the river sample table.
 */
namespace CALDAREX.Systems.River2 {
    /// <summary>
    /// startSample is the row in the river sample table that holds the station's first sample.
    /// Example: startSample 120 with sampleCount 30 covers rows 120 through 149.
    /// </summary>
    public class StationSample {
        // index 0
        public uint sampleNumber;

        // index 1
        public byte stationType;

        // index 2
        public uint startSample;

        // index 3
        public uint sampleCount;
    }

    /// <summary>
    /// Column form of StationSample: the four arrays are parallel, and entry i in each one belongs
    /// to the same station row.
    /// </summary>
    public class StationSampleData {
        // index 0
        public uint[] sampleNumber;

        // index 1
        public byte[] stationType;

        // index 2
        public uint[] startSample;

        // index 3
        public uint[] sampleCount;
    }

    public class StationSampleParser : Systems.Base.BaseSampleParser<Systems.River2.StationSample> {
        /// <summary>
        /// The accessors are resolved once per parser, so parsing a row never looks fields up by
        /// name again.
        /// </summary>
        Ydf.YdfDataAccess sampleNumber_accessor;
        Ydf.YdfDataAccess stationType_accessor;
        Ydf.YdfDataAccess startSample_accessor;
        Ydf.YdfDataAccess sampleCount_accessor;

        /// <summary>
        /// The four path names must match the fields in the table's structure.
        /// </summary>
        public StationSampleParser(Ydf.YdfSampleStructure sampleStructure) : base(sampleStructure) {
            sampleNumber_accessor = sampleStructure.GetFieldAccess((ItemPath)"SampleNumber");
            stationType_accessor = sampleStructure.GetFieldAccess((ItemPath)"StationType");
            startSample_accessor = sampleStructure.GetFieldAccess((ItemPath)"StartSample");
            sampleCount_accessor = sampleStructure.GetFieldAccess((ItemPath)"SampleCount");
        }

        /// <summary>
        /// Each value read is cast to the type of its field, so the stored field types have to
        /// agree with these casts.
        /// </summary>
        public override Systems.River2.StationSample ParseSample(Ydf.YdfSample ydfSample) {
            var recordSample = new StationSample();
            //index 0
            recordSample.sampleNumber = (uint)ydfSample.ReadField(sampleNumber_accessor);
            // index 1
            recordSample.stationType = (byte)ydfSample.ReadField(stationType_accessor);
            // index 2
            recordSample.startSample = (uint)ydfSample.ReadField(startSample_accessor);
            // index 3
            recordSample.sampleCount = (uint)ydfSample.ReadField(sampleCount_accessor);
            return recordSample;
        }

        /// <summary>
        /// The same startSample and sampleCount go to all four column reads, so the arrays returned
        /// stay index-aligned.
        /// </summary>
        public StationSampleData ParseSampleData(Ydf.YdfTable ydfTable, int startSample = 0, int sampleCount = -1) {
            var data = new StationSampleData();
            // index 0
            data.sampleNumber = ydfTable.ReadField<uint>(sampleNumber_accessor, 0, startSample, sampleCount);
            // index 1
            data.stationType = ydfTable.ReadField<byte>(stationType_accessor, 0, startSample, sampleCount);
            // index 2
            data.startSample = ydfTable.ReadField<uint>(startSample_accessor, 0, startSample, sampleCount);
            // index 3
            data.sampleCount = ydfTable.ReadField<uint>(sampleCount_accessor, 0, startSample, sampleCount);
            return data;
        }
    }
}
