/*
 * An immutable pair of a charge percentage and the per-cell voltage in millivolts at that charge,
 * forming one point of a battery voltage table.
 */
namespace TalteVan.Framework.BatteriesData
{
    public class VoltageInfo
    {
        #region Constructor

        public VoltageInfo(int percentFull, int millivolts)
        {
            PercentFull = percentFull;
            Millivolts = millivolts;
        }

        #endregion

        #region Properties

        public int PercentFull { get; private set; }
        public int Millivolts { get; private set; }

        #endregion
    }
}
