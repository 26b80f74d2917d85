using System;
using CALDAREX.Collections;

namespace CALDAREX.Ydff
{
	/// <summary>
	/// PELDETRO structure definition is part of the binary transfer protocol and
	/// defines a user data structure of the sonde. PELDETRO structure
	/// definitions are used for communicate user data types of external
	/// sensors to the logger.
	/// This item can only occur in logger files. Default user data structure
	/// definition with typeId=0 is always written as first data item in a logger file.
	/// All subsequent user data structure definitions with typeId values 0x9000 to 0xEFFF
	/// are used to define unique user data structures that can occur in a logger file.
	/// Up to 4096 different structures are supported per logger file.
	/// </summary>
	public class YdffPeldetroStructureDef : YdffItem
	{
		private ushort type;

		// Internal constructor
		internal YdffPeldetroStructureDef(long fileOffset, ushort type, ByteArrayView rawHeader, ByteArrayView rawData)
			: base(fileOffset, YdffMarker.PeldetroStructureDef, rawHeader, rawData)
		{
			this.type = type;
		}

		/// <summary>
		/// Returns the parameter typeId of the PELDETRO structure.
		/// TypeId values from 0x9000 to 0xEFFF are used to uniquely identify serial
		/// communication data structures. However these typeIds are only unique to
		/// the instrument on which they were collected. TypeIds must be used in
		/// relation to the instrumentFamily StartSection item that occurs earlier in
		/// the data file.
		/// TypeId 0 of the sonde family is always reserved for the
		/// default TypeId 0 user data structure defined in the PELDETRO protocol version 2.0.
		/// Any unused bits in typeId space are to be written as zero.
		/// </summary>
		public ushort Type
		{
			get
			{
				return type;
			}
		}
	}
}
