using System;
using System.Collections.Generic;
using Taltevan.Peldetro.Internal;
using CALDAREX.Collections;

namespace CALDAREX.Peldetro
{
    /// <summary>
    /// Defines PELDETRO unit helper functions.
    /// </summary>
    public static class PeldetroUnit
    {
        private static int CompareRowUnitName(PeldetroUnitTable.Row row, string name)
        {
            return string.Compare(row.name, name, StringComparison.OrdinalIgnoreCase);
        }

        /********************************************************/
        /// <summary>Converts between two units.</summary>
        /// <param name="srcVal">The source value.</param>
        /// <param name="srcUnit">The source unit name.</param>
        /// <param name="srcMultiplier">The source unit multiplier.</param>
        /// <param name="destUnit">The destination unit name.</param>
        /// <param name="destMultiplier">The destination unit multiplier.</param>
        /// <returns>The converted value.</returns>
        /// <exception cref="C4Exception">
        /// The units are unknown or not related: Peldetro_UnitsAreNotRelated
        /// </exception>
        public static PeldetroVariant Convert(PeldetroVariant srcVal, string srcUnit,
            double srcMultiplier, string destUnit, double destMultiplier)
        {
            PeldetroUnitConversion convObj = GetConversion(
                srcUnit, srcMultiplier, destUnit, destMultiplier);
            return Convert(srcVal, convObj);
        }

        /********************************************************/
        /// <summary>Gets the conversion from one unit to another.</summary>
        /// <param name="unitSrc">The source unit name.</param>
        /// <param name="srcMultiplier">The source unit multiplier.</param>
        /// <param name="unitDst">The destination unit name.</param>
        /// <param name="dstMultiplier">The destination unit multiplier.</param>
        /// <returns>The conversion object to use when converting.</returns>
        /// <exception cref="C4Exception">
        /// The unit is unknown: Peldetro_UnitNotFound
        /// One of the units is empty and the units are different:
        ///    Peldetro_UnitsAreNotRelated
        /// The units are not related: Peldetro_UnitsAreNotRelated
        /// </exception>
        public static PeldetroUnitConversion GetConversion(
            string unitSrc, double srcMultiplier,
            string unitDst, double dstMultiplier)
        {
            PeldetroUnitConversion conversion = new PeldetroUnitConversion();

            // Matching names, including both empty or both null, scale only by the multipliers.
            // Source 1000 with destination 1 gives mul 1000.
            if (string.Compare(unitSrc, unitDst,
                StringComparison.OrdinalIgnoreCase) == 0)
            {
                // units are the same, convert only the multipliers
                conversion.mul = srcMultiplier / dstMultiplier;
                conversion.off = 0;
                // A zero multiplier makes this reciprocal infinite, and a zero destination
                // multiplier makes mul infinite.
                conversion.reciprocalMul = 1 / conversion.mul;
                OptimizeConversion(ref conversion);
                return conversion;
            }
            // An empty unit name can only match another empty name, which was handled above.
            if (string.IsNullOrEmpty(unitSrc) || string.IsNullOrEmpty(unitDst))
                throw new C4Exception(ErrorCode.Peldetro_UnitsAreNotRelated);

            // find the units, find their base units, convert between them
            int indexSrc = BinarySearch.Search<PeldetroUnitTable.Row, string>(PeldetroUnitTable.rows,
                unitSrc, CompareRowUnitName);
            int indexDst = BinarySearch.Search<PeldetroUnitTable.Row, string>(PeldetroUnitTable.rows,
                unitDst, CompareRowUnitName);
            if (indexSrc < 0 || indexDst < 0)
                throw new C4Exception(ErrorCode.Peldetro_UnitNotFound);

            conversion.passThru = false;
            PeldetroUnitTable.Row rowSrc = PeldetroUnitTable.rows[indexSrc];
            PeldetroUnitTable.Row rowDst = PeldetroUnitTable.rows[indexDst];
            // Units convert only when they share a base unit row.
            if (rowSrc.baseIndex != rowDst.baseIndex)
                throw new C4Exception(ErrorCode.Peldetro_UnitsAreNotRelated);

            conversion.mul = 1;
            conversion.off = 0;
            // Step 1 goes from the source unit to the base unit. A source of mul 2, off 10 becomes
            // mul 0.5, off -5.
            if (indexSrc != rowSrc.baseIndex)
            {
                // Xbase = (Y - off) / mul
                conversion.mul = 1 / rowSrc.unitMultiplier;
                conversion.off = 0 - rowSrc.unitOffset / rowSrc.unitMultiplier;
            }
            // Step 2 goes from the base unit to the destination unit. The existing offset is
            // scaled by the destination multiplier.
            if (indexDst != rowDst.baseIndex)
            {
                // Y = (X - off) * mul
                conversion.mul *= rowDst.unitMultiplier;
                conversion.off = conversion.off * rowDst.unitMultiplier + rowDst.unitOffset;
            }

            // The type multipliers are folded in last. The offset is scaled only by the
            // destination multiplier, because it already sits in destination-side units.
            conversion.mul *= (srcMultiplier / dstMultiplier);
            conversion.off *= 1 / dstMultiplier;

            // mul is never zero if there is an existing unit descriptor for the
            // source unit.

            conversion.reciprocalMul = 1 / conversion.mul;
            OptimizeConversion(ref conversion);
            return conversion;
        }

        /// <summary>
        /// Precomputes the fast paths that Convert checks: pass-through for an identity conversion,
        /// and an integer path only when mul and off are whole numbers with |mul| &gt;= 1.
        /// </summary>
        private static void OptimizeConversion(ref PeldetroUnitConversion conversion)
        {
            if (conversion.mul == 1 && conversion.off == 0)
            {
                conversion.passThru = true;
                conversion.intMul = 1;
                conversion.intDiv = 0;
                conversion.intOff = 0;
                conversion.floatMul = 1;
                conversion.floatOff = 0;
                return ;
            }
            conversion.passThru = false;
            double dmul = conversion.mul;
            double doff = conversion.off;
            int mul = (int)Math.Round(dmul);
            int off = (int)Math.Round(doff);
            conversion.intMul = 0;
            // A fractional factor such as 0.5 never gets an integer path, so integer inputs go
            // through double math.
            if (! (dmul < 1.0 && dmul > -1.0 && dmul != 0))
            {
                // A whole mul with a fractional offset also falls back to floating point. The
                // intMul of 0 marks that no integer path exists.
                if (mul == dmul && off == doff)
                {
                    conversion.intDiv = 0;
                    conversion.intMul = mul;
                    conversion.intOff = off;
                }
            }
            conversion.floatMul = (float)conversion.mul;
            conversion.floatOff = (float)conversion.off;
        }

        /********************************************************/
        /// <summary>Converts a value using a conversion.</summary>
        /// <remarks>Although independent, this function results in
        /// the same output as <c>Convert(unitSrc, srcMul, unitDst, dstMul)(srcVal)</c>.
        /// You must evaluate the function <c>GetConversion()</c> and use
        /// it every time you want to make a conversion using the first form.
        /// </remarks>
        /// <param name="srcVal">The source value.</param>
        /// <param name="conversion">A conversion object.</param>
        /// <returns>The converted value.</returns>
        public static PeldetroVariant Convert(PeldetroVariant srcVal,
            PeldetroUnitConversion conversion)
        {
            if (conversion.passThru)
                return srcVal;
            // The integer path uses 64-bit arithmetic and falls back to double math when the
            // result does not fit in 32 bits.
            if (conversion.intMul != 0)
            {
                if (srcVal.IsInteger32Enough)
                {
                    long valNew = srcVal.ToInt();
                    valNew *= conversion.intMul;
                    if (conversion.intDiv != 0)
                        valNew /= conversion.intDiv;
                    valNew += conversion.intOff;
                    if (valNew >= int.MinValue && valNew <= int.MaxValue)
                        return (int)valNew;
                }
            }
            double dval = srcVal.ToDouble();
            dval *= conversion.mul;
            dval += conversion.off;
            return dval;
        }

        /********************************************************/
        /// <summary>
        /// Converts a value using a conversion in reverse (inverse function).
        /// </summary>
        /// <param name="srcVal">The source value.</param>
        /// <param name="conversion">A conversion object.</param>
        /// <returns>The converted value.</returns>
        public static PeldetroVariant ConvertReverse(PeldetroVariant srcVal,
            PeldetroUnitConversion conversion)
        {
            if (conversion.passThru)
                return srcVal;
            // The reverse integer path divides by intMul with truncation. Forward mul 3 turns 5
            // into 15, and 16 reverses to 5.
            if (conversion.intMul != 0)
            {
                if (srcVal.IsInteger32Enough)
                {
                    int valNew = srcVal.ToInt();
                    valNew -= conversion.intOff;
                    if (conversion.intDiv != 0)
                        valNew *= conversion.intDiv;
                    valNew /= conversion.intMul;
                    return valNew;
                }
            }
            double dval = srcVal.ToDouble();
            dval = (dval - conversion.off) * conversion.reciprocalMul;
            return dval;
        }

        /********************************************************/
        /// <summary>Determines if two units are convertible.</summary>
        public static bool AreUnitsRelated(string unitSrc, string unitDst)
        {
            // An exact ordinal match, including two nulls, is related. Case-insensitive equality
            // still needs the table lookup.
            if (unitSrc == unitDst)
                return true;
            if (string.IsNullOrEmpty(unitSrc) || string.IsNullOrEmpty(unitDst))
                return false;
            int indexSrc = BinarySearch.Search<PeldetroUnitTable.Row, string>(PeldetroUnitTable.rows,
                unitSrc, CompareRowUnitName);
            int indexDst = BinarySearch.Search<PeldetroUnitTable.Row, string>(PeldetroUnitTable.rows,
                unitDst, CompareRowUnitName);

            // error: unit was not found
            if (indexSrc < 0 || indexDst < 0)
                return false;

            PeldetroUnitTable.Row rowSrc = PeldetroUnitTable.rows[indexSrc];
            PeldetroUnitTable.Row rowDst = PeldetroUnitTable.rows[indexDst];
            if (rowSrc.baseIndex != rowDst.baseIndex)
                return false;
            return true;
        }

        /********************************************************/
        /// <summary>Gets the unit names related to the specified unit.</summary>
        public static string[] GetRelatedUnits(string unit)
        {
            // The returned list also contains the unit itself, in table order.
            int index = BinarySearch.Search<PeldetroUnitTable.Row, string>(PeldetroUnitTable.rows,
                unit, CompareRowUnitName);
            if (index < 0)
                throw new C4Exception(ErrorCode.Peldetro_UnitNotFound);
            PeldetroUnitTable.Row row = PeldetroUnitTable.rows[index];
            PeldetroUnitTable.Row[] rows = PeldetroUnitTable.rows;
            List<string> list = new List<string>();
            for (int i = 0; i < rows.Length; i++)
            {
                PeldetroUnitTable.Row current = rows[i];
                if (current.baseIndex == row.baseIndex)
                    list.Add(current.name);
            }
            return list.ToArray();
        }
    }
}
