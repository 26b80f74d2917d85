/*
 * Buffer size limits held as enum values, with plain and compressed buffers both capped at 16384.
 */
namespace CALDAREX.Valvazo
{
    public enum ValvazoConstants
    {
        MaxBufferSize = 16384,
        MaxCompressedBufferSize = 16384
    }
}
