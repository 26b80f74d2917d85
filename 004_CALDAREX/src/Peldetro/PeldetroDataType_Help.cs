/*
 * Converts between CLR types and Peldetro type codes and classifies a code. Every classifier first
 * strips the flag bits through Normalize, so a code carrying unit flags classifies the same as its
 * plain code. HasUnit and HasUnitMultiplier read the raw byte instead. DataSize and CSharpName
 * fall back to PeldetroHelp's descriptor table, so the code values must stay in step with that
 * table's order.
 */
using System;

using CALDAREX.Collections;

using Taltevan.Peldetro.Internal;

namespace CALDAREX.Peldetro
{
	/// <summary>
	/// Maps CLR types to Peldetro data type codes and reads the code bits: the low five bits select the
	/// type, bit 0x20 flags a unit name and bit 0x40 a unit multiplier.
	/// </summary>
	public static class PeldetroDataType_Help
	{
		#region Conversion

		/// <summary>
		/// Matches the exact type only, so nullable and enum types give NoData. Any type not listed
		/// also gives NoData.
		/// </summary>
		public static PeldetroDataType FromClrType< T >()
		{
			Type dataType = typeof( T );

			if( dataType == typeof( byte ) )
				return PeldetroDataType.Byte;
			if( dataType == typeof( sbyte ) )
				return PeldetroDataType.NumericTypes_Start;
			if( dataType == typeof( short ) )
				return PeldetroDataType.Short;
			if( dataType == typeof( ushort ) )
				return PeldetroDataType.Word;
			if( dataType == typeof( int ) )
				return PeldetroDataType.Long;
			if( dataType == typeof( uint ) )
				return PeldetroDataType.DWord;
			if( dataType == typeof( long ) )
				return PeldetroDataType.Int64;
			if( dataType == typeof( ulong ) )
				return PeldetroDataType.QWord;
			if( dataType == typeof( float ) )
				return PeldetroDataType.ShortReal;
			if( dataType == typeof( double ) )
				return PeldetroDataType.Real;
			if( dataType == typeof( DateTime ) )
				return PeldetroDataType.Time64;
			if( dataType == typeof( string ) )
				return PeldetroDataType.String;

			return PeldetroDataType.NoData;
		}

		/// <summary>
		/// Runtime-type twin of the generic overload, with the same mapping, which must be kept
		/// identical to it. A null type matches none of the comparisons and gives NoData.
		/// </summary>
		public static PeldetroDataType FromClrType( Type clrType )
		{
			if( clrType == typeof( byte ) )
				return PeldetroDataType.Byte;
			if( clrType == typeof( sbyte ) )
				return PeldetroDataType.NumericTypes_Start;
			if( clrType == typeof( short ) )
				return PeldetroDataType.Short;
			if( clrType == typeof( ushort ) )
				return PeldetroDataType.Word;
			if( clrType == typeof( int ) )
				return PeldetroDataType.Long;
			if( clrType == typeof( uint ) )
				return PeldetroDataType.DWord;
			if( clrType == typeof( long ) )
				return PeldetroDataType.Int64;
			if( clrType == typeof( ulong ) )
				return PeldetroDataType.QWord;
			if( clrType == typeof( float ) )
				return PeldetroDataType.ShortReal;
			if( clrType == typeof( double ) )
				return PeldetroDataType.Real;
			if( clrType == typeof( DateTime ) )
				return PeldetroDataType.Time64;
			if( clrType == typeof( string ) )
				return PeldetroDataType.String;

			return PeldetroDataType.NoData;
		}
		#endregion

		#region Attributes

		public static PeldetroDataType Normalize( this PeldetroDataType dataType )
		{
			// Keeps the low five bits, dropping the 0x20 unit and 0x40 multiplier flags; for
			// example 0x65 becomes 0x05.
			return (PeldetroDataType) ( (byte) dataType & 0x1f );
		}

		public static bool IsStructure( this PeldetroDataType dataType )
		{
			return Normalize( dataType ) == PeldetroDataType.Structure;
		}


		public static bool IsArray( this PeldetroDataType dataType )
		{
			return ( Normalize( dataType ) == PeldetroDataType.ComplexTypes_Start );
		}

		public static bool IsFixedString( this PeldetroDataType dataType )
		{
			return ( Normalize( dataType ) == PeldetroDataType.FixedString );
		}

		public static bool IsNumeric( this PeldetroDataType dataType )
		{
			PeldetroDataType normDataType = Normalize( dataType );

			// Accepts normalized codes 3 through 13 inclusive, the descTable entries Char through
			// Time64, so Time64 counts as numeric.
			return (
				(byte) normDataType < 3 ||
				(byte) normDataType > 13 ) ? false : true;
		}

		public static bool IsSimpleValue( this PeldetroDataType dataType )
		{
			PeldetroDataType normDataType = Normalize( dataType );

			// Accepts normalized codes up to 15, which covers the descTable entries NoData through
			// CustomData.
			return (
				(byte) normDataType < 0 ||
				(byte) normDataType > 15 ) ? false : true;
		}

		/// <summary>
		/// Char through QWord; Time64 is numeric but not an integer.
		/// </summary>
		public static bool IsInteger( this PeldetroDataType dataType )
		{
			PeldetroDataType normDataType = Normalize( dataType );
			return normDataType >= PeldetroDataType.Char && normDataType <= PeldetroDataType.QWord;
		}

		/// <summary>
		/// Only the four signed widths are true; Byte, Word, DWord and QWord fall through to false.
		/// </summary>
		public static bool IsSignedInteger( this PeldetroDataType dataType )
		{
			switch( Normalize( dataType ) )
			{
				case PeldetroDataType.Char:
				case PeldetroDataType.Short:
				case PeldetroDataType.Long:
				case PeldetroDataType.Int64:
					return true;
			}
			return false;
		}

		public static bool IsFloatingPoint( this PeldetroDataType dataType )
		{
			PeldetroDataType normDataType = Normalize( dataType );
			return normDataType == PeldetroDataType.ShortReal || normDataType == PeldetroDataType.Real;
		}

		/// <summary>
		/// Reads the per-code size from PeldetroHelp's table, which is 0 for strings, arrays and
		/// structures. Their real sizes come from the type objects instead.
		/// </summary>
		public static UInt16 DataSize( this PeldetroDataType dataType )
		{
			return PeldetroHelp.DataSize( dataType );
		}

		/// <summary>
		/// The C# type that holds a value of this code; codes without one give their PELDETRO name.
		/// </summary>
		public static string CSharpName( this PeldetroDataType dataType )
		{
			switch( Normalize( dataType ) )
			{
				case PeldetroDataType.String:
				case PeldetroDataType.FixedString: return "string";
				case PeldetroDataType.Char: return "sbyte";
				case PeldetroDataType.Byte: return "byte";
				case PeldetroDataType.Short: return "short";
				case PeldetroDataType.Word: return "ushort";
				case PeldetroDataType.Long: return "int";
				case PeldetroDataType.DWord: return "uint";
				case PeldetroDataType.Int64: return "long";
				case PeldetroDataType.QWord: return "ulong";
				case PeldetroDataType.ShortReal: return "float";
				case PeldetroDataType.Real: return "double";
				case PeldetroDataType.Time64: return "DateTime";
			}
			// Codes with no C# counterpart, such as Structure, fall back to the table name.
			return PeldetroHelp.TypeName( dataType );
		}

		public static bool HasUnit( this PeldetroDataType dataType )
		{
			// Tests the raw byte, so it must be called on the code as stored and not on a
			// Normalize result, which has lost this bit.
			return ( 0 != ( 0x20 & (byte) dataType ) ) ? true : false;
		}

		public static bool HasUnitMultiplier( this PeldetroDataType dataType )
		{
			return ( 0 != ( 0x40 & (byte) dataType ) ) ? true : false;
		}
		#endregion
	}
}
