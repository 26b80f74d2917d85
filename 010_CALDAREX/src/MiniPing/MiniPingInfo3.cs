using System.Linq;

using CALDAREX;
using CALDAREX.Ycp;
using CALDAREX.Collections;


namespace CALDAREX.MiniPing
{
	/// <summary>
	/// Overall current system settings on a MiniPing. This is the info available
    /// after Prestart has been called. This is MiniPingInfo v3.0.
	/// </summary>
	/// <remarks>
    /// Valid data only available after Prestart.
	/// </remarks>
	public class MiniPingInfo3
	{
        /// <summary>
        /// The protocol version. Should be 3.
        /// </summary>
        public byte miniPingVersion;

        /// <summary>
        /// Divider for the local data.
        /// A device with local data scale of 2 uses the
        /// full range [-127,127].
        /// The value shown in the GUI is (128/localDataScale -1).
        /// DataScale (8 bit) [2..32]
        /// </summary>
        public ushort dataScale;
		public MiniPingBeamInfo3[] beamInfo;

        /// <summary>
        /// The config in this info entry. This config may be different from the one last given to MiniPingClient.Prestart (since the firmware may modify the config).
        /// </summary>
		public MiniPingConfig3 cfg;

        /// <summary>
        /// Parse this structure from a buffer containing response from MiniPing_Start.
        /// </summary>
        /// <param name="beamCount">The number of beams the MiniPing has.</param>
        /// <param name="buffer">The buffer to read the data from.</param>
        internal MiniPingInfo3(int beamCount, BinaryStreamBuffer buffer)
        {
            // The reply starts with the marker byte 0x23 and a version byte.
            buffer.Rewind();
            byte headerByte = buffer.Read<byte>();
            if (headerByte != MiniPingConstants.Sig0x23)
                throw new C4Exception(ErrorCode.MiniPing_InvalidData);
            this.miniPingVersion = buffer.Read<byte>();
            if (this.miniPingVersion != MiniPingConstants.CurrentVersion)
                throw new C4Exception(ErrorCode.MiniPing_UnsupportedVersion);

            this.dataScale = buffer.Read<ushort>();

            // Only beamCount entries are kept, but the reply always holds 10 slots. The rest are
            // read and discarded.
            this.beamInfo = new MiniPingBeamInfo3[beamCount];
            int i;
            for (i = 0; i < beamCount; i++)
                beamInfo[i] = new MiniPingBeamInfo3(buffer);
            for (; i < 10; i++)
                new MiniPingBeamInfo3(buffer);

            // The config follows the 10 beam entries in the same buffer, so this must be read
            // last.
            this.cfg = new MiniPingConfig3(beamCount, buffer);
        }
	}
}
