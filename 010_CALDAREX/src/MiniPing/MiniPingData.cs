using CALDAREX.Collections;
using CALDAREX.Peldetro;


namespace CALDAREX.MiniPing
{
    /// <summary>
    /// A structured object for holding raw data, amplitude, sine and cosine.
    /// </summary>
    /// <remarks>
    /// Each array may be null if raw data is not available.
    /// </remarks>
    public struct MiniPingBeamData
    {
        /// <summary>
        /// Each array is null for a beam that is not in beamMask. Sine and cosine are also null
        /// when useSineCosine is off.
        /// </summary>
        public readonly	short[]	Amplitude;
        public readonly	short[]	Cosine;
        public readonly	short[]	Sine;

        public MiniPingBeamData(short[] Amplitude, short[] Cosine, short[] Sine)
        {
            this.Amplitude = Amplitude;
            this.Cosine = Cosine;
            this.Sine = Sine;
        }
    }

    /// <summary>
    /// A MiniPingData object represents the result of a single ping.
    /// </summary>
    /// <remarks>
    /// This includes both configuration as well as all data for each channel.
    /// </remarks>
    public class MiniPingData
    {
        uint pingId;
        MiniPingInfo3 info;
        MiniPingBeamData[] beamData;

        /// <summary>
        /// The ping id. This number should increase by one for each new ping.
        /// </summary>
        public uint PingId  { get { return pingId; } }

        /// <summary>
        /// The ping info that was used on this ping.
        /// </summary>
        public MiniPingInfo3 Info { get { return info; } }

        /// <summary>
        /// The ping data for all beams. Not all beams may contain data, and therefore the entries may be null. Also, on a particular beam, the array of sine and cosine may be null.
        /// </summary>
        public MiniPingBeamData[] BeamData { get { return beamData; } }

        /// <summary>
        /// Internal constructor that parses a buffer containing PELDETRO structure MINI_PING_DATA_PeldetroDef.
        /// </summary>
        /// <param name="buffer">A buffer containing MINI_PING_DATA_PeldetroDef.</param>
        /// <param name="info">Mini ping information that was in effect at the time this ping was taken.</param>
        internal MiniPingData(BinaryStreamBuffer buffer, MiniPingInfo3 info)
        {
            // The buffer starts with the uint ping id, then holds each enabled beam's data in beam
            // order.
            buffer.Rewind();
            pingId = buffer.Read<uint>();
            this.info = info;
            this.beamData= new MiniPingBeamData[info.beamInfo.Length];
            for (int i=0; i<beamData.Length; i++)
            {
                if ((info.cfg.beamMask & (1<<i)) != 0)
                {
                    short[] amp = null, sin = null, cos = null;
                    // Per beam the order is amplitude, then the two signed arrays. This must agree
                    // with ComputeTotalPingDataSize and the device.
                    amp = ReadArray(false, i, buffer);
                    if (info.cfg.useSineCosine)
                    {
                        sin = ReadArray(true, i, buffer);
                        cos = ReadArray(true, i, buffer);
                    }
                    beamData[i] = new MiniPingBeamData(amp, sin, cos);
                }
            } // for
        } // ctor

        private short[] ReadArray(bool signed, int beamIndex, BinaryStreamBuffer buffer)
        {
            int n = info.beamInfo[beamIndex].samplesPerPing;
            var scale = info.dataScale;

            // 8-bit values are multiplied by dataScale. With dataScale 2, byte 100 gives 200 and
            // sbyte -64 gives -128. 16-bit values are read unscaled.
            bool hasScale = !info.cfg.use16bitData;
            short[] retVal = new short[n];
            if (hasScale)
            {
                if (signed)
                {
                    sbyte[] temp = new sbyte[n];
                    buffer.ReadArray<sbyte>(temp, 0, n);
                    for (int j = 0; j < n; j++)
                        retVal[j] = (short)(temp[j] * scale);
                }
                else
                {
                    byte[] temp = new byte[n];
                    buffer.ReadArray<byte>(temp, 0, n);
                    for (int j = 0; j < n; j++)
                        retVal[j] = (short)(temp[j] * scale);
                }
            }
            else
                buffer.ReadArray<short>(retVal, 0, n);
            return retVal;
        }
    }
}
