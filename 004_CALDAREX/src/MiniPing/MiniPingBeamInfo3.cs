/*
 * Parses one beam slot of the Prestart acknowledgement as a 24-byte record with two and four
 * padding bytes; samplesPerPing sets how many samples MiniPingData reads for the beam.
 */
using CALDAREX.Collections;

namespace CALDAREX.MiniPing
{
    public struct MiniPingBeamInfo3
    {
        public ushort samplesPerPing;
        public float rangeOffsetM;
        public float rangeScaleM;
        public float countsToDbScale;
        public float countsToDbOffset;

        public MiniPingBeamInfo3(BinaryStreamBuffer buffer)
        {
            samplesPerPing = buffer.Read<ushort>();
            buffer.Skip(2);
            rangeOffsetM = buffer.Read<float>();
            rangeScaleM = buffer.Read<float>();
            countsToDbScale = buffer.Read<float>();
            countsToDbOffset = buffer.Read<float>();
            buffer.Skip(4);
        }
    }
} // namespace C4.MiniPing
