/*
 * Holds one beam's settings and converts them to and from a fixed 16-byte record: a flag byte,
 * three padding bytes and three floats. MiniPingConfig3 reads and writes one such record per beam
 * slot, so the field order here must match the device layout.
 */
using CALDAREX.Collections;

namespace CALDAREX.MiniPing
{
    public struct MiniPingBeamConfig3
    {
        public bool receiverAttenuation;
        public float pulseLengthInCm;
        public float blankLengthInCm;
        public float rangeInCm;

        public MiniPingBeamConfig3(BinaryStreamBuffer buffer)
        {
            // The flag counts as true for any nonzero byte.
            receiverAttenuation = buffer.Read<byte>() != 0;
            buffer.Skip(3);
            pulseLengthInCm = buffer.Read<float>();
            blankLengthInCm = buffer.Read<float>();
            rangeInCm = buffer.Read<float>();
        }
        internal void WriteToBuffer(BinaryStreamBuffer buffer)
        {
            // The padding is written as zeros so the record stays 16 bytes, mirroring the reading
            // constructor.
            buffer.Write<byte>((byte)(receiverAttenuation ? 1 : 0));
            buffer.Write<byte>((byte)(0));
            buffer.Write<byte>((byte)(0));
            buffer.Write<byte>((byte)(0));
            buffer.Write<float>(pulseLengthInCm);
            buffer.Write<float>(blankLengthInCm);
            buffer.Write<float>(rangeInCm);
        }

        internal static MiniPingBeamConfig3 Default()
        {
            return new MiniPingBeamConfig3()
            {
                receiverAttenuation = false,
                pulseLengthInCm = -1f,
                blankLengthInCm =- 1f,
                rangeInCm = -1f
            };
        }
    }
}
