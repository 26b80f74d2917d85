/*
 * Holds per-beam range and dB calibration values read from a binary buffer. The constructor reads
 * them in fixed order and skips two bytes after the sample count and four bytes at the end.
 */
using System.Linq;
using CALDAREX.Collections;
using CALDAREX.Ydf;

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
            this.samplesPerPing = buffer.Read<ushort>();
            buffer.Skip(2);
            this.rangeOffsetM = buffer.Read<float>();
            this.rangeScaleM = buffer.Read<float>();
            this.countsToDbScale = buffer.Read<float>();
            this.countsToDbOffset = buffer.Read<float>();
            buffer.Skip(4);
        }
    }
}
