/*
 * Ping settings for one HW3 device: a beam mask, a frequency divider, three flags and a
 * configuration per beam. The binary layout is two ushorts, three flag bytes, a pad byte, exactly
 * ten beam records and then a reserved block. The buffer constructor reads this layout but keeps
 * only the first beamCount beams. WriteToBuffer produces the same layout.
 */
using CALDAREX.Collections;

namespace CALDAREX.MiniPing
{
    /// <summary>
    /// Ping configuration for HW3.
    /// </summary>
    public class MiniPingConfig3
    {
        public ushort beamMask;
        public ushort f0divider;
        public bool flushTxBeforePing;
        public bool use16bitData;
        public bool useSineCosine;
        

        public MiniPingBeamConfig3[] beamConfiguration;
        
        /// <summary>
        /// Defaults are all 16 mask bits set, a divider of 0, every flag off, and each beam taken
        /// from MiniPingBeamConfig3.Default.
        /// </summary>
        public MiniPingConfig3(int beamCount)
        {
            beamMask = 0xFFFF;
            f0divider = 0;
            flushTxBeforePing = false;
            use16bitData = false;
            useSineCosine = false;

            beamConfiguration = new MiniPingBeamConfig3[beamCount];
            for (int i = 0; i < beamCount; i++)
            {
                beamConfiguration[i] = MiniPingBeamConfig3.Default();
            }
        }

        internal MiniPingConfig3(int beamCount, BinaryStreamBuffer buffer)
        {
            beamConfiguration = new MiniPingBeamConfig3[beamCount];
            beamMask = buffer.Read<ushort>();
            f0divider = buffer.Read<ushort>();
            flushTxBeforePing = buffer.Read<byte>() != 0;
            use16bitData = buffer.Read<byte>() != 0;
            useSineCosine = buffer.Read<byte>() != 0;
            buffer.Skip(1);

            int i=0;
            for (; i < beamCount; i++)
            {
                beamConfiguration[i] = new MiniPingBeamConfig3(buffer);
            }
            // Beam records after beamCount, up to the tenth, are still parsed but thrown away, so
            // the buffer position moves past the whole ten-record block.
            for (; i < 10; i++)
            {
                new MiniPingBeamConfig3(buffer);
            }

            buffer.Skip(40);
        }

        internal void WriteToBuffer(BinaryStreamBuffer buffer)
        {
            buffer.Write(beamMask);
            buffer.Write(f0divider);
            buffer.Write((byte) (flushTxBeforePing? 1: 0));
            buffer.Write((byte) (use16bitData? 1 : 0));
            buffer.Write((byte) (useSineCosine ? 1 : 0));
            buffer.Write((byte) 0);
            //note: the beam configuration is always sent for 10 beams.
            int beamCount = beamConfiguration.Length;
            int i = 0;
            for (; i < beamCount; i++)
            {
                beamConfiguration[i].WriteToBuffer(buffer);
            }
            // Unused beam slots are filled with copies of beam 0, so at least one beam must be
            // configured.
            for (; i < 10; i++)
            {
                beamConfiguration[0].WriteToBuffer(buffer);
            }
            // The reserved block is written as 40 zero ints.
            for (i = 0; i < 40; i++)
            {
                buffer.Write((int)0);
            }
        }
    }
}
