/*
 * Reads and writes the binary definition of a Peldetro type. ReadTypeDef and SaveTypeDef are
 * mirror recursions over arrays, structures and simple codes. CalculatePeldetroInfoSize predicts
 * the bytes SaveTypeDef will emit, split into a fixed-width info part and a names part, and
 * PeldetroTypeSet relies on that prediction to lay out its buffer. TypeName and DataSize index
 * descTable by normalized code, so the table's order defines the code values.
 */
using System;

using CALDAREX.Collections;

namespace CALDAREX.Peldetro
{
	internal static class PeldetroHelp
	{
		public static String TypeName( PeldetroDataType dataType )
		{
			int normalized = (int) dataType.Normalize();

			// Normalized codes 18 to 31 have no table entry and make the array access throw.
			return descTable[ normalized ].name;
		}

		public static UInt16 DataSize( PeldetroDataType type )
		{
			int normalized = (int) type.Normalize();

			return descTable[ normalized ].size;
		}

		/// <summary>
		/// The PELDETRO definitions this assembly carries are embedded as "C4.Peldetro." plus the
		/// file name.
		/// </summary>
		public static PeldetroTypeSet LoadPeldetroResource( string name )
		{
			return PeldetroV6ResourceCodec.Decode( new ByteArrayView( ResourceLoader.LoadBinaryResource( "C4.Peldetro." + name ) ) );
		}

		#region Encoding / Decoding
		public static PeldetroType ReadTypeDef( PeldetroBuffer buffer )
		{
			// The first byte is the code with any unit flags still set; the Is* checks below
			// normalize it.
			PeldetroDataType dataType = (PeldetroDataType) buffer.Read<byte>();

			if( dataType.IsArray() )
			{
				// The stored array size is skipped; only the element count and the recursive
				// element type are used.
				buffer.Read<UInt16>();
				UInt16 elementCount = buffer.Read<UInt16>();

				PeldetroType elementType = ReadTypeDef( buffer );

				return new PeldetroArrayType( elementType, elementCount );
			}

			if( dataType.IsStructure() )
			{
				UInt16 dataSize = buffer.Read<UInt16>();
				// The stored info size is skipped on read; SaveTypeDef writes it from
				// CalculatePeldetroInfoSize.
				buffer.Read<UInt16>();
				// One byte, matching the 255-member limit in PeldetroStructureType's constructor.
				byte memberCount = buffer.Read<byte>();

				string typeName = buffer.ReadName();
				string aliasName = buffer.ReadName();

				PeldetroMemberDef[] members = new PeldetroMemberDef[ memberCount ];

				// Offsets are the running sum of member sizes. For example, a Word member then a
				// DWord member give offsets 0 and 2 and a total of 6, which must equal the stored
				// data size.
				UInt16 offset = 0;
				for( int i = 0; i < memberCount; i++ )
				{
					string memberName = buffer.ReadName();
					PeldetroType type = ReadTypeDef( buffer );

					members[ i ] = new PeldetroMemberDef( memberName, type, offset );

					offset += type.DataSize;
				}

				if( offset != dataSize )
					throw new C4Exception( ErrorCode.Peldetro_DataSizeMismatch );

				return new PeldetroStructureType( typeName, aliasName, members );
			}

			// The table size serves simple codes; a fixed string replaces it with its stored
			// length.
			UInt16 size = DataSize( dataType );
			string unit = "";
			float multiplier = 1.0f;

			if( dataType.IsFixedString() )
				size = buffer.Read<UInt16>();

			// Unit fields are never read for a fixed string, matching SaveTypeDef, which returns
			// right after the length.
			if( !dataType.IsFixedString() && dataType.HasUnit() )
				unit = buffer.ReadName();

			if( !dataType.IsFixedString() && dataType.HasUnitMultiplier() )
				multiplier = buffer.Read<float>();

			return new PeldetroType( dataType, unit, multiplier, size );
		}

		public static void SaveTypeDef( PeldetroType type, PeldetroBuffer buffer )
		{
			PeldetroDataType dataType = type.DataType;

			if( dataType.IsArray() )
			{
				buffer.Write( (byte) dataType );

				PeldetroArrayType arrayType = (PeldetroArrayType) type;

				// The reader skips this size and keeps only the element count.
				buffer.Write( type.DataSize );
				buffer.Write( arrayType.ElementCount );
				SaveTypeDef( arrayType.ElementType, buffer );
			}
			else if( dataType.IsStructure() )
			{
				buffer.Write( (byte) dataType );

				PeldetroStructureType structType = (PeldetroStructureType) type;

				buffer.Write( structType.DataSize );

				int peldetroInfoSize = 0;
				int peldetroNamesSize = 0;
				CalculatePeldetroInfoSize( structType, ref peldetroInfoSize, ref peldetroNamesSize );

				// Only the info part is written; the names size computed alongside it is not
				// stored.
				buffer.Write( (UInt16)peldetroInfoSize );

				PeldetroMemberDef[] members = structType.Members;
				buffer.Write( (byte) members.Length );

				buffer.WriteName( structType.TypeName );
				buffer.WriteName( structType.AliasName );

				for( int i = 0; i < members.Length; i++ )
				{
					PeldetroMemberDef memDef = members[ i ];
					buffer.WriteName( memDef.Name );
					SaveTypeDef( memDef.MemberType, buffer );
				}
			}
			else
			{
				string unitName = type.UnitName;
				float peldetroMult = type.UnitMultiplier;

				// The flags come from the type's current values: a null or empty unit sets no
				// 0x20, and a multiplier of exactly 1.0 sets no 0x40.
				if( ( unitName != null ) && unitName.Length > 0 )
					dataType = (PeldetroDataType) ( (byte) dataType | 0x20 );

				if( peldetroMult != 1.0f )
					dataType = (PeldetroDataType) ( (byte) dataType | 0x40 );

				buffer.Write( (byte) dataType );

				// A fixed string stops after its length, so no unit or multiplier is ever written
				// for it.
				if( dataType.IsFixedString() )
				{
					buffer.Write( type.DataSize );
					return;
				}

				if( dataType.HasUnit() )
					buffer.WriteName( unitName );

				if( dataType.HasUnitMultiplier() )
					buffer.Write( peldetroMult );
			}
		}

		/// <summary>
		/// Adds into the two ref counters rather than setting them, so callers start both at zero.
		/// For example, a structure "Pos" with alias "P" and one unflagged Word member "x" gives
		/// info 10+2+1 = 13 and names (3+2)+(1+2)+(1+2) = 11.
		/// </summary>
		public static void CalculatePeldetroInfoSize( PeldetroType type, ref int peldetroInfoSize, ref int peldetroNamesSize )
		{
			PeldetroDataType dataType = type.DataType;

			if( dataType.IsStructure() )
			{
				PeldetroStructureType structType = (PeldetroStructureType) type;

				peldetroInfoSize += sizeof( byte ) + sizeof( UInt16 ) + sizeof( UInt16 ) + sizeof( byte ) + sizeof( UInt16 ) + sizeof( UInt16 );
				// add size for names
				peldetroNamesSize += ( structType.TypeName.Length + sizeof( UInt16 ) ) + ( structType.AliasName.Length + sizeof( UInt16 ) );
				foreach( PeldetroMemberDef member in structType.Members )
				{
					peldetroInfoSize += sizeof( UInt16 );
					peldetroNamesSize += ( member.Name.Length + sizeof( UInt16 ) );

					CalculatePeldetroInfoSize( member.MemberType, ref peldetroInfoSize, ref peldetroNamesSize );
				}
			}
			else if( dataType.IsArray() )
			{
				// Code byte plus two 16-bit fields, 5 bytes, then the element type is added
				// recursively.
				peldetroInfoSize += sizeof( byte ) + sizeof( UInt16 ) + sizeof( UInt16 );

				PeldetroArrayType arrayType = (PeldetroArrayType) type;
				CalculatePeldetroInfoSize( arrayType.ElementType, ref peldetroInfoSize, ref peldetroNamesSize );
			}
			else
			{
				string unit = type.UnitName;
				int unitNameLength = ( unit == null ) ? 0 : unit.Length;
				if( unitNameLength > 0 )
				{
					peldetroInfoSize += sizeof( UInt16 );
					// A unit "mm" adds 2 info bytes and 1+2+1 = 4 name bytes.
					peldetroNamesSize += ( sizeof( byte ) + unitNameLength + 1 );
				}

				// The multiplier is counted only for numeric codes.
				if( dataType.IsNumeric() && ( type.UnitMultiplier != 1.0 ) )
				{
					peldetroInfoSize += sizeof( float );
				}

				peldetroInfoSize += sizeof( byte );

				if( dataType.IsFixedString() )
				{
					peldetroInfoSize += sizeof( UInt16 );
				}
			}
		}
		#endregion

		struct TypeDesc
		{
			public string name;
			public string cname;
			public Byte size;
		}

		/// <summary>
		/// Entry i describes normalized code i; size is in bytes and is 0 where the length varies.
		/// </summary>
		static TypeDesc[] descTable = new TypeDesc[] {
			new TypeDesc(){ name = "NoData",       cname = null,      size = 0 },		// NoData
			new TypeDesc(){ name = "String",       cname = null,      size = 0 },		// String
			new TypeDesc(){ name = "FixedString",  cname = null,      size = 0 },		// FixedString

			new TypeDesc(){ name = "Char",         cname = "char",    size = 1 },		// Char
			new TypeDesc(){ name = "Byte",         cname = "BYTE",    size = 1 },		// Byte
			new TypeDesc(){ name = "Short",        cname = "short",   size = 2 },		// Short
			new TypeDesc(){ name = "Word",         cname = "WORD",    size = 2 },		// Word
			new TypeDesc(){ name = "Long",         cname = "long",    size = 4 },		// Long
			new TypeDesc(){ name = "Dword",        cname = "DWORD",   size = 4 },		// Dword
			new TypeDesc(){ name = "Int64",        cname = "LONGLONG", size = 8 },		// Int64
			new TypeDesc(){ name = "Qword",        cname = "ULONGLONG", size = 8 },		// Qword
			new TypeDesc(){ name = "Float",        cname = "float",   size = 4 },		// Float
			new TypeDesc(){ name = "Double",       cname = "double",  size = 8 },		// Double
			new TypeDesc(){ name = "Time64",       cname = "Time64",  size = 8 },		// Time64

			new TypeDesc(){ name = "PeldetroInfo",      cname = null,      size = 0 },		// PeldetroInfo
			new TypeDesc(){ name = "CustomData",   cname = null,      size = 0 },		// CustomData
			new TypeDesc(){ name = "Array",        cname = null,      size = 0 },		// Array
			new TypeDesc(){ name = "Structure",    cname = null,      size = 0 },		// Structure
		};
	}
}
