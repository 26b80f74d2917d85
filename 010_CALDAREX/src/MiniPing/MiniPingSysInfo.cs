using System;

using CALDAREX.Peldetro;
using CALDAREX.Ycp;
using CALDAREX.Collections;
using CALDAREX.Processing;


namespace CALDAREX.MiniPing
{
    /// <summary>
    /// This class contains fix system information about a MiniPing device.
    /// <remarks>
    /// No need to re-parse this every time.
    /// This is version 3.0
    /// </remarks>
    /// </summary>
	public class MiniPingSysInfo
	{
        public readonly byte miniPingVersion;

        /// <summary>
        /// Number of beams supported by this device.
        /// </summary>
        public readonly byte beamCount;

        /// <summary>
        /// System orientation bit field.
        /// 0000VVHH
        /// VV=n/a(except dschg) HH=normal, 180, flip-up, flip-down
        /// </summary>
        public readonly byte systemOrientation;

        /// <summary>
        /// ampMaxVal is 10dB compare to one full scale (8-bit amp).
        /// The range is 0-127    : (+1 - +127 => --> (10.0 * log(127)/log(2))=66.383dB
        /// </summary>
        public readonly short ampMaxVal;

        /// <summary>
        /// csMaxVal is 10dB compare one full scale (8-bit I/Q).
        /// The range is +/-64
        /// </summary>
        public readonly short csMaxVal;

        /// <summary>
        /// Frequency in KHz for each beam.
        /// </summary>
		public readonly ushort[] frequencyInKhz;

        /// <summary>
        /// Elevation in rad for each beam.
        /// </summary>
		public readonly float[] beamElevation;

        /// <summary>
        /// Azimuth in rad for each beam.
        /// </summary>
		public readonly float[] beamAzimuth;

        /// <summary>
        /// Create an object by parsing contents of a YCP packet.
        /// </summary>
        /// <param name="packet">YCP packet with data of type MINI_PING_SYSINFO_PeldetroDef.</param>
		internal MiniPingSysInfo(YcpPacket packet)
		{
            // Layout: the 0x23 marker, version, beamCount, orientation, two shorts, then three
            // arrays (frequency, elevation, azimuth) of 10 fixed slots each.
            BinaryStreamBuffer buffer = packet.Data;
            buffer.Rewind();

            byte b = buffer.Read<byte>();
            if (b != MiniPingConstants.Sig0x23)
                throw new C4Exception(ErrorCode.MiniPing_InvalidData);
            this.miniPingVersion = buffer.Read<byte>();
            if (this.miniPingVersion != MiniPingConstants.CurrentVersion)
                throw new C4Exception(ErrorCode.MiniPing_UnsupportedVersion);

            this.beamCount= buffer.Read<byte>();
            this.systemOrientation = buffer.Read<byte>();

			this.ampMaxVal = buffer.Read<short>();
            this.csMaxVal = buffer.Read<short>();

            // Arrays are sized by beamCount. The trailing loops below consume the unused of the 10
            // slots so the next array starts in the right place.
            this.frequencyInKhz = new ushort[this.beamCount];
            this.beamElevation = new float[this.beamCount];
            this.beamAzimuth = new float[this.beamCount];

            int i;
            for (i = 0; i < this.beamCount; i++)
                frequencyInKhz[i] = buffer.Read<ushort>();
            for (; i < 10; i++)
                buffer.Read<ushort>();

            for (i = 0; i < this.beamCount; i++)
                beamElevation[i] = buffer.Read<float>();
            for (; i < 10; i++)
                buffer.Read<float>();

            for (i = 0; i < this.beamCount; i++)
                beamAzimuth[i] = buffer.Read<float>();
            for (; i < 10; i++)
                buffer.Read<float>();

		}

        /// <summary>
        /// Beams are numbered from 1 here, and angles are converted from radians to degrees.
        /// </summary>
        public override string ToString()
        {
            string s = String.Format(
                "MiniPing v{0} beams={1} orientation={2} amp=(0:{3}) sin/cos=(-{4}:+{5})",
                miniPingVersion, beamCount, systemOrientation, ampMaxVal, csMaxVal, csMaxVal);
            for (int i=0; i<beamCount; i++)
            {
                float az = CoordinateSystems.RadToDeg(beamAzimuth[i]);
                float el = CoordinateSystems.RadToDeg(beamElevation[i]);
                s+= String.Format(
                    "\n  Beam {0}: {1} KHz  azimuth={2:N2} elevation={3:N2}",
                    i + 1, frequencyInKhz[i], az, el);
            }
            return s;
        }


	}
}
