/*
 * Maps Peldetro data type codes to display names, C type names and fixed byte sizes through a
 * static table, and reads and writes binary type definitions. ReadTypeDef and SaveTypeDef are
 * recursive counterparts. Array definitions nest their element type, structure definitions nest a
 * name and type per member, and plain types carry optional unit and multiplier fields.
 * CalculatePeldetroInfoSize walks the same tree to total the definition bytes that SaveTypeDef
 * writes as a structure's info size.
 */
using System;
using CALDAREX.Collections;

namespace CALDAREX.Peldetro {


/**************************************************
******* PELDETRO Classes - Static Methods
**************************************************/

public static class PeldetroHelp
{
	/// <summary>
	/// Describes one data type; the table index is the normalized PeldetroDataType value, so the entry
	/// order must match the enumeration.
	/// </summary>
	private struct TypeDesc {	// Private to PeldetroHelp
		internal string name;
		internal string cname;
		internal byte size;
	}

	/// <summary>
	/// Filled once by the static constructor; entries with size 0 have no fixed byte size given by
	/// the type code alone.
	/// </summary>
	private static TypeDesc[] descTable;

	static PeldetroHelp ()
	{
		descTable = new TypeDesc[] {
			new TypeDesc { name = "NoData", cname = null, size = 0 },
			new TypeDesc { name = "String", cname = null, size = 0 },
			new TypeDesc { name = "FixedString", cname = null, size = 0 },
			new TypeDesc { name = "Char", cname = "char", size = 1 },
			new TypeDesc { name = "Byte", cname = "BYTE", size = 1 },
			new TypeDesc { name = "Short", cname = "short", size = 2 },
			new TypeDesc { name = "Word", cname = "WORD", size = 2 },
			new TypeDesc { name = "Long", cname = "long", size = 4 },
			new TypeDesc { name = "Dword", cname = "DWORD", size = 4 },
			new TypeDesc { name = "Int64", cname = "LONGLONG", size = 8 },
			new TypeDesc { name = "Qword", cname = "ULONGLONG", size = 8 },
			new TypeDesc { name = "Float", cname = "float", size = 4 },
			new TypeDesc { name = "Double", cname = "double", size = 8 },
			new TypeDesc { name = "Time64", cname = "Time64", size = 8 },
			new TypeDesc { name = "PeldetroInfo", cname = null, size = 0 },
			new TypeDesc { name = "CustomData", cname = null, size = 0 },
			new TypeDesc { name = "Array", cname = null, size = 0 },
			new TypeDesc { name = "Structure", cname = null, size = 0 }
		};
	}

	public static string TypeName (PeldetroDataType dataType)
	{
		int typeI = (byte)PeldetroDataType_Help.Normalize (dataType);
		return descTable [typeI].name;
	}

	/// <summary>
	/// Returns 0 for strings, arrays, structures and the other zero-size table entries; ReadTypeDef
	/// replaces the value for fixed strings.
	/// </summary>
	public static ushort DataSize (PeldetroDataType type)
	{
		int typeI = (byte)PeldetroDataType_Help.Normalize (type);
		return descTable [typeI].size;
	}

	/// <summary>
	/// Reads one type definition from the buffer's current position and leaves the position just
	/// past it, recursing for array elements and structure members.
	/// </summary>
	public static PeldetroType ReadTypeDef (PeldetroBuffer buffer)
	{
		PeldetroDataType dataType = (PeldetroDataType)buffer.Read<byte> ();
		if (PeldetroDataType_Help.IsArray (dataType)) {
			// Array layout: type byte, a size that is skipped, the element count, then the
			// element's own type definition.
			buffer.Read<ushort> ();		// ignore size field.
			ushort elementCount = buffer.Read<ushort> ();
			PeldetroType elementType = ReadTypeDef (buffer);
			return new PeldetroArrayType (elementType, elementCount);

		}
		if (PeldetroDataType_Help.IsStructure (dataType)) {
			// Structure layout: type byte, data size, info size (skipped), member count, type
			// name, alias name, then a name and type definition per member.
			ushort dataSize = buffer.Read<ushort> ();
			buffer.Read<ushort> ();		// ignore infoSize field. 
			byte memberCount = buffer.Read<byte> ();
			string typeName = buffer.ReadName ();
			string aliasName = buffer.ReadName ();
			PeldetroMemberDef[] members = new PeldetroMemberDef[memberCount];
			// Member offsets are packed with no padding. If two members report sizes 2 and 4,
			// their offsets are 0 and 2, and the declared dataSize must be 6; otherwise a
			// DataSizeMismatch C4Exception is thrown.
			ushort currentMemberDataOffset = 0;
			for (int i = 0; i < memberCount; i++) {
				string name = buffer.ReadName ();
				PeldetroType memberType = ReadTypeDef (buffer);
				members [i] = new PeldetroMemberDef (name, memberType, currentMemberDataOffset);
				currentMemberDataOffset += memberType.DataSize;
			}
			if (currentMemberDataOffset != dataSize)
				throw new C4Exception (ErrorCode.Peldetro_DataSizeMismatch);
			return new PeldetroStructureType (typeName, aliasName, members);
		}
		// Plain Gruntz
		ushort yds = DataSize (dataType);
		string unitName = "";
		float unitMultiplier = 1;
		if (PeldetroDataType_Help.IsFixedString (dataType)) {
			yds = buffer.Read<ushort> ();
		}
		if (!PeldetroDataType_Help.IsFixedString (dataType) && PeldetroDataType_Help.HasUnit (dataType)) {
			unitName = buffer.ReadName ();
		}
		if (!PeldetroDataType_Help.IsFixedString (dataType) && PeldetroDataType_Help.HasUnitMultiplier (dataType)) {
			unitMultiplier = buffer.Read<float> ();
		}
		return new PeldetroType (dataType, yds, unitName, unitMultiplier);
	}

	/// <summary>
	/// Writes a definition in the layout ReadTypeDef reads, so the two must change together.
	/// </summary>
	public static void SaveTypeDef (PeldetroType type, PeldetroBuffer buffer)
	{
		PeldetroDataType dt = type.DataType;
		if (PeldetroDataType_Help.IsArray (dt)) {
			// Arrays types are defined by their dataType and element type
			buffer.Write ((byte)dt);
			PeldetroArrayType yat = (PeldetroArrayType)type;
			buffer.Write (yat.DataSize);			// Size
			buffer.Write (yat.ElementCount);
			SaveTypeDef (yat.ElementType, buffer);
			return;
		}
		if (PeldetroDataType_Help.IsStructure (dt)) {
			buffer.Write ((byte)dt);
			PeldetroStructureType yst = (PeldetroStructureType)type;
			buffer.Write (yst.DataSize);

			int peldetroInfoSize = 0;
			int peldetroNamesSize = 0;
			CalculatePeldetroInfoSize (yst, ref peldetroInfoSize, ref peldetroNamesSize);
			buffer.Write ((ushort)peldetroInfoSize);

			PeldetroMemberDef[] members = yst.Members;
			buffer.Write ((byte)members.Length);
			buffer.WriteName (yst.TypeName);
			buffer.WriteName (yst.AliasName);
			for (int i = 0; i < members.Length; i++) {
				PeldetroMemberDef member = members [i];
				buffer.WriteName (member.Name);
				SaveTypeDef (member.MemberType, buffer);
			}
			return;
		}

		// Plain Gruntz
		string unitName = type.UnitName;
		float unitMultiplier = type.UnitMultiplier;
		if (unitName != null && unitName.Length > 0)
			dt = (PeldetroDataType)((byte)dt | 32);
		if (unitMultiplier != 1)
			dt = (PeldetroDataType)((byte)dt | 64);
		buffer.Write ((byte)dt);
		// Fixed strings write their length and stop, which matches ReadTypeDef reading no unit
		// fields for them.
		if (PeldetroDataType_Help.IsFixedString (dt)) {
			buffer.Write (type.DataSize);
			return;
		}
		if (PeldetroDataType_Help.HasUnit (dt))
			buffer.WriteName (unitName);
		if (PeldetroDataType_Help.HasUnitMultiplier (dt))
			buffer.Write (unitMultiplier);
	}

	/// <summary>
	/// Adds to both totals rather than resetting them, so callers start from 0. A structure "Pt"
	/// with an empty alias and plain members "x" and "y" without units adds 16 info bytes (10 + 2 ×
	/// (2 + 1)). It adds 12 name bytes (2+2 + 0+2 + 2 × (1+2)).
	/// </summary>
	public static void CalculatePeldetroInfoSize (PeldetroType type, ref int peldetroInfoSize, ref int peldetroNamesSize)
	{
		PeldetroDataType dt = type.DataType;
		if (PeldetroDataType_Help.IsStructure (dt)) {
			PeldetroStructureType yst = (PeldetroStructureType)type;
			// The info size counts only fixed-size fields; name bytes are summed separately in
			// peldetroNamesSize, at 2 bytes of overhead per name.
			peldetroInfoSize += 10;      // Base fields
			peldetroNamesSize += (yst.TypeName.Length + 2 + yst.AliasName.Length + 2);
			foreach (PeldetroMemberDef member in yst.Members) {
				// for each member
				peldetroInfoSize += 2;   // dataOffset
				peldetroNamesSize += (member.Name.Length + 2);
				CalculatePeldetroInfoSize (member.MemberType, ref peldetroInfoSize, ref peldetroNamesSize);
			}
			return;
		}
		if (PeldetroDataType_Help.IsArray (dt)) {
			peldetroInfoSize += 5;       // 1 + DataSize + ElementCount
			PeldetroArrayType yat = (PeldetroArrayType)type;
			CalculatePeldetroInfoSize (yat.ElementType, ref peldetroInfoSize, ref peldetroNamesSize);
			return;
		}
		// Plain Gruntz
		int unitLen = type.UnitName == null ? 0 : type.UnitName.Length;
		if (unitLen > 0) {
			peldetroInfoSize += 2;
			peldetroNamesSize += (1 + unitLen + 1);
		}
		// The 4-byte multiplier counts only for numeric types whose multiplier differs from 1.
		if (PeldetroDataType_Help.IsNumeric (dt) && type.UnitMultiplier != 1)
			peldetroInfoSize += 4;
		peldetroInfoSize += 1;           // dataType
		if (PeldetroDataType_Help.IsFixedString (dt))
			peldetroInfoSize += 2;       // dataSize
	}
  
}
}
