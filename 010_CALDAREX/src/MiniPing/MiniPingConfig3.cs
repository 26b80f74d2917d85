/*
 * Holds a ping configuration: a mask of enabled beams, global flags and one entry per beam. It can
 * write itself into the layout that Prestart sends and read the same layout back from the server's
 * info response. Both directions always cover ten beam slots and then a trailing reserved area,
 * whatever the device's beam count.
 */
using System.Linq;

using CALDAREX.Collections;
using CALDAREX.Peldetro;
using CALDAREX.Ycp;


namespace CALDAREX.MiniPing
{
	public class MiniPingConfig3
	{
		/// <summary>
		/// Bit i set means beam i is active; the client sizes incoming data, and the parser reads
		/// beams, only for set bits.
		/// </summary>
		public ushort	beamMask;
		public ushort	f0divider;
        public bool     receiverAttenuation;
        public bool     flushTxBeforePing;
        public bool     use16bitData;
        public bool     useSineCosine;

        public MiniPingBeamConfig3[] beamConfiguration;
        

		#region Lifecycle
		public MiniPingConfig3(int beamCount)
		{
			this.beamMask = 0;

			this.f0divider = 0;
            this.flushTxBeforePing = false;
            use16bitData = false;
            useSineCosine = false;

            this.beamConfiguration= new MiniPingBeamConfig3[beamCount];
            // By default every beam is enabled; for example, a beamCount of 3 gives a mask of
            // 0b111, which is 7.
            for (int i=0; i<beamCount; i++)
			{
                beamConfiguration[i] = MiniPingBeamConfig3.Default();
                this.beamMask |= (ushort)(1<<i);
			}
		}

        /// <summary>
        /// Instantiate from a ping server response of type MiniPingConfig.
        /// </summary>
        /// <param name="beamCount">The number of beams in the MiniPing device.</param>
        /// <param name="buffer">The buffer containing the data to instantiate this class.</param>
        internal MiniPingConfig3(int beamCount, BinaryStreamBuffer buffer)
        {
            beamConfiguration = new MiniPingBeamConfig3[beamCount];

            beamMask = buffer.Read<ushort>();
            f0divider = buffer.Read<ushort>();
            flushTxBeforePing = buffer.Read<byte>() != 0;
            use16bitData = buffer.Read<byte>() != 0;
            useSineCosine = buffer.Read<byte>() != 0;
            // Padding byte, matching the zero byte that WriteToBuffer writes after the three
            // flags.
            buffer.Skip(1);

            int i;
            for (i = 0; i < beamCount; i++)
                beamConfiguration[i] = new MiniPingBeamConfig3(buffer);
            // Slots past beamCount are parsed and thrown away, so that the reader stays aligned
            // with the fixed ten-slot layout.
            for (; i < 10; i++)
                new MiniPingBeamConfig3(buffer);

            buffer.Skip(40);
        }

		#endregion

		/// <summary>
		/// Writes this object to a buffer in MiniPingConfig format.
		/// </summary>
		/// <param name="buffer">The buffer to write.</param>
		internal void WriteToBuffer(BinaryStreamBuffer buffer)
		{
			buffer.Write(beamMask);

			buffer.Write(f0divider);
            buffer.Write((byte)(flushTxBeforePing ? 1 : 0));
			buffer.Write((byte)(use16bitData ? 1 : 0));
			buffer.Write((byte)(useSineCosine ? 1 : 0));
			buffer.Write((byte)0);

			int count = this.beamConfiguration.Length;
            int i;
			// The remaining slots up to ten are filled with copies of beam 0's entry, so at least
			// one beam configuration must exist.
			for (i=0; i<count; i++)
				beamConfiguration[i].WriteToBuffer(buffer);
            // Add dummy configurations
            for (; i < 10; i++)
                beamConfiguration[0].WriteToBuffer(buffer);

			for (i=0; i<40; i++)
				buffer.Write((int)0);
		}
    }
}
