using System.Linq;
using CALDAREX;
using CALDAREX.Collections;
using CALDAREX.Ydf;


namespace CALDAREX.MiniPing
{
	/// <summary>
	/// Beam information specific to a MiniPing ping. A ping may have different information
	/// depending on its configuration.
	/// </summary>
	public struct MiniPingBeamInfo3
	{
		public ushort samplesPerPing;
        public float rangeOffsetM; // Time offset in m for first sample value (range from beam to first valid sample).
        public float rangeScaleM;  // The rangeInM between each sample point (range from one sample to next).
        public float countsToDbScale; // The scale that should be used when converting internal measure to dB.
        public float countsToDbOffset; // The offset that should be used when converting internal measure to dB.

        /// <summary>
        /// Reads BeamInfo from a buffer.
        /// </summary>
        /// <param name="buffer">The buffer to read from.</param>
        public MiniPingBeamInfo3(BinaryStreamBuffer buffer)
        {
            // Each beam entry is 24 bytes: a ushort sample count, 2 skipped bytes, four floats,
            // then 4 more skipped bytes. The reads must stay in this order.
            this.samplesPerPing = buffer.Read<ushort>();
            buffer.Skip(2);
            this.rangeOffsetM = buffer.Read<float>();
            this.rangeScaleM = buffer.Read<float>();
            this.countsToDbScale = buffer.Read<float>();
            this.countsToDbOffset = buffer.Read<float>();
            // Skipping the trailing bytes leaves the buffer at the start of the next beam entry,
            // or at the data that follows the last one.
            buffer.Skip(4);
        }
	}
}
