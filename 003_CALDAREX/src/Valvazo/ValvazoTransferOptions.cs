/*
 * Default transfer limits: 4096-byte chunks, four pending chunks, and a 60-second packet timeout.
 */
using CALDAREX.Collections;
using CALDAREX.Peldetro;

namespace CALDAREX.Valvazo
{
    public class ValvazoTransferOptions
    {
        public ushort maxChunkSize = 4 * 1024;
        public int maxPendingChunks = 4;
        public int packetTimeoutMs = 60000;
    }
}
