/*
 * Fixed numbers of the YDF/YDR formats: a marker and version, the valid range of sample numbers,
 * record sizes in bytes, frame-code bounds and two flag bits.
 */
namespace CALDAREX.Ydf
{
	////////////////////////////////////////////////////////////////

	#region // YDF/YDR file format constants.

	// YDF/YDR constants
	public class YdfConstants
	{
		// YDF/YDR/YDI/YDL
		public const int SifMarker = 0xE1;
		public const int SifVersion = 2;

		// valid range for sample numbers
		public const ushort InvalidSin = 0;
		/// <summary>
		/// Valid sample numbers run from 1 to 199 inclusive, and 0 means no valid sample.
		/// </summary>
		public const ushort MinValidSin = 1;
		public const ushort MaxValidSin = 199;

		// internal constants
		public const int Ydf_FieldInfo_Size = 44;
		public const int Ydf_SampleStructure_Size = 53;
		public const int Ydf_ChildTableControlRecord_Size = 10;
		public const int Ydf_ControlFrameStart = 200;
		public const int Ydf_MaxValidFrameCode = 204;

		// internal flags
		public const uint Ydf_SubSampleFlag = 0x80;
		/// <summary>
		/// The two flags are separate bits, 0x80 and 0x40, so one value can carry both.
		/// </summary>
		public const uint Ydf_ExternalSubSampleFlag = 0x40;
	}

	#endregion
}
