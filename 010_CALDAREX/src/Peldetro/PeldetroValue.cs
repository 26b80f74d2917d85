/*
 * Reads and writes typed data held in a byte view, using a PeldetroType definition to decide how
 * the bytes are laid out and interpreted. Simple values are read with Get and written with Set,
 * which convert between the caller's unit and the unit and multiplier stored in the type
 * definition. Structures and arrays are walked with the integer and path indexers, which build
 * child values from a member or element offset and that child's type. The same child walk drives
 * the text dump in FullString and the IBrowsable enumeration, so layout rules live in the indexers
 * alone.
 */
using System;
using System.Text;
using CALDAREX.Collections;

namespace CALDAREX.Peldetro
{
	public class PeldetroValue : IEquatable<PeldetroValue>, IBrowsable
	{
		/// <summary>
		/// Null only for the instance built by the parameterless constructor; IsNull tests this
		/// field.
		/// </summary>
		private PeldetroType typeDef;
		/// <summary>
		/// Holds at least typeDef.DataSize bytes when built by the public view constructor; simple
		/// values are read and written at offset 0.
		/// </summary>
		private ByteArrayView dataBuffer;

    /// <summary>
    /// Returns 0 when there is no buffer, as in the Null instance; otherwise it is a 17/31 rolling
    /// hash over every byte, wrapping on overflow.
    /// </summary>
    public override int GetHashCode()
    {
      // Hashing follows the buffer contents, as Equals does, so equal values hash alike.
      if (dataBuffer == null)
      {
        return 0;
      }
      int hash = 17;
      for (int i = 0; i < dataBuffer.Length; i++)
      {
        hash = unchecked(hash * 31 + dataBuffer.Read<byte>(i));
      }
      return hash;
    }

    /// <summary>
    /// Only the buffers are compared, so two values of different types with the same bytes count as
    /// equal.
    /// </summary>
    public bool Equals(PeldetroValue other)
    {
      if (other == null)
      {
        return false;
      }

      if (!this.dataBuffer.Equals(other.dataBuffer))
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Rejects a view shorter than the type's DataSize; a longer view is accepted as it is.
    /// </summary>
    public PeldetroValue(ByteArrayView dataBuffer, PeldetroType typeDef)
    {
      this.dataBuffer = dataBuffer;
      this.typeDef = typeDef;
      if (dataBuffer.Length < typeDef.DataSize)
      {
        throw new C4Exception(ErrorCode.Peldetro_DataSizeMismatch);
      }
    }

    /// <summary>
    /// Makes a view of exactly DataSize bytes at dataOffset; unlike the public view constructor,
    /// this one makes no length check.
    /// </summary>
    internal PeldetroValue(byte[] dataBuffer, int dataOffset, PeldetroType typeDef)
    {
      this.dataBuffer = new ByteArrayView(dataBuffer, dataOffset, typeDef.DataSize);
      this.typeDef = typeDef;
    }

    internal PeldetroValue(ByteArrayView dataBuffer, int dataOffset, PeldetroType typeDef)
    {
      this.dataBuffer = new ByteArrayView(dataBuffer, dataOffset, typeDef.DataSize);
      this.typeDef = typeDef;
    }

    /// <summary>
    /// Gives the value a buffer of its own sized to the type; Copy relies on this constructor.
    /// </summary>
    public PeldetroValue(PeldetroType typeDef)
    {
      this.typeDef = typeDef;
      this.dataBuffer = new ByteArrayView((int)typeDef.DataSize);
    }
		
    /// <summary>
    /// Leaves both fields null; used only for the shared Null instance.
    /// </summary>
    internal PeldetroValue() {}

		public PeldetroType Type
		{
			get { return typeDef; }
		}

		public ByteArrayView RawData
		{
			get { return dataBuffer; }
		}

		/// <summary>
		/// Throws when typeDef is null, as for the Null instance.
		/// </summary>
		public int DataSize
		{
			get { return typeDef.DataSize; }
		}

		public bool IsNull
		{
			get { return typeDef == null; }
		}

		public bool IsSimpleValue
		{
			get 
			{ 
				return typeDef != null && PeldetroDataType_Help.IsSimpleValue(typeDef.DataType); 
			}
		}

		public bool IsStructure
		{
			get 
			{ 
				return typeDef != null && PeldetroDataType_Help.IsStructure(typeDef.DataType); 
			}
		}

		public bool IsArray
		{
			get 
			{ 
				return typeDef != null && PeldetroDataType_Help.IsArray(typeDef.DataType); 
			}
		}

    /// <summary>
    /// An empty unit name makes Set use the type's own unit, so the value is stored after only the
    /// multiplier conversion.
    /// </summary>
    public void Set<T>(T newVal)
    {
      this.Set<T>("", newVal);
    }

		/// <summary>
		/// Converts newValT from unitName with multiplier 1 into the type's unit and multiplier,
		/// then writes it at offset 0 in the width chosen by the normalized data type. Structures
		/// and arrays throw, as does any simple type with no case in the switch.
		/// </summary>
		public void Set<T>(string unitName, T newValT)
		{
			PeldetroDataType valueType = PeldetroDataType_Help.Normalize(typeDef.DataType);
			if (!PeldetroDataType_Help.IsSimpleValue(valueType))
			{
				throw new C4Exception(ErrorCode.Peldetro_DataTypeNotSupported);
			}

			PeldetroVariant newVal = PeldetroVariant.FromT<T>(newValT);

      if (unitName == null || unitName.Length == 0)
      {
        unitName = typeDef.UnitName;
      }

      newVal = PeldetroUnit.Convert(newVal, unitName, 1, typeDef.UnitName, typeDef.UnitMultiplier);

			switch(valueType)
			{
				case PeldetroDataType.Byte:
					this.dataBuffer.Write((int)0, newVal.ToByte());
					break;
				case PeldetroDataType.Char:
					this.dataBuffer.Write((int)0, newVal.ToSbyte());
					break;
				case PeldetroDataType.Short:
					this.dataBuffer.Write((int)0, newVal.ToShort());
					break;
				case PeldetroDataType.Word:
					this.dataBuffer.Write((int)0, newVal.ToUshort());
					break;
				case PeldetroDataType.Long:
					this.dataBuffer.Write((int)0, newVal.ToInt());
					break;
				case PeldetroDataType.DWord:
					this.dataBuffer.Write((int)0, newVal.ToUint());
					break;
				case PeldetroDataType.Int64:
					this.dataBuffer.Write((int)0, newVal.ToLong());
					break;
				case PeldetroDataType.QWord:
					this.dataBuffer.Write((int)0, newVal.ToUlong());
					break;
				case PeldetroDataType.ShortReal:
					this.dataBuffer.Write((int)0, newVal.ToFloat());
					break;
				case PeldetroDataType.Real:
					this.dataBuffer.Write((int)0, newVal.ToDouble());
					break;
				case PeldetroDataType.Time64:
					this.dataBuffer.Write((int)0, newVal.ToDateTime());
					break;
				case PeldetroDataType.FixedString:
					// The string is written into a field of the type's full DataSize.
					this.dataBuffer.WriteFixedStringAt((int)0, newVal.ToString(), typeDef.DataSize);
					break;
				default:
					throw new C4Exception(ErrorCode.Peldetro_DataTypeNotSupported);
			}
		}

    /// <summary>
    /// A null unit name means the type's own unit, as in Get&lt;T&gt;(string).
    /// </summary>
    public T Get<T>()
    {
      return Get<T>(null);
    }

    /// <summary>
    /// Throws for structures and arrays, because Get accepts only simple values.
    /// </summary>
    public static implicit operator PeldetroVariant(PeldetroValue val)
    {
      return val.Get<PeldetroVariant>();
    }

    public string ToString(string format)
    {
      return Get<PeldetroVariant>().ToString(format);
    }

    /// <summary>
    /// Simple values give their converted text; structures and arrays give the multi-line dump from
    /// FullString.
    /// </summary>
    public override string ToString()
    {
      if (this.IsSimpleValue)
      {
        return Get<string>();
      }
      return this.FullString;
    }

    public PeldetroVariant Get(string unitName)
    {
      return Get<PeldetroVariant>(unitName);
    }

    /// <summary>
    /// Needs an array type whose element type is simple; each element is read through this[i] and
    /// converted to unitName. For example, three Word elements give a T[] of length 3.
    /// </summary>
    public T[] GetArray<T>(string unitName)
    {
      PeldetroDataType valueType = this.typeDef.NormalizedDataType;
      if (!PeldetroDataType_Help.IsArray(valueType))
      {
        throw new C4Exception(ErrorCode.Peldetro_DataTypeNotSupported);
      }
      // Safe only because the IsArray check above has passed; the cast assumes array data types
      // always carry a PeldetroArrayType.
      PeldetroArrayType arrayDef = this.typeDef as PeldetroArrayType;
      if (!PeldetroDataType_Help.IsSimpleValue(arrayDef.ElementType.NormalizedDataType))
      {
        throw new C4Exception(ErrorCode.Peldetro_DataTypeNotSupported);
      }

      int count = Count;
      T[] res = new T[count];
      for (int i = 0; i < count; i++)
      {
        PeldetroValue item = this[i];
        res[i] = item.Get<T>(unitName);
      }
      return res;
    }

		/// <summary>
		/// Reads the raw number at offset 0 in the width given by the normalized data type, then
		/// converts it from the type's unit and multiplier into unitName with multiplier 1. Set
		/// does the reverse.
		/// </summary>
		public T Get<T>(string unitName)
		{
      PeldetroDataType valueType = this.typeDef.NormalizedDataType;
			if (!PeldetroDataType_Help.IsSimpleValue(valueType))
			{
				throw new C4Exception(ErrorCode.Peldetro_DataTypeNotSupported);
			}
			PeldetroVariant val;
			switch(valueType)
			{
				case PeldetroDataType.Byte:
					val = (PeldetroVariant)this.dataBuffer.Read<byte>(0);
					break;
				case PeldetroDataType.Char:
					val = (PeldetroVariant)this.dataBuffer.Read<sbyte>(0);
					break;
				case PeldetroDataType.Short:
					val = (PeldetroVariant)this.dataBuffer.Read<short>(0);
					break;
				case PeldetroDataType.Word:
					val = (PeldetroVariant)this.dataBuffer.Read<ushort>(0);
					break;
				case PeldetroDataType.Long:
					val = (PeldetroVariant)this.dataBuffer.Read<int>(0);
					break;
				case PeldetroDataType.DWord:
					val = (PeldetroVariant)this.dataBuffer.Read<uint>(0);
					break;
				case PeldetroDataType.Int64:
					val = (PeldetroVariant)this.dataBuffer.Read<long>(0);
					break;
				case PeldetroDataType.QWord:
					val = (PeldetroVariant)this.dataBuffer.Read<ulong>(0);
					break;
				case PeldetroDataType.ShortReal:
					val = (PeldetroVariant)this.dataBuffer.Read<float>(0);
					break;
				case PeldetroDataType.Real:
					val = (PeldetroVariant)this.dataBuffer.Read<double>(0);
					break;
				case PeldetroDataType.Time64:
					val = (PeldetroVariant)this.dataBuffer.Read<DateTime>(0);
					break;
				case PeldetroDataType.FixedString:
					val = (PeldetroVariant)this.dataBuffer.ReadFixedStringAt(0, typeDef.DataSize);
					break;
				default:
					throw new C4Exception(ErrorCode.Peldetro_DataTypeNotSupported);
			}
			
      if (unitName == null || unitName.Length == 0)
      {
        unitName = typeDef.UnitName;
      }
      val = PeldetroUnit.Convert(val, typeDef.UnitName, typeDef.UnitMultiplier, unitName, 1);

			// PeldetroVariant is returned as it is so callers keep the converted value with no further
			// cast.
			Type t = typeof(T);
			if (t == typeof(PeldetroVariant))
			{
				return (T)(object)val;
			}
			else
			{
				return val.To<T>();
			}
		}

    #region	Implicit Cast Operators
    /// <summary>
    /// Each implicit cast reads with the type's own unit and throws for structures and arrays.
    /// </summary>
    public static implicit operator string(PeldetroValue val)
    {
      return val.Get<string>();
    }

    public static implicit operator Byte(PeldetroValue val)
    {
      return val.Get<Byte>();
    }

    public static implicit operator SByte(PeldetroValue val)
    {
      return val.Get<SByte>();
    }

    public static implicit operator Int16(PeldetroValue val)
    {
      return val.Get<Int16>();
    }

    public static implicit operator UInt16(PeldetroValue val)
    {
      return val.Get<UInt16>();
    }

    public static implicit operator Int32(PeldetroValue val)
    {
      return val.Get<Int32>();
    }

    public static implicit operator UInt32(PeldetroValue val)
    {
      return val.Get<UInt32>();
    }

    public static implicit operator Int64(PeldetroValue val)
    {
      return val.Get<Int64>();
    }

    public static implicit operator UInt64(PeldetroValue val)
    {
      return val.Get<UInt64>();
    }

    public static implicit operator Single(PeldetroValue val)
    {
      return val.Get<Single>();
    }

    public static implicit operator Double(PeldetroValue val)
    {
      return val.Get<Double>();
    }

    public static implicit operator DateTime(PeldetroValue val)
    {
      return val.Get<DateTime>();
    }


    #endregion Implicit Cast Operators

    /// <summary>
    /// One shared instance whose type and buffer are both null.
    /// </summary>
    private static PeldetroValue nullValue = new PeldetroValue();
    public static PeldetroValue Null
    {
      get
      {
        return nullValue;
      }
    }

    /// <summary>
    /// For a structure, the child is built at the member's stored offset with the member's type.
    /// For an array, it is built at element size times index; for 4-byte elements, index 3 gives
    /// offset 12. Only the upper bound is checked before the lookup.
    /// </summary>
    public PeldetroValue this[Int32 index]
		{
			get
			{
				PeldetroDataType valType = PeldetroDataType_Help.Normalize(typeDef.DataType);
				if (PeldetroDataType_Help.IsStructure(valType))
				{
					// The cast assumes structure data types always carry a PeldetroStructureType.
					PeldetroStructureType structure = (PeldetroStructureType)typeDef;
					if (index >= structure.Members.Length)
					{
						throw new C4Exception(ErrorCode.Peldetro_DataNotFound);
					}
					PeldetroMemberDef def = structure.Members[index];
          return new PeldetroValue(this.dataBuffer, def.offset, def.memberType);
				}
				else if (PeldetroDataType_Help.IsArray(valType))
				{
					PeldetroArrayType array = (PeldetroArrayType)typeDef;
					if (index >= array.ElementCount)
					{
						throw new C4Exception(ErrorCode.Peldetro_DataNotFound);
					}
					PeldetroType e = array.ElementType;

          // The element offset is element size times index.
          return new PeldetroValue(this.dataBuffer, e.DataSize * index, e);
        }
				else
				{
					throw new C4Exception(ErrorCode.Peldetro_DataNotFound);
				}
			}
		}

		/// <summary>
		/// Simple values report 0, so loops over children do nothing for them.
		/// </summary>
		public Int32 Count
		{
			get
			{
				PeldetroDataType valType = PeldetroDataType_Help.Normalize(typeDef.DataType);
				if (PeldetroDataType_Help.IsStructure(valType))
				{
					PeldetroStructureType structure = (PeldetroStructureType)typeDef;
					return structure.Members.Length;
				}
				else if (PeldetroDataType_Help.IsArray(valType))
				{
					PeldetroArrayType array = (PeldetroArrayType)typeDef;
					return array.ElementCount;
				}
        else
        {
          return 0;
        }
			}
		}

    /// <summary>
    /// FindChild resolves the path to a type and an offset; this getter passes false, while Has
    /// passes true and treats a null result as absent.
    /// </summary>
    public PeldetroValue this[String path]
		{
			get
			{
        Int32 off;
        PeldetroType childType = typeDef.FindChild(path, false, out off);
        // FindChild returns the byte offset of the path within this type.
        return new PeldetroValue(dataBuffer, off, childType);
			}
		}

    /// <summary>
    /// Only C4Exception is caught, so a missing path or an unsupported type yields defaultValue and
    /// any other exception still propagates.
    /// </summary>
    public T GetItemValue<T>(String path, String unitName, T defaultValue)
    {
      try
      {
        PeldetroValue val = this[path];
        return val.Get<T>(unitName);
      }
      catch (C4Exception)
      {
        return defaultValue;
      }
    }

    public T GetItemValue<T>(String path, T defaultValue)
    {
      return GetItemValue<T>(path, "", defaultValue);
    }

    /// <summary>
    /// Reports whether FindChild finds the path; it reads no data.
    /// </summary>
    public Boolean Has(String itemPath)
    {
      Int32 off;
      PeldetroType t = typeDef.FindChild(itemPath, true, out off);
      return t != null;
    }

		/// <summary>
		/// Tests typeDef.DataType as given, without the Normalize step the indexers use. Array
		/// children are named by their index, so element 5 is named "5".
		/// </summary>
		public string Name(Int32 index)
		{
			if (PeldetroDataType_Help.IsStructure(typeDef.DataType))
			{
				PeldetroStructureType st = (PeldetroStructureType) typeDef;
				PeldetroMemberDef m = st.Members[index];
				return m.Name;
			}
			else if (PeldetroDataType_Help.IsArray(typeDef.DataType))
			{
        return index.ToString();
			}
			else
			{
				return "";
			}
		}

		/// <summary>
		/// Returns -1 for anything that is not a structure; for structures the lookup is left to
		/// the structure type.
		/// </summary>
		public Int32 IndexOf(string name)
		{
			if (PeldetroDataType_Help.IsStructure(typeDef.DataType))
			{
				PeldetroStructureType st = (PeldetroStructureType) typeDef;
				Int32 index = st.IndexOf(name);
				return index;
			}
			else
			{
				return -1;
			}
		}

    /// <summary>
    /// Builds the recursive dump from level 0 with no name, so a top-level structure is labelled
    /// with its type name.
    /// </summary>
    public string FullString
    {
      get 
      {
        StringBuilder sb = new StringBuilder();
        PrintToString(sb, null, 0);
        return sb.ToString();
      }
    }

    /// <summary>
    /// Empty for anything that is not a structure.
    /// </summary>
    public string StructTypeName
    {
			get 
			{ 
        string name = "";
        if (IsStructure)
        {
			    PeldetroStructureType st = typeDef as PeldetroStructureType;
          name = st.TypeName;
        }
        return name;
			}
    }

    /// <summary>
    /// Three spaces per nesting level.
    /// </summary>
    private void PrintIndent(StringBuilder sb, Int32 level)
    {
      for (int i = 0; i < level; i++)
      {
        sb.Append("   ");
      }
    }

    /// <summary>
    /// Writes arrays of up to 16 elements on one line as "[n]=[a,b,c]" and returns true. Larger
    /// arrays return false with nothing appended, so the caller falls back to one line per element.
    /// </summary>
    private bool QuickArrayString(StringBuilder sbParent)
    {
      if (Count > 16)
      {
        return false;
      }
      sbParent.AppendFormat("[{0}]=[", Count);
      for (int i = 0; i < Count; i++)
      {
        PeldetroValue childVal = this[i];
        if (i > 0)
        {
          sbParent.Append(',');
        }
        sbParent.Append(childVal.Get<string>());
      }
      sbParent.AppendFormat("]");
      return true;
    }
    
    /// <summary>
    /// Writes the name and then either "(unit)=value" for a simple value, an inline or per-element
    /// listing for an array, or "=" followed by one line per member for a structure. Each child
    /// recurses one level deeper.
    /// </summary>
    private void PrintToString(StringBuilder sb, string name, Int32 level)
    {
      if (name == null) 
      {
        name = "";
      }
      if (name == "" && this.IsStructure)
      {
        PeldetroStructureType st = typeDef as PeldetroStructureType;
        name = st.TypeName;
      }
      PrintIndent(sb, level);
      sb.Append(name);
      if (this.IsSimpleValue)
      {
        // The unit is printed only when it is non-empty, for example "Speed(mm)=12".
        string unit = typeDef.UnitName;
        if ((unit != null) && (unit.Length > 0))
        {
          unit = "(" + unit + ")";
          sb.Append(unit);
        }
        sb.Append("=");
        sb.Append(Get<string>());
      }
      else if (this.IsArray)
      {
        PeldetroArrayType t = typeDef as PeldetroArrayType;
        // The inline form applies only when elements are simple, since QuickArrayString reads each
        // one with Get<string>.
        if (PeldetroDataType_Help.IsSimpleValue(t.ElementType.DataType))
        {
          string unit = typeDef.UnitName;
          if ((unit != null) && (unit.Length > 0))
          {
            unit = "(" + unit + ")";
            sb.Append(unit);
          }
          if (QuickArrayString(sb))
          {
            return;
          }
        }
        // Reached for arrays of non-simple elements or of more than 16 elements; each element goes
        // on its own line, named "[i]".
        sb.AppendFormat("[{0}]=", Count);
        for (int i = 0; i < Count; i++)
        {
          PeldetroValue val = this[i];
          sb.AppendLine();
          string childName = string.Format("[{0}]", i);
          val.PrintToString(sb, childName, level + 1);
        }
      }
      else if (this.IsStructure)
      {
        sb.AppendFormat("=");
        PeldetroStructureType st = typeDef as PeldetroStructureType;
        for (int i = 0; i < Count; i++)
        {
					PeldetroValue val = this[i];
          string childName = this.Name(i);
          // Members whose names start with "spare", in any letter case, are left out of the dump.
          if (childName.StartsWith("spare", StringComparison.OrdinalIgnoreCase)) 
          {
            continue;
          }
          sb.AppendLine();
          val.PrintToString(sb, childName, level + 1);
        }
      }
    }

    /// <summary>
    /// Any non-PeldetroValue object is unequal; otherwise the byte comparison in
    /// Equals(PeldetroValue) decides.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }

      PeldetroValue objVal = obj as PeldetroValue;
      if (objVal == null)
      {
        return false;
      }
      return this.Equals(objVal);
    }

    /// <summary>
    /// The new value gets a buffer of its own sized to the type, and this value's bytes are written
    /// into it from offset 0. Changes to the copy therefore stay out of the source buffer.
    /// </summary>
    public PeldetroValue Copy()
    {
      PeldetroValue newV = new PeldetroValue(this.Type);
      newV.dataBuffer.Write(0, this.dataBuffer);
      return newV;
			}

    /// <summary>
    /// Simple children are reported as values named with their unit suffix, with the index as the
    /// key and the value read in its own unit. Other children become nodes; inside an array, a node
    /// is named with the parent's name plus "[i]" in place of the bare index.
    /// </summary>
    void IBrowsable.EnumChildren(BrowsableItem parent)
    {
      Int32 count = this.Count;
      bool isArray = IsArray;
      for (int i = 0; i < count; i++)
			{
        PeldetroValue val = this[i];
        string name = Name(i);
        if (val.IsSimpleValue)
        {
          string unit = val.Type.UnitName;
          if (unit != "")
          {
            name = name + "(" + unit + ")";
          }
          parent.Value(name, (PeldetroVariant)i, val.Get(unit), "");
        }
        else
        { // inner object
          if (isArray)
          {
            name = parent.Name + "[" + i.ToString() + "]";
          }
          parent.Node(name, val, "", false);
        }
      }
    }

    /// <summary>
    /// The index variant is turned into an int child position, and the value is written in the
    /// child's own unit, so only the multiplier conversion applies.
    /// </summary>
    void IBrowsable.SetChildValue(PeldetroVariant index, PeldetroVariant value)
    {
      PeldetroValue val = this[index.ToInt()];
      val.Set(val.Type.UnitName, value);
    }
  }
}
