/*
 * A named structure type with an optional alias and a fixed member list. The constructor computes
 * the total size and every member offset once through CalculateDataSize, and member lookups by
 * name ignore case.
 */
using System;

namespace CALDAREX.Peldetro
{
	public class PeldetroStructureType : PeldetroType
	{
		private string typeName;
		private string aliasName;
		private PeldetroMemberDef[] members;

		public PeldetroStructureType( string typeName, string aliasName, PeldetroMemberDef[] members ) : base( PeldetroDataType.Structure )
		{
			// The limit exists because SaveTypeDef stores the member count in a single byte.
			if( members.Length > Byte.MaxValue )
				throw new C4Exception( ErrorCode.Peldetro_TooManyStructMembers );

			this.typeName = typeName;
			this.aliasName = aliasName;
			this.members = members;

			CalculateDataSize();
		}

		public String TypeName { get { return typeName; } }
		public String AliasName { get { return aliasName; } }

		public PeldetroMemberDef[] Members { get { return members; } }

		/// <summary>
		/// Members are laid out back to back with no padding. Each member's offset is overwritten,
		/// which also changes the shared PeldetroMemberDef objects.
		/// </summary>
		private void CalculateDataSize()
		{
			int totalSize = 0;

			for( int i = 0; i < members.Length; i++ )
			{
				members[ i ].offset = (UInt16) totalSize;
				totalSize += members[ i ].MemberType.DataSize;
			}

			dataSize = (UInt16) totalSize;
		}

		public override string ToString()
		{
			string str = TypeName;
			str += "(";
			// For a 6-byte structure named Pos this yields "Pos(6b)".
			str += DataSize;
			str += "b)";

			return str;
		}

		#region Indexing
		public PeldetroMemberDef this[ string name ]
		{
			get
			{
				for( int i = 0; i < members.Length; i++ )
				{
					// The first member with a matching name wins; there is no check for duplicate
					// names.
					if( string.Compare( members[ i ].name, name, true ) == 0 )
						return members[ i ];
				}

				// member not found
				throw new C4Exception( ErrorCode.Peldetro_DataNotFound );
			}
		}

		public PeldetroMemberDef this[ int index ]
		{
			get
			{
				// An out-of-range index throws C4Exception rather than IndexOutOfRangeException.
				if( index >= members.Length || index < 0 )
					throw new C4Exception( ErrorCode.Peldetro_DataNotFound );

				return members[ index ];
			}
		}

		public int IndexOf( string name )
		{
			for( int i = 0; i < members.Length; i++ )
			{
				if( string.Compare( members[ i ].name, name, true ) == 0 )
					return i;
			}

			// member not found
			return -1;
		}
		#endregion
	}
}
