using System;

namespace CALDAREX.Peldetro
{
	/// <summary>
	/// One member of a structure: its type, name, and byte offset from the start of the structure.
	/// </summary>
	public class PeldetroMemberDef
	{
		internal PeldetroType memberType;
		/// <summary>
		/// Internal so that PeldetroStructureType can reassign the offset when it recalculates its
		/// layout.
		/// </summary>
		internal UInt16 offset;
		internal string name;

		public PeldetroType MemberType { get { return memberType; } }
		public String Name { get { return name; } }
		public UInt16 Offset { get { return offset; } }

		public PeldetroMemberDef( string name, PeldetroType memberType, UInt16 offset )
		{
			this.memberType = memberType;
			this.name = name;
			this.offset = offset;
		}

		public override string ToString()
		{
			string str = memberType.ToString();
			str += " ";
			str += this.name;

			return str;
		}
	}
}
