/*
 * Holds an ordered list of structure types and converts it to and from one resource block. The
 * block begins with a header and an index of one entry per type holding its name, offset and
 * length. Each type's definition, as written by PeldetroHelp.SaveTypeDef, follows the index.
 * Reading slices each definition by its index offset and decodes it with ReadTypeDef. Lookups by
 * name or alias ignore case, scan linearly and throw when nothing matches.
 */
using System;
using System.Collections.Generic;

using CALDAREX.Collections;

namespace CALDAREX.Peldetro
{
	public class PeldetroTypeSet
	{
		#region Collection

		public PeldetroStructureType this[ int index ]
		{
			get { return types[ index ]; }
		}

		public PeldetroStructureType this[ string index ]
		{
			get
			{
				int len = types.Count;

				for( int i = 0; i < len; i++ )
				{
					PeldetroStructureType type = types[ i ];

					// On duplicate names the first one added wins.
					if( string.Compare( type.TypeName, index, true ) == 0 )
						return type;
				}

				throw new C4Exception( ErrorCode.Peldetro_DataNotFound );
			}
		}

		// find by alias
		public PeldetroStructureType FindByAlias( string index )
		{
			int len = types.Count;

			for( int i = 0; i < len; i++ )
			{
				PeldetroStructureType type = types[ i ];

				if( string.Compare( type.AliasName, index, true ) == 0 )
					return type;
			}

			throw new C4Exception( ErrorCode.Peldetro_DataNotFound );
		}

		public void Add( PeldetroStructureType type )
		{
			types.Add( type );
		}

		public int Count
		{
			get { return types.Count; }
		}
		#endregion

		/// <summary>
		/// writes set to a byte array. fopr storage in resources
		/// </summary>
		public byte[] WriteToResourceBuffer()
		{
			// A first pass sizes every definition so the whole buffer can be allocated at once.
			int totalInfoSize = 0;
			int totalNamesSize = 0;

			int cnt = types.Count;
			for( int i = 0; i < cnt; i++ )
			{
				PeldetroStructureType type = types[ i ];

				int peldetroInfoSize = 0, peldetroNamesSize = 0;

				PeldetroHelp.CalculatePeldetroInfoSize( type, ref peldetroInfoSize, ref peldetroNamesSize );

				totalInfoSize += peldetroInfoSize + peldetroNamesSize;
				totalNamesSize += ( type.TypeName.Length + 3 + 4 );// space for ending 0 and offset
			}

			// resourcesize, ytscount, namestable size
			totalNamesSize += 2 + 8;

			// info size + name size + 10 bytes header
			int outBufSize = totalInfoSize + totalNamesSize;

			// The limit is needed because the index stores offsets and lengths as ushort.
			if( outBufSize > UInt16.MaxValue )
			{
				throw new C4Exception( ErrorCode.Peldetro_TypesDontFit );
			}

			byte[] outBuffer = new byte[ outBufSize ];

			// write to it
			int resSize = totalNamesSize;
			// The header and index occupy the first totalNamesSize bytes; definitions begin right
			// after them at resSize.
			var namesBuf = new BinaryStreamBuffer( outBuffer.Range( 0, resSize ) );

			// first 4 bytes should be total resource size
			namesBuf.Write( (UInt32) outBufSize );

			// number of structs
			namesBuf.Write( (ushort) types.Count );

			// write all structs
			for( int i = 0; i < cnt; i++ )
			{
				PeldetroStructureType type = types[ i ];

				int peldetroInfoSize = 0, peldetroNamesSize = 0;

				PeldetroHelp.CalculatePeldetroInfoSize( type, ref peldetroInfoSize, ref peldetroNamesSize );

				// Each definition gets its own slice of exactly its info plus names bytes.
				var ds = new PeldetroBuffer( outBuffer.Range( resSize, peldetroInfoSize + peldetroNamesSize ), peldetroInfoSize );
				PeldetroHelp.SaveTypeDef( type, ds );

				// After writing, the untouched bytes must equal the predicted names size.
				// Otherwise SaveTypeDef and CalculatePeldetroInfoSize disagree and the layout is
				// rejected.
				if( ds.BytesLeft != peldetroNamesSize )
				{
					throw new C4Exception( ErrorCode.Peldetro_TypesDontFit );
				}

				namesBuf.Write( type.TypeName );
				// The offset is measured from the start of the block, so the reader can slice it
				// directly.
				namesBuf.Write( (ushort) resSize );
				namesBuf.Write( (ushort) ( peldetroInfoSize + peldetroNamesSize ) );

				resSize += peldetroInfoSize + peldetroNamesSize;
			}

			if( resSize > outBufSize )
			{
				throw new C4Exception( ErrorCode.Peldetro_TypesDontFit );
			}

			return outBuffer;
		}

		public void ReadFromResourceBuffer( ByteArrayView resourceData )
		{
			var buffer = new BinaryStreamBuffer( resourceData );

			int totalSize = (int) buffer.Read<UInt32>();

			// The stored total must equal the view's size exactly; a block that is padded or
			// truncated is rejected.
			if( totalSize != buffer.Size )
			{
				throw new C4Exception( ErrorCode.Peldetro_DataSizeMismatch );
			}

			// read info records
			int numStruct = buffer.Read<ushort>();

			for( int testID = 0; testID < numStruct; testID++ )
			{
				// The index name is skipped; lookups use the TypeName decoded from the definition.
				buffer.Read<string>();
				int typeOffset = buffer.Read<ushort>();
				int typeSize = buffer.Read<ushort>();

				var ds = new PeldetroBuffer( resourceData.Range( typeOffset, typeSize ) );

				PeldetroType type = PeldetroHelp.ReadTypeDef( ds );

				if( !type.DataType.IsStructure() )
					throw new C4Exception( ErrorCode.Peldetro_DataTypeNotSupported );

				// Types are appended to the existing list, so reading into a non-empty set keeps
				// what was already there.
				types.Add( (PeldetroStructureType) type );
			}
		}

		List<PeldetroStructureType> types = new List<PeldetroStructureType>();
	}
}
