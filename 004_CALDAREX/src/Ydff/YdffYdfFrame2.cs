/*
 * Item types for YDF frames and Peldetro structure definitions. YdffYdfFrame2 stores a frame code,
 * and its ToString names control-frame codes through the YdfFrameCode enum while showing any other
 * code as a sample number. YdffPeldetroStructureDef stores the type word taken from its header.
 */
namespace CALDAREX.Ydff
{
	using System;

	using CALDAREX.Collections;
	using CALDAREX.Ydf;

	////////////////////////////////////////////////////////////////

	internal class YdffYdfFrame2 : YdffItem
	{
		private ushort code;

		public YdffYdfFrame2(long fileOffset, ushort code, ByteArrayView rawHeader, ByteArrayView rawData)
			: base(fileOffset, YdffMarker.YdfFrame2, rawHeader, rawData)
		{
			this.code = code;
		}

		public ushort Code
		{
			get { return this.code; }
		}

		public override string ToString()
		{
			ushort displayCode = code;
			string strCode;

			// A code outside the control-frame range is a sample number, so code 5 is shown as
			// "Samples: sin=5".
			if (displayCode < (int)YdfFrameCode.ControlFrame
				|| displayCode > (int)YdfFrameCode.MaxControlFrame)
			{
				displayCode = (ushort)YdfFrameCode.Samples;
				strCode = "Samples: sin=" + code.ToString();
			}
			else
			{
				strCode = ((YdfFrameCode)displayCode).ToString();
			}

			return String.Format("0x{0:X8}:{1} ({2}) data={3:N0}b",
				fileOffset, this.marker.ToString(), strCode,
				(this.rawData == null) ? 0 : this.rawData.Length);
		}
	}
	
	////////////////////////////////////////////////////////////////

	#region // 10.0 support

	public class YdffPeldetroStructureDef : YdffItem
	{
		private ushort type;

		public YdffPeldetroStructureDef(long fileOffset, ushort type, ByteArrayView rawHeader, ByteArrayView rawData)
			: base(fileOffset, YdffMarker.HeaderItem, rawHeader, rawData)
		{
			this.type = type;
		}

		public ushort Type
		{
			get { return this.type; }
		}
	}

	#endregion
}
