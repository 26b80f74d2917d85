/*
 * Parses the reply to the MiniPing_SysInfo command and holds the constants the MiniPing types
 * share for checks and record layout. After the marker and version checks come the beam count,
 * orientation and two maximum values. Then come three tables of ten slots each: frequencies,
 * elevations and azimuths.
 */
using CALDAREX.Collections;
using CALDAREX.Ycp;

namespace CALDAREX.MiniPing
{
    public class MiniPingSysInfo
    {
        /// <summary>
        /// The marker and version are expected as the first two bytes of both the system info and
        /// the Prestart acknowledgement.
        /// </summary>
        internal const byte SUP_MINIPING_OKAY = 35;
        internal const byte SUP_MINIPING_VERSION = 3;
        /// <summary>
        /// Every beam table in these records has this many slots, whatever beamCount the device
        /// reports.
        /// </summary>
        internal const int SUP_MAX_BEAM_COUNT = 10;

        public readonly byte miniPingVersion;
        public readonly byte beamCount;
        public readonly byte systemOrientation;
        public readonly short ampMaxVal;
        public readonly short csMaxVal;
        public readonly ushort[] frequencyInKhz ;
        public readonly float[] beamElevation;
        public readonly float[] beamAzimuth;

        public MiniPingSysInfo(YcpPacket packet)
        {
            BinaryStreamBuffer buffer = packet.Data;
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
            beamCount = buffer.Read<byte>();
            systemOrientation = buffer.Read<byte>();
            ampMaxVal = buffer.Read<short>();
            csMaxVal = buffer.Read<short>();
            frequencyInKhz = new ushort[beamCount];
            beamElevation = new float[beamCount];
            beamAzimuth = new float[beamCount];
            // Each table keeps its first beamCount values and reads past the rest, so the next
            // table starts at its fixed offset. i is reset to zero before each later table.
            int i = 0;
            for (; i < beamCount; i++)
            {
                 frequencyInKhz[i] = buffer.Read<ushort>();
            }
            for (; i < SUP_MAX_BEAM_COUNT; i++)
            {
                buffer.Read<ushort>();
            }
            for (i = 0; i < beamCount; i++)
            {
                beamElevation[i] = buffer.Read<float>();
            }
            for (; i < SUP_MAX_BEAM_COUNT; i++)
            {
                buffer.Read<float>();
            }
            for (i = 0; i < beamCount; i++)
            {
                beamAzimuth[i] = buffer.Read<float>();
            }
            for (; i< SUP_MAX_BEAM_COUNT; i++)
            {
                buffer.Read<float>();
            }
        }
    }
}
