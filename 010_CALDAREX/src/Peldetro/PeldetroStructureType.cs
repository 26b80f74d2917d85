using System;

namespace CALDAREX.Peldetro
{
    /// <summary>
    /// Represents a structure definition.
    /// </summary>
    public class PeldetroStructureType : PeldetroType
    {
        /// <summary>Overrides the base implementation.</summary>
        public override bool Equals(PeldetroType other)
        {
            // The base check compares data type first, so the cast below only runs when other is
            // also a structure.
            if (!base.Equals(other))
                return false;
            PeldetroStructureType sto = (PeldetroStructureType)other;
            // Names and member count must match before the per-member loop can index both arrays
            // safely.
            if (typeName != sto.typeName || aliasName != sto.aliasName || members.Length != sto.members.Length)
                return false;
            int len = members.Length;
            for (int i = 0; i < len; i++)
            {
                PeldetroMemberDef mem1 = members[i];
                PeldetroMemberDef mem2 = sto.members[i];
                if (mem1.name != mem2.name)
                    return false;
                // Offsets are compared as well as names and types, so two structs with the same
                // members in a different layout are not equal.
                if (mem1.offset != mem2.offset)
                    return false;
                if (!mem1.memberType.Equals(mem2.memberType))
                    return false;
            }

            return true;
        }

        private string typeName;
        private string aliasName;
        private PeldetroMemberDef[] members;

        /********************************************************/
        /// <summary>Constructs a new structure type.</summary>
        /// <remarks>A structure contains a list of named members.
        /// </remarks>
        /// <param name="typeName">The name of the type.</param>
        /// <param name="aliasName">The alias name of the type.
        /// May be empty.</param>
        /// <param name="members">An array of member definitions.</param>
        /// <exception cref="C4Exception">
        /// Too many members in struct: Peldetro_TooManyStructMembers
        /// </exception>
        public PeldetroStructureType(string typeName, string aliasName, params PeldetroMemberDef[] members)
            : base(PeldetroDataType.Structure)
        {
            // A structure holds at most 255 members, matching the single-byte member count in the
            // V2 encoding.
            if (members.Length > 255)
                throw new C4Exception(ErrorCode.Peldetro_TooManyStructMembers);
            this.typeName = typeName;
            this.aliasName = aliasName;
            this.members = members;
            CalculateDataSize();
        }

        /********************************************************/
        /// <summary>Gets the name of the struct type.</summary>
        public string TypeName { get { return typeName; } }

        /********************************************************/
        /// <summary>Gets the alias name of the struct type.</summary>
        public string AliasName { get { return aliasName; } }

        /********************************************************/
        /// <summary>Gets the members of the structure.</summary>
        public PeldetroMemberDef[] Members { get { return members; } }

        /// <summary>
        /// Assigns each member its byte offset and sums the sizes. For members of 4, 2 and 8 bytes
        /// the offsets are 0, 4 and 6 and the size is 14.
        /// </summary>
        private void CalculateDataSize()
        {
            int ds = 0;
            for (int i = 0; i < members.Length; i++)
            {
                members[i].offset = (ushort)ds;
                ushort memberSize = members[i].MemberType.DataSize;
                // A zero-size member, such as a variable-size type, makes the whole struct size
                // unknown. The size becomes 0 and later offsets are left as they were.
                if (memberSize == 0)
                {
                    ds = 0;
                    break;
                }
                ds += members[i].MemberType.DataSize;
            }

            // The total is truncated to 16 bits, so it wraps if the members sum past 65535.
            dataSize = (ushort)ds;
        }

        /********************************************************/
        /// <summary>Gets the string representation of the struct type.</summary>
        public override string ToString()
        {
            string str = TypeName;
            str += "(";
            str += DataSize;
            str += "b)";
            return str;
        }

        /********************************************************/
        /// <summary>Gets the member information given its name.</summary>
        /// <param name="name">The name of the member.</param>
        /// <returns>The member information.</returns>
        /// <exception cref="C4Exception">
        /// The member was not found: Peldetro_DataNotFound
        /// </exception>
        public PeldetroMemberDef this[string name]
        {
            get
            {
                // Member lookup ignores case, so with duplicate names differing only in case the
                // first one wins.
                for (int i = 0; i < members.Length; i++)
                    if (string.Compare(members[i].name, name,
                        StringComparison.OrdinalIgnoreCase) == 0)
                        return members[i];
                throw new C4Exception(ErrorCode.Peldetro_DataNotFound);
            }
        }

        /********************************************************/
        /// <summary>Gets the member information given its index.</summary>
        /// <param name="index">The index of the member.</param>
        /// <returns>The member information.</returns>
        /// <exception cref="C4Exception">
        /// The member is not found: Peldetro_DataNotFound
        /// </exception>
        public PeldetroMemberDef this[int index]
        {
            get
            {
                if (index >= members.Length || index < 0)
                    throw new C4Exception(ErrorCode.Peldetro_DataNotFound);
                return members[index];
            }
        }

        /********************************************************/
        /// <summary>Gets the index of the specified member name.</summary>
        /// <param name="name">The name of the member.</param>
        /// <returns>The index of the member.
        /// The index will be -1 if the member was not found.
        /// </returns>
        public int IndexOf(string name)
        {
            for (int i = 0; i < members.Length; i++)
                if (string.Compare(members[i].name, name,
                    StringComparison.OrdinalIgnoreCase) == 0)
                    return i;
            return -1;
        }
    }
}
