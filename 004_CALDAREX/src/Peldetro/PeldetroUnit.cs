/*
 * Converts numeric values between units listed in PeldetroUnitTable. GetConversion builds a linear
 * mapping, dest = src*mul + off, through the shared base unit of two table rows and the two scale
 * multipliers. OptimizeConversion then marks identity mappings as pass-through and whole-number
 * mappings for an integer path. Convert and ConvertReverse apply a conversion forward and
 * backward. Units are found by binary search, so the table rows must be sorted by name under the
 * same case-insensitive comparison.
 */
using System;
using System.Collections.Generic;

using CALDAREX.Collections;

using Taltevan.Peldetro.Internal;

namespace CALDAREX.Peldetro
{
	public class PeldetroUnit
	{
		static int CompareRowUnitName( PeldetroUnitTable.Row row, string name )
		{
			return string.Compare( row.name, name, true );
		}

		public static PeldetroVariant Convert( PeldetroVariant srcVal, string srcUnit, double srcMultiplier, string destUnit, double destMultiplier )
		{
			PeldetroUnitConversion conv = GetConversion( srcUnit, srcMultiplier, destUnit, destMultiplier );

			return Convert( srcVal, conv );
		}

		public static PeldetroUnitConversion GetConversion( string unitSrc, double srcMultiplier, string unitDst, double dstMultiplier )
		{
			PeldetroUnitConversion resultConversion;
			resultConversion = new PeldetroUnitConversion();

			// Equal names, including two null or empty ones, need only the multiplier ratio; for
			// example, a source multiplier of 0.001 and a destination multiplier of 1 give mul
			// 0.001.
			if( string.Compare( unitSrc, unitDst, true ) == 0 )
			{
				resultConversion.mul = srcMultiplier / dstMultiplier;
				resultConversion.off = 0.0f;
				resultConversion.reciprocalMul = 1.0f / resultConversion.mul;

				OptimizeConversion( ref resultConversion );

				return resultConversion;
			}

			if( string.IsNullOrEmpty( unitSrc ) || string.IsNullOrEmpty( unitDst ) )
			{
				throw new C4Exception( ErrorCode.Peldetro_UnitsAreNotRelated );
			}

			// find source and dest
			int srcUnitIndex = BinarySearch.Search( PeldetroUnitTable.rows, unitSrc, CompareRowUnitName );
			int dstUnitIndex = BinarySearch.Search( PeldetroUnitTable.rows, unitDst, CompareRowUnitName );

			if( srcUnitIndex < 0 || dstUnitIndex < 0 )
			{
				throw new C4Exception( ErrorCode.Peldetro_UnitNotFound );
			}

			resultConversion.passThru = false;

			PeldetroUnitTable.Row srcRow = PeldetroUnitTable.rows[ srcUnitIndex ];
			PeldetroUnitTable.Row dstRow = PeldetroUnitTable.rows[ dstUnitIndex ];

			// Units convert only within one family, which is identified by the shared baseIndex.
			if( srcRow.baseIndex != dstRow.baseIndex )
			{
				throw new C4Exception( ErrorCode.Peldetro_UnitsAreNotRelated );
			}

			// transitive conversions
			resultConversion.mul = 1.0f;
			resultConversion.off = 0.0f;

			// A row's multiplier and offset map base values to that unit, so the source step
			// inverts them. A hypothetical source row with multiplier 2 and offset 10 gives mul
			// 0.5 and off -5. The base row's own multiplier and offset are never used.
			if( srcUnitIndex != srcRow.baseIndex )
			{
				resultConversion.mul = 1.0f / srcRow.unitMultiplier;
				resultConversion.off = -srcRow.unitOffset / srcRow.unitMultiplier;
			}

			if( dstUnitIndex != dstRow.baseIndex )
			{
				resultConversion.mul = resultConversion.mul * dstRow.unitMultiplier;
				resultConversion.off = resultConversion.off * dstRow.unitMultiplier + dstRow.unitOffset;
			}

			// The scale step: for example, source multiplier 1 and destination multiplier 1000
			// divide both mul and off by 1000.
			resultConversion.mul = resultConversion.mul * ( srcMultiplier / dstMultiplier );
			resultConversion.off = resultConversion.off / dstMultiplier;

			resultConversion.reciprocalMul = 1.0f / resultConversion.mul;

			OptimizeConversion( ref resultConversion );

			return resultConversion;
		}

		static void OptimizeConversion( ref PeldetroUnitConversion conversion )
		{
			if( ( conversion.mul == 1.0 ) && ( conversion.off == 0.0 ) )
			{
				conversion.passThru = true;

				conversion.intMul = 1;
				conversion.intDiv = 0;
				conversion.intOff = 0;
				return;
			}

			conversion.passThru = false;

			// check for integer calculation

			double mul = conversion.mul;
			double off = conversion.off;

			// test if converted mul and off are integer
			int intMul = (int) Math.Round( mul );
			int intOff = (int) Math.Round( off );

			conversion.intMul = 0;

			// if mul is smaller then 1, then converted int value will be 0
			if( ( mul < 1.0 ) && ( mul > -1.0 ) && ( mul != 0 ) )
			{
				return;
			}

			// Only whole-number mul and off qualify; mul 1000 with off 0 gives intMul 1000, while
			// mul 2.5 stays on the double path.
			if( ( intMul == mul ) && ( intOff == off ) )
			{
				conversion.intDiv = 0;
				conversion.intMul = intMul;
				conversion.intOff = intOff;
			}
		}

		public static PeldetroVariant Convert( PeldetroVariant srcVal, PeldetroUnitConversion conversion )
		{
			// A pass-through returns the same value with its variant type unchanged.
			if( conversion.passThru )
				return srcVal;

			if( conversion.intMul != 0 && srcVal.IsInteger32Enough )
			{
				Int64 resInt = srcVal.ToInt();

				// Int64 arithmetic; a result outside the Int32 range goes on to the double path.
				resInt *= conversion.intMul;

				if( conversion.intDiv != 0 )
					resInt /= conversion.intDiv;

				resInt += conversion.intOff;

				if( resInt >= Int32.MinValue && resInt <= Int32.MaxValue )
					return (Int32) resInt;
			}

			double res = srcVal.ToDouble();

			res *= conversion.mul;
			res += conversion.off;

			return res;
		}

		public static PeldetroVariant ConvertReverse( PeldetroVariant srcVal, PeldetroUnitConversion conversion )
		{
			if( conversion.passThru )
				return srcVal;

			if( conversion.intMul != 0 && srcVal.IsInteger32Enough )
			{
				Int32 resInt = srcVal.ToInt();

				resInt -= conversion.intOff;

				if( conversion.intDiv != 0 )
					resInt *= conversion.intDiv;

				// Integer division truncates toward zero, so 2500 with intMul 1000 gives 2.
				resInt /= conversion.intMul;

				return resInt;
			}

			double res = srcVal.ToDouble();

			// Uses the reciprocal stored by GetConversion, computing (v - off) / mul.
			res = ( res - conversion.off ) * conversion.reciprocalMul;

			return res;
		}

		public static bool AreUnitsRelated( string unitSrc, string unitDst )
		{
			// Reports false instead of throwing. Unlike GetConversion, two equal names are not a
			// special case here, so both must be found in the table.
			if( string.IsNullOrEmpty( unitSrc ) || string.IsNullOrEmpty( unitDst ) )
			{
				return false;
			}

			// find source and dest
			int srcUnitIndex = BinarySearch.Search( PeldetroUnitTable.rows, unitSrc, CompareRowUnitName );
			int dstUnitIndex = BinarySearch.Search( PeldetroUnitTable.rows, unitDst, CompareRowUnitName );

			if( srcUnitIndex < 0 || dstUnitIndex < 0 )
			{
				return false;
			}

			PeldetroUnitTable.Row srcRow = PeldetroUnitTable.rows[ srcUnitIndex ];
			PeldetroUnitTable.Row dstRow = PeldetroUnitTable.rows[ dstUnitIndex ];

			if( srcRow.baseIndex != dstRow.baseIndex )
			{
				return false;
			}

			return true;
		}

		public static string[] GetRelatedUnits( string unit )
		{
			int unitIndex = BinarySearch.Search( PeldetroUnitTable.rows, unit, CompareRowUnitName );

			if( unitIndex < 0 )
			{
				throw new C4Exception( ErrorCode.Peldetro_UnitNotFound );
			}

			PeldetroUnitTable.Row baseRow = PeldetroUnitTable.rows[ unitIndex ];

			PeldetroUnitTable.Row[] rows = PeldetroUnitTable.rows;

			List<string> relUnits = new List<string>();

			// The result lists every row in the same family in table order, including the given
			// unit itself.
			for( int i = 0; i < rows.Length; i++ )
			{
				if( rows[ i ].baseIndex == baseRow.baseIndex )
				{
					relUnits.Add( rows[ i ].name );
				}
			}

			return relUnits.ToArray();
		}
	}
}
