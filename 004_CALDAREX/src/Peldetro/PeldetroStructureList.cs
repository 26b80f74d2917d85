/*
 * Holds top-level structure values and resolves dotted or bracketed paths against them. The path
 * indexer splits off the first component, matches it to a structure by type name or alias, and
 * passes the remainder to that value's own path indexer.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CALDAREX.Peldetro
{
	public class PeldetroStructureList : List<PeldetroValue>
	{
		char[] pathDelimiters = new char[] { '\\', '/', '.', '[', ']' };

		private void Add( PeldetroValue newItem )
		{
			if( !( newItem.Type is PeldetroStructureType ) )
			{
				throw new InvalidOperationException();
			}

			base.Add( newItem );
		}

		/// <summary>
		/// path is read partially. a part is preceeding structure name or index.
		/// <ex>
		/// this[ "ADC.Position[ 2 ]" ], preffix will be "ADC" and the rest "Position[ 2 ]
		/// </ex>
		/// </summary>
		public PeldetroValue this[ string path ]
		{
			get
			{
				// Cuts the first component off the path in place, leaving the remainder in path.
				string compName = GetStructPreffix( ref path );

				// find first component
				PeldetroValue val = FindStructByName( compName );

				if( val == null )
					throw new IndexOutOfRangeException();

				// A bare name returns the structure itself.
				if( path.Length == 0 )
					return val;

				return val[ path ];
			}
		}

		/// <summary>
		/// path separator must be one from pathDelimiters
		/// </summary>
		private string GetStructPreffix( ref string path )
		{
			// The split is at the first of any delimiter. "ADC.Position[ 2 ]" gives "ADC" and
			// leaves "Position[ 2 ]", while "ADC[3]" gives "ADC" and keeps "[3]".
			int i = path.IndexOfAny( pathDelimiters );

			string preffix;
			if( i < 0 )
			{
				preffix = path;
				path = "";
			}
			else
			{
				preffix = path.Substring( 0, i );
				char deli = path[ i ];

				// A bracket is kept in the remainder so the next indexer still sees the index;
				// other delimiters are dropped.
				if( deli == '[' )
					path = path.Substring( i );
				else
					path = path.Substring( i + 1 );
			}

			return preffix;
		}

		public PeldetroValue FindStructByName( string name )
		{
			if( name.Length == 0 )
				return null;

			int cnt = Count;
			PeldetroValue val = null;
			for( int i = 0; i < cnt; i++ )
			{
				val = this[ i ];
				PeldetroType type = val.Type;

				if( type is PeldetroStructureType )
				{
					PeldetroStructureType strType = (PeldetroStructureType) type;

					// The comparison ignores case; type names are tested before aliases, and the
					// first structure in list order wins.
					if( string.Compare( strType.TypeName, name, true ) == 0 )
					{
						return val;
					}
					else if( strType.AliasName != null )
					{
						if( string.Compare( strType.AliasName, name, true ) == 0 )
							return val;
					}
				}
			}

			return null;
		}

		public string FullString
		{
			get
			{
				int cnt = Count;
				StringBuilder sb = new StringBuilder();

				for( int i = 0; i < cnt; i++ )
				{
					PeldetroValue structVal = this[ i ];
					sb.Append( structVal.FullString );
					sb.AppendLine();
				}

				return sb.ToString();
			}
		}
	}
}
