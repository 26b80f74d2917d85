/*
 * Decodes one ping's streamed payload into per-beam sample arrays, using the layout and
 * configuration from the Prestart acknowledgement. The payload starts with the 4-byte ping id.
 * Then, for each beam whose mask bit is set, taken in index order, comes an amplitude array,
 * followed by a cosine array and a sine array when sine/cosine is enabled.
 */
using CALDAREX.Collections;

namespace CALDAREX.MiniPing
{
    /// <summary>
    /// Cosine and Sine stay null unless sine/cosine data was configured.
    /// </summary>
    public struct MiniPingBeamData
    {
        public readonly short[] Amplitude;
        public readonly short[] Cosine;
        public readonly short[] Sine;

        public MiniPingBeamData(short[] Amplitude, short[] Cosine, short[] Sine)
        {
            this.Amplitude = Amplitude;
            this.Cosine = Cosine;
            this.Sine = Sine;
        }
    }
    
    public class MiniPingData
    {
        private uint pingId;
        private MiniPingInfo3 info;
        private MiniPingBeamData[] beamData;

        public uint PingId { get { return pingId; } }
        public MiniPingInfo3 Info { get { return info; } }
        public MiniPingBeamData[] BeamData { get { return beamData; } }

        internal MiniPingData(BinaryStreamBuffer buffer, MiniPingInfo3 info)
        {
            buffer.Rewind();
            pingId = buffer.Read<uint>();
            this.info = info;
            this.beamData = new MiniPingBeamData[info.beamInfo.Length];

            for (int i = 0; i < this.beamData.Length; i++)
            {
                // A beam whose mask bit is clear keeps the default struct, so all three of its
                // arrays are null.
                if ((info.cfg.beamMask & ((uint)1 << i)) != 0)
                {
                    short[] amplitude = null;
                    short[] cosine = null;
                    short[] sine = null;
                    amplitude = ReadArray(false, i, buffer);
                    if (info.cfg.useSineCosine)
                    {
                        cosine = ReadArray(true, i, buffer);
                        sine = ReadArray(true, i, buffer);
                    }
                    beamData[i] = new MiniPingBeamData(amplitude, cosine, sine);
                }
            }
        }

        /// <summary>
        /// Reads samplesPerPing samples for the beam. In 16-bit mode the values are copied as they
        /// are. In 8-bit mode each byte is multiplied by dataScale, read unsigned for amplitude and
        /// signed for cosine and sine. With dataScale 16, an amplitude byte of 200 becomes 3200.
        /// </summary>
        internal short[] ReadArray(bool signed, int beamIndex, BinaryStreamBuffer buffer)
        {
            int samplesPerPing = info.beamInfo[beamIndex].samplesPerPing;
            ushort dataScale = info.dataScale;
            bool literalData = !info.cfg.use16bitData;
            short[] results = new short[samplesPerPing];
            if (literalData)
            {
                if (signed)
                {
                    sbyte[] data = new sbyte[samplesPerPing];
                    buffer.ReadArray(data, 0, samplesPerPing);
                    for (int k = 0; k < samplesPerPing; k++)
                    {
                        results[k] = (short)(data[k] * dataScale);
                    }
                }
                else
                {
                    byte[] data = new byte[samplesPerPing];
                    buffer.ReadArray(data, 0, samplesPerPing);
                    for (int k = 0; k < samplesPerPing; k++)
                    {
                        results[k] = (short)(data[k] * dataScale);
                    }
                }
            }
            else
            {
                buffer.ReadArray(results, 0, samplesPerPing);
            }
            return results;
        }
    }
}
