/*
 * Parses the Prestart acknowledgement from its start. It checks a marker byte and a version byte
 * against MiniPingSysInfo, then reads the dataScale used for 8-bit samples. Next come ten
 * beam-info slots, of which only the first beamCount are kept, followed by the echoed
 * configuration. A wrong marker throws MiniPing_InvalidData and a wrong version throws
 * MiniPing_UnsupportedVersion.
 */
using CALDAREX.Collections;

namespace CALDAREX.MiniPing
{
    public class MiniPingInfo3
    {
        public byte miniPingVersion;
        public ushort dataScale;
        public MiniPingBeamInfo3[] beamInfo;
        public MiniPingConfig3 cfg;

        internal MiniPingInfo3(int beamCount, BinaryStreamBuffer buffer)
        {
            buffer.Rewind();

            byte minipingOkay = buffer.Read<byte>();
            if (minipingOkay != MiniPingSysInfo.SUP_MINIPING_OKAY)
            {
                throw new C4Exception(ErrorCode.MiniPing_InvalidData);
            }
            miniPingVersion = buffer.Read<byte>();
            if (miniPingVersion != MiniPingSysInfo.SUP_MINIPING_VERSION)
            {
                throw new C4Exception(ErrorCode.MiniPing_UnsupportedVersion);
            }
            dataScale = buffer.Read<ushort>();
            beamInfo = new MiniPingBeamInfo3[beamCount];

            int i = 0;
            for (; i < beamCount; i++)
            {
                // Read struct fields here
                beamInfo[i] = new MiniPingBeamInfo3(buffer);
            }

            // Unused slots are still read, so the configuration starts at its fixed offset.
            for (; i < MiniPingSysInfo.SUP_MAX_BEAM_COUNT; i++)
            {
                MiniPingBeamInfo3 beamInfo = new MiniPingBeamInfo3(buffer);
            }
            cfg = new MiniPingConfig3(beamCount, buffer);
        }
    }
}
