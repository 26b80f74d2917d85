/*
 * Holds the ping configuration sent with Prestart and parsed back from its acknowledgement. The
 * record is an 8-byte header followed by ten 16-byte beam slots and a reserved tail. Only the
 * first beamCount slots are kept; on reading the remaining slots are consumed and dropped, and on
 * writing they are filled.
 */
using CALDAREX.Collections;

namespace CALDAREX.MiniPing
{
    public class MiniPingConfig3
    {
        /// <summary>
        /// Bit i enables beam i; ComputeTotalPingDataSize and MiniPingData both test it.
        /// </summary>
        public ushort beamMask;
        public ushort f0divider;
        public bool flushTxBeforePing;
        public bool use16bitData;
        public bool useSineCosine;

        public MiniPingBeamConfig3[] beamConfiguration;

        public MiniPingConfig3(int beamCount)
        {
            this.beamMask = 65535;  // All Beams
            f0divider = 0;
            flushTxBeforePing = false;
            use16bitData = false;
            useSineCosine = false;
            this.beamConfiguration = new MiniPingBeamConfig3[beamCount];
            for (int i = 0; i < beamCount; i++)
            {
                beamConfiguration[i] = MiniPingBeamConfig3.Default();
            }
        }

        internal MiniPingConfig3(int beamCount, BinaryStreamBuffer buffer)
        {
            this.beamConfiguration = new MiniPingBeamConfig3[beamCount];

            // Header order is mask, divider, three flag bytes and one padding byte. After the beam
            // slots, 40 reserved bytes are skipped, so the buffer ends just past the
            // configuration.
            beamMask = buffer.Read<ushort>();
            f0divider = buffer.Read<ushort>();
            flushTxBeforePing = buffer.Read<byte>() != 0;
            use16bitData = buffer.Read<byte>() != 0;
            useSineCosine = buffer.Read<byte>() != 0;
            buffer.Skip(1);
            int i = 0;
            for(;i<beamCount; i++)
            {
                beamConfiguration[i] = new MiniPingBeamConfig3(buffer);
            }
            for(;i< MiniPingSysInfo.SUP_MAX_BEAM_COUNT; i++)
            {
                MiniPingBeamConfig3 unused = new MiniPingBeamConfig3(buffer);
            }
            buffer.Skip(40);
        }

        internal void WriteToBuffer(BinaryStreamBuffer buffer)
        {
            buffer.Write<ushort>(beamMask);
            buffer.Write<ushort>(f0divider);
            buffer.Write<byte>((byte)(flushTxBeforePing ? 1 : 0));
            buffer.Write<byte>((byte)(use16bitData ? 1 : 0));
            buffer.Write<byte>((byte)(useSineCosine ? 1 : 0));
            buffer.Write<byte>((byte)(0));

            int i = 0;
            while (i < beamConfiguration.Length)
            {
                this.beamConfiguration[i].WriteToBuffer(buffer);
                i++;
            }
            // Slots beyond the array are filled with copies of beam 0, so an array shorter than
            // ten needs at least one entry.
            while (i < MiniPingSysInfo.SUP_MAX_BEAM_COUNT)
            {
                this.beamConfiguration[0].WriteToBuffer(buffer);
                i++;
            }
            int unused = 0;
            // The reserved tail is written as 40 zero ints.
            while (unused < 40)
            {
                buffer.Write<int>(0);
                unused++;
            }
        }
    }
}
