/*
 * PeldetroValue pairs a PeldetroType, which describes the layout, with a ByteArrayView window over
 * the bytes that hold the data. Set converts an incoming value from the caller's unit into the
 * type's unit and writes it at offset 0 according to the data type. Get reads it back, converts it
 * the other way and then converts it to the requested T. The indexers build child values over
 * sub-views that start at a member's or element's offset, and FullString walks these children
 * recursively to produce an indented text dump.
 */
using System;
using System.Linq;
using System.Text;
using CALDAREX.Collections;



namespace CALDAREX.Peldetro
{
   //---------------------------------------
   /// <summary>
   /// Represent one instance that hols a value that describes via PeldetroType.
   /// </summary>
   public  class PeldetroValue
   {
      public PeldetroType Type
      {
         get {return typeDef;}
      }

      public ByteArrayView RawData
      {
         get {return dataBuffer;}
      }

      public int DataSize
      {
         get {return typeDef.DataSize;}
      }
   
      /// <summary>
      /// Nullable
      /// </summary>
      public bool IsNull
      {
         // Only the parameterless constructor, used by Null, leaves typeDef unset, so only that
         // instance reports true here.
         get {return typeDef == null;}
      }

      /// <summary>
      /// Simple value means that it's not structure or array type
      /// </summary>
      public bool IsSimpleValue
      {
         // The null check lets the Null value answer false instead of throwing. Unlike Set and the
         // indexer, this uses the raw DataType rather than the normalized one.
         get {return typeDef != null && PeldetroDataType_Help.IsSimpleValue(typeDef.DataType);}
      }

      public bool IsStructure
      {
         get {return typeDef != null && PeldetroDataType_Help.IsStructure(typeDef.DataType);}
      }
   
      public bool IsArray
      {
         get {return typeDef != null && PeldetroDataType_Help.IsArray(typeDef.DataType);}
      }
   
      //-----------------------------------------------------
      public void Set<T>(T newValT)
      {
         // A null unit is replaced by the type's own unit in the overload below, so the value is
         // stored without any unit change.
         Set(null, newValT);
      }

      public void Set<T>(string unitName, T newValT)
      {
         // Only simple types can be written; a structure or an array throws before anything is
         // converted or written.
         PeldetroDataType dataT = PeldetroDataType_Help.Normalize(typeDef.DataType);
         if( ! PeldetroDataType_Help.IsSimpleValue(dataT) )
            throw new C4Exception(ErrorCode.Peldetro_DataTypeNotSupported);

         PeldetroVariant newVal = PeldetroVariant.FromT(newValT);

         // An empty or null unit means the value is already in the type's unit.
         if( unitName == null || unitName.Length == 0)
            unitName = typeDef.UnitName;
         // This converts from the caller's unit (multiplier 1) into the stored unit scaled by the
         // type's UnitMultiplier, so the raw bytes hold the scaled number. Get calls Convert with
         // these arguments in the opposite order.
         newVal = PeldetroUnit.Convert(newVal, unitName, 1, typeDef.UnitName, typeDef.UnitMultiplier);
         // Every case writes at offset 0 of this value's view. The width comes from the case
         // chosen, so the view's size must match the data type.
         switch( dataT )
         {
         case PeldetroDataType.Byte: dataBuffer.Write(0, newVal.ToByte()); break;
         // The NumericTypes_Start case is stored as a signed byte, and Get reads it back the same
         // way.
         case PeldetroDataType.NumericTypes_Start: dataBuffer.Write(0, newVal.ToSbyte()); break;
         case PeldetroDataType.Short: dataBuffer.Write(0, newVal.ToShort()); break;
         case PeldetroDataType.Word: dataBuffer.Write(0, newVal.ToUshort()); break;
         case PeldetroDataType.Long: dataBuffer.Write(0, newVal.ToInt()); break;
         case PeldetroDataType.DWord: dataBuffer.Write(0, newVal.ToUint()); break;
         case PeldetroDataType.Int64: dataBuffer.Write(0, newVal.ToLong()); break;
         case PeldetroDataType.QWord: dataBuffer.Write(0, newVal.ToUlong()); break;
         case PeldetroDataType.ShortReal: dataBuffer.Write(0, newVal.ToFloat()); break;
         case PeldetroDataType.Real: dataBuffer.Write(0, newVal.ToDouble()); break;
         case PeldetroDataType.Time64: dataBuffer.Write(0, newVal.ToDateTime()); break;
         case PeldetroDataType.FixedString: 
            // The string is written into a field of exactly DataSize bytes, the same length
            // ReadFixedStringAt uses in Get.
            dataBuffer.WriteFixedStringAt(0, newVal.ToString(), typeDef.DataSize); 
            break;
         default:
            throw new C4Exception(ErrorCode.Peldetro_DataTypeNotSupported);
         }

      }

      //-----------------------------------------------------
      public T Get<T>()
      {
         // Passing null reads the value in the type's own unit.
         return Get<T>(null);
      }

      static public implicit operator PeldetroVariant(PeldetroValue val)
      {
         // An empty unit behaves like null, since Get replaces both with the type's unit.
         return val.Get<PeldetroVariant>("");
      }

      public string ToString(string format)
      {
         PeldetroVariant val = Get<PeldetroVariant>("");
         return val.ToString(format);
      }

      /// <summary>
      /// Convert to string for simple data. A structure or array return description string.
      /// </summary>
      /// <returns></returns>
      public override string ToString()
      {
         // For the Null value, IsSimpleValue is false and PrintToString matches none of its
         // branches, so this returns an empty string.
         if( IsSimpleValue )
            return Get<string>("");

         return FullString;
      }
      public PeldetroVariant Get(string unitName)
      {
         return Get<PeldetroVariant>(unitName);
      }
      //-----------------------------------------------------
      /// <summary>
      /// The return would be converted to T. 
      /// Only simple values are supported; a structure or an array throws.
      /// </summary>
      public T Get<T>(string unitName)
      {
         // Reading requires a simple type, just as Set does, so a structure or an array throws
         // here. Use the indexers to reach their parts.
         PeldetroDataType dataT = typeDef.NormalizedDataType;
         if( ! PeldetroDataType_Help.IsSimpleValue(dataT) )
            throw new C4Exception(ErrorCode.Peldetro_DataTypeNotSupported);

         PeldetroVariant retVal= null;
         switch( dataT )
         {
         case PeldetroDataType.Byte: { retVal = dataBuffer.Read<byte>(0); break;}
         case PeldetroDataType.NumericTypes_Start:{retVal = (sbyte)dataBuffer.Read<sbyte>(0);break;}

         case PeldetroDataType.Short:{retVal = dataBuffer.Read<short>(0);break;}
         case PeldetroDataType.Word:{retVal = dataBuffer.Read<ushort>(0);break;}

         case PeldetroDataType.Long:{retVal = dataBuffer.Read<int>(0);break;}
         case PeldetroDataType.DWord:{retVal = dataBuffer.Read<uint>(0);break;}

         case PeldetroDataType.Int64:{retVal = dataBuffer.Read<long>(0);break;}
         case PeldetroDataType.QWord:{retVal = dataBuffer.Read<ulong>(0);break;}

         case PeldetroDataType.ShortReal:{retVal = dataBuffer.Read<float>(0);break;}
         case PeldetroDataType.Real:{retVal = dataBuffer.Read<double>(0);break;}

         case PeldetroDataType.Time64:{retVal = dataBuffer.Read<DateTime>(0);break;}

         case PeldetroDataType.FixedString:
            {
               retVal = dataBuffer.ReadFixedStringAt(0, typeDef.DataSize);
               break;
            }

         default:
            throw new C4Exception(ErrorCode.Peldetro_DataTypeNotSupported);
         }

         // The conversion runs from the stored unit and multiplier to the requested unit at
         // multiplier 1, which is the reverse of the step in Set.
         if( unitName == null || unitName.Length == 0) unitName = typeDef.UnitName;
         retVal = PeldetroUnit.Convert(retVal,
            typeDef.UnitName, typeDef.UnitMultiplier,
            unitName, 1);

         Type askT = typeof(T);
         // When the caller wants a PeldetroVariant, it is returned as is and the To<T> conversion
         // is skipped.
         if( askT == typeof(PeldetroVariant) )
            return (T)(object)retVal;	// shortcut
         return retVal.To<T>();
      }

      /// <summary>
      /// Each implicit conversion reads in the type's own unit and throws for structures and
      /// arrays. The float, double and DateTime forms call Get&lt;T&gt;(), which has the same
      /// effect.
      /// </summary>
      static public implicit operator string(PeldetroValue val)
      {
         return val.Get<string>(null);
      }
      static public implicit operator byte(PeldetroValue val)
      {
         return val.Get<byte>(null);
      }
      static public implicit operator sbyte(PeldetroValue val)
      {
         return val.Get<sbyte>(null);
      }
      static public implicit operator short(PeldetroValue val)
      {
         return val.Get<short>(null);
      }
      static public implicit operator ushort(PeldetroValue val)
      {
         return val.Get<ushort>(null);
      }
      static public implicit operator int(PeldetroValue val)
      {
         return val.Get<int>(null);
      }

      static public implicit operator uint(PeldetroValue val)
      {
         return val.Get<uint>(null);
      }
      static public implicit operator long(PeldetroValue val)
      {
         return val.Get<long>(null);
      }
      static public implicit operator ulong(PeldetroValue val)
      {
         return val.Get<ulong>(null);
      }

      static public implicit operator float(PeldetroValue val)
      {
         return val.Get<float>();
      }
      static public implicit operator double(PeldetroValue val)
      {
         return val.Get<double>();
      }

      static public implicit operator DateTime(PeldetroValue val)
      {
         return val.Get<DateTime>();
      }

      /// <summary>
      /// This is a single shared instance with no type and no buffer. Any member that dereferences
      /// typeDef fails on it, apart from the Is* checks.
      /// </summary>
      static private PeldetroValue nullValue = new PeldetroValue();
      static public PeldetroValue Null
      {
         get {return nullValue;}
      }

      /// <summary>
      /// The view begins at dataOffset and spans exactly DataSize bytes of the type.
      /// </summary>
      internal PeldetroValue(byte[] dataBuffer, int dataOffset, PeldetroType typeDef)
      {
         this.dataBuffer = new ByteArrayView(dataBuffer, dataOffset, (int)typeDef.DataSize);
         this.typeDef = typeDef;
      }
      /// <summary>
      /// The indexers use this overload, so a child's offset is counted from the start of the
      /// parent's view.
      /// </summary>
      internal PeldetroValue(ByteArrayView dataBuffer, int dataOffset, PeldetroType typeDef)
      {
         this.dataBuffer = new ByteArrayView(dataBuffer, dataOffset, (int)typeDef.DataSize);
         this.typeDef = typeDef;
      }

      public PeldetroValue(PeldetroType typeDef)
      {
         this.typeDef = typeDef;
         // A standalone value gets its own view of DataSize bytes instead of a window into a
         // shared buffer.
         this.dataBuffer = new ByteArrayView((int)typeDef.DataSize);
      }
      internal PeldetroValue() {}


      PeldetroType typeDef = null;
      ByteArrayView	dataBuffer;

      //////////////////////////////////////////////////////////////////

      public PeldetroValue this[int index]
      {
         get
         {
            // Indexing works only for structures and arrays. Any other type throws DataNotFound.
            PeldetroDataType dataT = PeldetroDataType_Help.Normalize(typeDef.DataType);
            if( PeldetroDataType_Help.IsStructure(dataT) )
            {
               PeldetroStructureType stType = (PeldetroStructureType)typeDef;
               if( index >= stType.Members.Length )
                  throw new C4Exception(ErrorCode.Peldetro_DataNotFound);

               PeldetroMemberDef memDef = stType.Members[index];
               // The member's offset is taken from its definition in the structure type.
               return new PeldetroValue(dataBuffer, memDef.offset, memDef.memberType);
            }
            else if( PeldetroDataType_Help.IsArray(dataT) )
            {
               PeldetroArrayType arType = (PeldetroArrayType)typeDef;
               if( index >= arType.ElementCount )
                  throw new C4Exception(ErrorCode.Peldetro_DataNotFound);

               // For example, with 4-byte elements, index 3 gives a child view that starts at byte
               // 12.
               PeldetroType eleT = arType.ElementType;
               // Element offsets are DataSize*index, relative to this view.
               return new PeldetroValue(dataBuffer, (int)(eleT.DataSize*index), eleT);
            }
            else
               throw new C4Exception(ErrorCode.Peldetro_DataNotFound);
         }
      }

      /// <summary>
      /// Count is the number of members for a structure, the element count for an array, and 0 for
      /// simple values.
      /// </summary>
      public int Count
      {
         get
         {
            PeldetroDataType dataT = PeldetroDataType_Help.Normalize(typeDef.DataType);
            if( PeldetroDataType_Help.IsStructure(dataT) )
            {
               PeldetroStructureType stType = (PeldetroStructureType)typeDef;
               return stType.Members.Length;
            }
            else if( PeldetroDataType_Help.IsArray(dataT) )
            {
               PeldetroArrayType arType = (PeldetroArrayType)typeDef;
               return arType.ElementCount;
            }
            else
               return 0;
         }
      }

      public PeldetroValue this[string path]
      {
         get
         {
            int offset;
            // FindChild gives both the child's type and its offset, and the child view is built
            // from them.
            PeldetroType memT =	typeDef.FindChild(path, false, out offset);

            // The offset found for the path is relative to this value's view.
            return new PeldetroValue(dataBuffer, offset, memT);
         }
      }

      public bool Has(string path)
      {
         int offset;
         // Has passes true where the indexer passes false, and reports absence when FindChild
         // returns null.
         PeldetroType memT =	typeDef.FindChild(path, true, out offset);
         return !(memT==null);
      }

      /// <summary>
      /// Array children have no names, so their index is returned as text. Simple values return an
      /// empty string.
      /// </summary>
      public string Name(int index)
      {
         if( PeldetroDataType_Help.IsStructure(typeDef.DataType) )
         {
            PeldetroStructureType stType = (PeldetroStructureType)typeDef;
            return stType.Members[index].Name;
         }
         else if( PeldetroDataType_Help.IsArray(typeDef.DataType) )
         {
            return index.ToString();
         }
         return "";
      }

      /// <summary>
      /// Only structures have named members. Any other type returns -1.
      /// </summary>
      public int IndexOf(string name)
      {
         if( PeldetroDataType_Help.IsStructure(typeDef.DataType) )
         {
            PeldetroStructureType stType = (PeldetroStructureType)typeDef;
            return stType.IndexOf(name);
         }
         return -1;
      }


      public string FullString
      {
         get
         {
            StringBuilder sb = new StringBuilder();
            // The dump starts at level 0 with no name, so a top-level structure is labeled with
            // its type name.
            PrintToString(sb, null, 0);
            return sb.ToString();
         }
      }
      void PrintIndent(StringBuilder sb, int level)
      {
         // Each nesting level adds three spaces.
         for (int i = 0; i < level; i++)
         	sb.Append("   ");
      }

      bool QuickArrayString(StringBuilder sbParent)
      {
         // Arrays with more than 16 elements return false here, and the caller then prints one
         // element per line.
         if( Count > 16 ) return false;

         // For example, three elements 1, 2 and 3 produce "[3]=[1,2,3]", each element shown in its
         // own unit.
         sbParent.AppendFormat("[{0}]=[", Count);
         for(int j = 0; j <  Count; ++j)
         {
            PeldetroValue v = this[j];
            if( j > 0 ) sbParent.Append(",");
            sbParent.Append(v.Get<string>(""));
         }
         sbParent.AppendFormat("]");
         return true;
      }

      void PrintToString(StringBuilder sb, string name, int level)
      {
         if( name == null ) name = "";
         // Only unnamed structures take the type name. Array elements receive "[j]" and members
         // receive their own names from the callers below.
         if( name == "" && this.IsStructure )
         {
            PeldetroStructureType type = (PeldetroStructureType)typeDef;
            name = type.TypeName;
         }

         PrintIndent(sb, level);
         sb.Append(name);

         if( IsSimpleValue )
         {
            // A simple value is printed as name(unit)=value, and the parentheses appear only when
            // a unit is set.
            string tail = typeDef.UnitName;
            if( tail != null && tail.Length > 0 )
            {
               tail = string.Format("({0})", tail);
               sb.Append(tail);
            }
            sb.Append("=");
            sb.Append(this.Get<string>(""));
         }
         else if( IsArray )
         {
            PeldetroArrayType type = (PeldetroArrayType)typeDef;
            // The short one-line form is tried only for arrays whose elements are simple values.
            // On success it finishes the output for this array.
            if( PeldetroDataType_Help.IsSimpleValue(type.ElementType.DataType))
            {
               string tail = typeDef.UnitName;
               if( tail != null && tail.Length > 0 )
               {
                  tail = string.Format("({0})", tail);
                  sb.Append(tail);
               }
               if( QuickArrayString(sb)) return;
            }

            // The long form prints the count and then each element on its own line, one level
            // deeper, labeled with its index.
            sb.AppendFormat("[{0}]=", Count);
            for(int j = 0; j <  Count; ++j)
            {
               PeldetroValue v = this[j];
               sb.AppendLine();
               string ixStr = string.Format("[{0}]", j);
               v.PrintToString(sb, ixStr, level+1);
            }
         }
         else if( IsStructure )
         {
            // For example, a structure T with a member a=5 in unit m prints "T=", then a new line
            // with "   a(m)=5".
            sb.AppendFormat("=");
            PeldetroStructureType type = (PeldetroStructureType)typeDef;
            for(int j = 0; j <  Count; ++j)
            {
               PeldetroValue v = this[j];
               string n = Name(j);
               // Members whose names begin with "spare", in any letter case, are left out of the
               // dump.
               if( n.StartsWith("spare", StringComparison.OrdinalIgnoreCase) ) continue;

               sb.AppendLine();
               v.PrintToString(sb, n, level+1);
            }
         }

      }
      

   }

}
