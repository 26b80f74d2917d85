using CALDAREX.Collections;

namespace CALDAREX.Ydf {
    public static class Ydf6SampleInfoCodec {
        public static YdfSampleStructure[] Decode(ByteArrayView buffer) {
            Ydf6SampleInfoDecoder decoder = new Ydf6SampleInfoDecoder();
            return decoder.InternalDecode(buffer);
        }

        /// <summary>
        /// Each root structure is written first, followed by its sub and burst structures.
        /// </summary>
        public static ByteArrayView Encode(YdfSampleStructure[] rootTables) {
            Ydf6SampleInfoEncoder encoder = new Ydf6SampleInfoEncoder();
            foreach (YdfSampleStructure table in rootTables) {
                encoder.AddStructure(table);
                encoder.AddStructures(table.SubStructures);
                encoder.AddStructures(table.BurstStructures);
            }
            return encoder.WriteToByteArray();
        }

        public static ByteArrayView Encode(YdfTable[] rootTables) {
            Ydf6SampleInfoEncoder encoder = new Ydf6SampleInfoEncoder();
            foreach (YdfTable table in rootTables) {
                YdfSampleStructure structure = table.Structure;
                encoder.AddStructure(structure);
                encoder.AddStructures(structure.SubStructures);
                encoder.AddStructures(structure.BurstStructures);
            }
            return encoder.WriteToByteArray();
        }

    }
}
