/*
 * Plain settings holder with no logic: one matching group of fit type, range, percentage, exponent
 * and cell count for the top of a profile and one for the bottom, plus rules for discarding cells.
 */
namespace TalteVan.Framework.Calculations
{
    public class RiverExtrapolationSetup
    {
        public ProfileExtrapolation.ExtrapolationType FitTypeTop { get; set; }
        public ProfileExtrapolation.ProfileRangeType EntireProfileTop { get; set; }
        public double PercentageTop { get; set; }
        public byte SpareTop { get; set; }

        public double ExponentTop { get; set; }
        public int CellsTop { get; set; }

        public ProfileExtrapolation.ExtrapolationType FitTypeBottom { get; set; }
        public ProfileExtrapolation.ProfileRangeType EntireProfileBottom { get; set; }
        public double PercentageBottom { get; set; }
        public byte SpareBottom { get; set; }

        public double ExponentBottom { get; set; }
        public int CellsBottom { get; set; }

        public ProfileExtrapolation.DiscardCellType DiscardType { get; set; }
        /// <summary>
        /// Stays null until assigned, unlike the numeric settings, which default to zero.
        /// </summary>
        public byte[] Spare { get; set; }
        public int DiscardCells { get; set; }
        public double DiscardPercent { get; set; }
    }
}
