using System;
using CALDAREX.Collections;

namespace CALDAREX.MiniPing {

/// <summary>
/// A structure containing the data for a single beam of a ping (Amplitude in uint16, Cosine and Sine in int16).
/// </summary>
public struct MiniPingBeamData
{
	/// <summary>The echo amplitude data as uint16.</summary>
	public readonly short [] Amplitude;
	/// <summary>The amplitude-weighted cosine of the echo phase.</summary>
	public readonly short [] Cosine;
	/// <summary>The amplitude-weighted sine of the echo phase.</summary>
	public readonly short [] Sine;

	public MiniPingBeamData (short [] Amplitude, short [] Cosine, short [] Sine)
	{
		this.Amplitude = Amplitude;
		this.Cosine = Cosine;
		this.Sine = Sine;
	}
}

/// <summary>Contains the ping ID, Ping Info, and Beam data for a single ping.</summary>
public class MiniPingData {
	uint pingId;
	MiniPingInfo3 info;
	MiniPingBeamData [] beamData;

	/// <summary>Returns the ping id.</summary>
	public uint PingId {
		get { return pingId; }
	}

	/// <summary>Returns the ping info structure.</summary>
	public MiniPingInfo3 Info {
		get { return info; }
	}

	/// <summary>The beams.</summary>
	public MiniPingBeamData [] BeamData {
		get { return beamData; }
	}

	/// <summary>
	/// The ping id comes first in the buffer, then for each enabled beam in index order its
	/// amplitude, followed by cosine and sine only when sine/cosine data is on.
	/// </summary>
	internal MiniPingData (BinaryStreamBuffer buffer, MiniPingInfo3 info) {
		buffer.Rewind ();
		pingId = buffer.Read<UInt32> ();

		this.info = info;

		beamData = new MiniPingBeamData [info.beamInfo.Length];
		for (int i = 0; i < beamData.Length; ++i) {
			// Beams whose bit is clear in beamMask are not in the buffer and stay as default
			// entries with null arrays.
			if ((info.cfg.beamMask & (1 << i)) != 0) {

				short [] Amplitude = null;
				short [] Cosine = null;
				short [] Sine = null;

				Amplitude = ReadArray (false, i, buffer);

				if (info.cfg.useSineCosine) {
					Cosine = ReadArray (true, i, buffer);
					Sine = ReadArray (true, i, buffer);
				}

				beamData [i] = new MiniPingBeamData (Amplitude, Cosine, Sine);
			}
		}
	}

	internal short [] ReadArray (bool signed, int beamIndex, BinaryStreamBuffer buffer) {
		
		int samples = info.beamInfo [beamIndex].samplesPerPing;

		ushort scale = info.dataScale;

		bool isUInt8 = !info.cfg.use16bitData;

		short [] dest = new short [samples];

		// 8-bit samples are widened and multiplied by dataScale; 16-bit samples are read as they
		// are, unscaled.
		if (isUInt8) {

			if (signed) {
				sbyte [] tmpArr = new sbyte [samples];
				buffer.ReadArray<sbyte> (tmpArr, 0, samples);

				for (int i = 0; i < samples; ++i) {
					// The product is truncated to 16 bits, so large 8-bit values times the scale
					// can wrap.
					dest [i] = (short)(tmpArr [i] * scale);
				}
			}
			else {
				byte [] tmpArr = new byte [samples];
				buffer.ReadArray<byte> (tmpArr, 0, samples);
				
				for (int i = 0; i < samples; ++i) {
					dest [i] = (short)(tmpArr [i] * scale);
				}
			}
		}
		else {
			buffer.ReadArray<short> (dest, 0, samples);
		}
		return dest;
	}
}

}
