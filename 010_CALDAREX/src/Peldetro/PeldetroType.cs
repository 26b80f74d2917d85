using System;
using CALDAREX.Collections;

namespace CALDAREX.Peldetro
{
    /// <summary>
    /// Represents a PELDETRO data type.
    /// </summary>
    /// <remarks>This structure is immutable.
    /// </remarks>
    public class PeldetroType : IEquatable<PeldetroType>
    {
        /// <summary>Implements IEquatable of PeldetroType.</summary>
        public virtual bool Equals(PeldetroType other)
        {
            // Equality covers type, size, unit name and multiplier. Subclasses extend it by
            // calling this first.
            if (dataType != other.dataType || dataSize != other.dataSize ||
                unitName != other.unitName || unitMultiplier != other.unitMultiplier)
                return false;
            return true;
        }

        /********************************************************/

        /// <summary>The PELDETRO type.</summary>
        protected internal PeldetroDataType dataType;
        /// <summary>The size of this type in bytes.</summary>
        protected internal ushort dataSize;
        private string unitName;
        private float unitMultiplier = 1.0f;

        /********************************************************/
        /// <summary>Constructs a new PeldetroType.</summary>
        /// <param name="dataType">The PELDETRO type.</param>
        /// <param name="unitName">The unit name, for unit types.</param>
        /// <param name="unitMultiplier">The unit multiplier, for unit
        /// multiplier types.</param>
        /// <param name="dataSize">The size of this type in bytes.
        /// If zero, the size is calculated according to the type.</param>
        public PeldetroType(PeldetroDataType dataType, string unitName = "",
            float unitMultiplier = 1.0f, ushort dataSize = 0)
        {
            this.dataType = dataType;
            // A zero size means the size is taken from the data type's default. A type can
            // therefore never store an explicit size of 0.
            if (dataSize == 0)
                dataSize = PeldetroHelp.DataSize(dataType);
            this.dataSize = dataSize;
            this.unitName = unitName;
            this.unitMultiplier = unitMultiplier;
        }

        /********************************************************/
        /// <summary>Creates a copy of this PeldetroType.</summary>
        /// <returns>The new type.</returns>
        public virtual PeldetroType Clone()
        {
            PeldetroType type = new PeldetroType(dataType, unitName,
                unitMultiplier, dataSize);
            return type;
        }

        /********************************************************/
        /// <summary>Gets the PELDETRO type.</summary>
        public PeldetroDataType DataType { get { return dataType; } }

        /********************************************************/
        /// <summary>Gets the PELDETRO type with array, unicode
        /// and unit flags removed.</summary>
        public PeldetroDataType NormalizedDataType
        {
            get { return dataType.Normalize(); }
        }

        /********************************************************/
        /// <summary>Gets the size in bytes of this type.</summary>
        /// <remarks>Return zero if the size is variable and can
        /// not be precalculated (example: fixed size strings).
        /// </remarks>
        public ushort DataSize { get { return dataSize; } }

        /********************************************************/
        /// <summary>Gets the unit name: stress, length, speed, etc.</summary>
        public string UnitName { get { return unitName; } }

        /// <summary>Gets the unit multiplier.</summary>
        public float UnitMultiplier { get { return unitMultiplier; } }

        /********************************************************/
        /// <summary>Gets the string representation of this data type.</summary>
        public override string ToString()
        {
            string str = PeldetroHelp.TypeName(dataType);
            if (unitName != null && unitName.Length > 0)
            {
                str += "(";
                str += unitName;
                if (UnitMultiplier != 1.0f)
                {
                    str += "*";
                    str += UnitMultiplier;
                }
                str += ")";
            }
            return str;
        }

        /********************************************************/
        internal PeldetroType FindChild(string path, bool suppressException,
            out int retOffset)
        {
            // The path uses dots for struct members and brackets for array indexes. For "a.b[2]"
            // the parts are "a", "b" and "2", and empty parts are dropped.
            retOffset = 0;
            string[] parts = path.Split(new char[] { '.', '[', ']' },
                StringSplitOptions.RemoveEmptyEntries);
            PeldetroType type = this;
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i];
                if (type.dataType.IsArray())
                {
                    PeldetroArrayType array = (PeldetroArrayType)type;
                    // A non-numeric array part parses as -1, so it fails the range check.
                    int index = PeldetroConvert.ParseInt(part, -1);
                    if (index < 0 || index > 65535 ||
                        index >= array.ElementCount)
                    {
                        if (suppressException)
                            return null;
                        throw new C4Exception(ErrorCode.Peldetro_DataNotFound);
                    }
                    PeldetroType child = array.ElementType;
                    // The element offset is index times element size. For index 3 of 4-byte
                    // elements that adds 12, which is wrong if the element size is 0.
                    retOffset += index * child.dataSize;
                    type = child;
                }
                else
                if (type.dataType.IsStructure())
                {
                    PeldetroStructureType stru = (PeldetroStructureType)type;
                    int index = stru.IndexOf(part);
                    if (index < 0)
                    {
                        if (suppressException)
                            return null;
                        throw new C4Exception(ErrorCode.Peldetro_DataNotFound);
                    }
                    PeldetroMemberDef memdef = stru[index];
                    retOffset += memdef.offset;
                    type = memdef.memberType;
                }
                else
                {
                    if (suppressException)
                        return null;
                    throw new C4Exception(ErrorCode.Peldetro_DataNotFound);
                }
            }
            // An empty path returns this type with offset 0.
            return type;
        }

        /********************************************************/
        /// <summary>Loads the type definition from a resource buffer.</summary>
        /// <param name="buffer">The buffer.</param>
        /// <returns>The PeldetroType.</returns>
        public static PeldetroType FromBuffer(ByteArrayView buffer)
        {
            PeldetroBuffer peldetroBuf=new PeldetroBuffer(buffer);
            return PeldetroHelp.ReadTypeDef(peldetroBuf);
        }
    }
}
