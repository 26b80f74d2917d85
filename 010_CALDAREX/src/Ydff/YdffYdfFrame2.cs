using System;
using CALDAREX.Ydf;

namespace CALDAREX.Ydff
{
	public class YdffYdfFrame2 : YdffItem
	{
		public YdffYdfFrame2(long fileOffset, ushort code, CALDAREX.Collections.ByteArrayView rawHeader, CALDAREX.Collections.ByteArrayView rawData)
			: base(fileOffset, YdffMarker.YdfFrame2, rawHeader, rawData)
		{
			this.code = code;
		}

		private ushort code;
		
		public ushort Code
		{
			get
			{
				return code;
			}
		}

		public override string ToString()
		{
			ushort _code = code;

			// Codes outside the frame code range are sample data
			string s;
			if (_code < YdfConstants.Ydf_ControlFrameStart  ||  _code > YdfConstants.Ydf_MaxValidFrameCode)
			{
				s = "Samples: sin=" + code.ToString();
			}
			else
			{
				s = ((YdfFrameCode)_code).ToString();
			}

			return String.Format("0x{0:X8}:{1} ({2}) data={3:N0}b", fileOffset, marker.ToString(), s, rawData == null ? 0 : rawData.Length);
		}

		/// <summary>
		/// Used internally to store the cached decoded sample data
		/// </summary>
		/// <value></value>
		internal CALDAREX.Collections.ByteArrayView DecodedSampleData
		{
			get; set;
		}
	}
}
