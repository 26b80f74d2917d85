/*
 * Packs the description of one YDF field into a 16-bit word and holds fixed YDF limits. Each
 * property of Ydf6FieldFlags reads or writes its own bit range through GetBits and SetBits. The
 * implicit conversion gives back the raw word for storage.
 */
using CALDAREX.Collections;
using CALDAREX.Peldetro;

namespace CALDAREX.Ydf {
	struct Ydf6FieldFlags {
		ushort val;
		/// <summary>
		/// Shifts the field down to bit 0 and masks it to bitCount bits. For example, val 0x0250
		/// with start 4 and count 3 gives (0x25) &amp; 7 = 5.
		/// </summary>
		int GetBits(int startBit, int bitCount) {
			return (val >> startBit) & ((1 << bitCount) - 1);
		}
		/// <summary>
		/// Clears the field's bits first, then ORs in the new value, so bits outside the field are
		/// left as they were. Bits of newVal wider than the field are dropped by the mask.
		/// SetBits(4, 3, 9) stores 9 &amp; 7 = 1.
		/// </summary>
		void SetBits(int startBit, int bitCount, int newVal) {
			int mask = ((1 << bitCount) - 1) << startBit;
			val &= (ushort)~mask;
			val |= (ushort)(((newVal << startBit) & mask));
		}

		internal Ydf6FieldFlags(ushort val) {
			this.val = val;
		}
		/// <summary>
		/// Layout by bit: 0-3 data type, 4-6 LebWidth, 7 UsesBadData, 8 HasFieldCount, 9-15
		/// UnitIndex (0..127). The setters change only this struct value, so the result must be
		/// stored back.
		/// </summary>
		internal PeldetroDataType DataType { get { return (PeldetroDataType)(byte)(GetBits(0, 4)); } set { SetBits(0, 4, (byte)value); } }
		internal int LebWidth { get { return GetBits(4, 3); } set { SetBits(4, 3, value); } }
		internal bool UsesBadData { get { return GetBits(7, 1) != 0; } set { SetBits(7, 1, value ? 1 : 0); } }
		internal bool HasFieldCount { get { return GetBits(8, 1) != 0; } set { SetBits(8, 1, value ? 1 : 0); } }
		internal int UnitIndex { get { return GetBits(9, 7); } set { SetBits(9, 7, value); } }

		public static implicit operator ushort(Ydf6FieldFlags val) { return val.val; }

	}

	public class YdfConstants {
		public const int SifMarker = 0xE1;
		public const int YdfSetMarkerV6 = 0xE2;

		public const int SifVersion = 2;

		///// @brief The SIN that specifies an invalid SIN
		public const ushort InvalidSin = 0;
		///// @brief The minimum valid SIN
		public const ushort MinValidSin = 1;

		///// @brief The maximum valid SIN
		public const ushort MaxValidSin = 199;

		public const int Ydf_FieldInfo_Size = 44;

		public const int Ydf_SampleStructure_Size = 53;

		public const int Ydf_ChildTableControlRecord_Size = 10;

		public const int Ydf_ControlFrameStart = 200;
		public const int Ydf_MaxValidFrameCode = 204;
		public const uint Ydf_SubSampleFlag = 0x80;
		public const uint Ydf_ExternalSubSampleFlag = 0x40;
		public const int YdfSet_MaxUnitCount = 128;
		public const int YdfSet_MaxNameCount = 65535;

		public YdfConstants() {}
	}
}
