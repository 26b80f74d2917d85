/*
 * Reads and writes a beam configuration as a fixed 16-byte record: a one-byte attenuation flag,
 * three padding bytes, then pulse length, blank length and range as 4-byte floats. The constructor
 * and WriteToBuffer use the same field order, so a written record reads back with the same values.
 */
using CALDAREX.Collections;

namespace CALDAREX.MiniPing
{
    public struct MiniPingBeamConfig3
    {
        public bool receiverAttenuation;
        public float pulseLengthInCm, blankLengthInCm, rangeInCm;

        public MiniPingBeamConfig3(BinaryStreamBuffer buffer)
        {
            // Any nonzero byte reads as true, and WriteToBuffer stores 1 or 0.
            receiverAttenuation = buffer.Read<byte>() != 0;
            // Skips the three padding bytes that WriteToBuffer emits as zeros after the flag.
            buffer.Skip(3);
            pulseLengthInCm = buffer.Read<float>();
            blankLengthInCm = buffer.Read<float>();
            rangeInCm = buffer.Read<float>();
        }

        internal void WriteToBuffer(BinaryStreamBuffer buffer)
        {
            buffer.Write<byte>((byte)(receiverAttenuation ? 1 : 0));
            buffer.Write<byte>(0);
            buffer.Write<byte>(0);
            buffer.Write<byte>(0);
            buffer.Write<float>(pulseLengthInCm);
            buffer.Write<float>(blankLengthInCm);
            buffer.Write<float>(rangeInCm);
        }

        internal static MiniPingBeamConfig3 Default()
        {
            MiniPingBeamConfig3 beamConfig3 = new MiniPingBeamConfig3();
            beamConfig3.receiverAttenuation = false;
            beamConfig3.pulseLengthInCm = -1;
            beamConfig3.blankLengthInCm = -1;
            beamConfig3.rangeInCm = -1;
            return beamConfig3;
        }
    }

}
