/*
 * Models a battery chemistry as a table of per-cell voltage against charge percentage and converts
 * between pack voltage and percent charge by linear interpolation between neighbouring table
 * points. The constructor checks the table once. The two conversions scale by the cell count in
 * opposite directions: pack millivolts are divided down to one cell before lookup, and per-cell
 * results are multiplied back up. Inputs outside the table clamp to its end points, and negative
 * inputs return -1.
 */
using System;
using System.Linq;

namespace TalteVan.Framework.BatteriesData
{
    public class Battery
    {
        #region Constructor

        public Battery(string invariantName, string name, params VoltageInfo[] voltageTable)
        {
            // The table must have at least two points, start at 0 percent, end at 100 percent and
            // strictly increase in both millivolts and percent; any breach throws an
            // ArgumentException without a message.
            if (voltageTable.Length < 2)
                throw new ArgumentException();
            if (voltageTable[0].PercentFull != 0)
                throw new ArgumentException();
            if (voltageTable[voltageTable.Length - 1].PercentFull != 100)
                throw new ArgumentException();
            for (int i = 1; i < voltageTable.Length; i++)
            {
                if (voltageTable[i - 1].Millivolts >= voltageTable[i].Millivolts || voltageTable[i - 1].PercentFull >= voltageTable[i].PercentFull)
                    throw new ArgumentException();
            }

            InvariantName = invariantName;
            Name = name;
            // The checks above already require ascending percent, so the order stays the same.
            // ToArray stores a new array, so later changes to the caller's params array don't
            // reach the table.
            _voltageTable = voltageTable.OrderBy(p => p.PercentFull).ToArray();
        }

        #endregion

        #region Methods - Public

        public override string ToString()
        {
            return Name;
        }

        public int MillivoltsToPercentFull(int millivolts, int numberOfCells)
        {
            if (millivolts < 0)
                return -1;

            // Integer division truncates to whole millivolts per cell; a cell count of zero throws
            // DivideByZeroException.
            millivolts /= numberOfCells;

            if (millivolts <= _voltageTable[0].Millivolts)
                return 0;

            for (int i = 1; i < _voltageTable.Length; i++)
            {
                // Weighted interpolation between the two bracketing points, truncated by integer
                // division. Example: points (20%, 3600) and (40%, 3700) with 3650 mV per cell give
                // (50*40 + 50*20) / 100 = 30.
                if (millivolts <= _voltageTable[i].Millivolts)
                    return ((millivolts - _voltageTable[i - 1].Millivolts) * _voltageTable[i].PercentFull + (_voltageTable[i].Millivolts - millivolts) * _voltageTable[i - 1].PercentFull) / (_voltageTable[i].Millivolts - _voltageTable[i - 1].Millivolts);
            }

            // Reached only when the per-cell voltage is above the top point, so it clamps to full.
            return 100;
        }

        public int PercentFullToMillivolts(int percentFull, int numberOfCells)
        {
            if (percentFull < 0)
                return -1;

            if (percentFull <= _voltageTable[0].PercentFull)
                return numberOfCells * _voltageTable[0].Millivolts;

            for (int i = 1; i < _voltageTable.Length; i++)
            {
                // The inverse interpolation is computed per cell and truncated before multiplying
                // by the cell count. Example: 30% between (20%, 3600) and (40%, 3700) gives
                // (10*3700 + 10*3600) / 20 = 3650 per cell.
                if (percentFull <= _voltageTable[i].PercentFull)
                    return numberOfCells * (((percentFull - _voltageTable[i - 1].PercentFull) * _voltageTable[i].Millivolts + (_voltageTable[i].PercentFull - percentFull) * _voltageTable[i - 1].Millivolts) / (_voltageTable[i].PercentFull - _voltageTable[i - 1].PercentFull));
            }

            // Percentages above the last point clamp to the full-charge voltage.
            return numberOfCells * _voltageTable[_voltageTable.Length - 1].Millivolts;
        }

        #endregion

        #region Fields

        private readonly VoltageInfo[] _voltageTable;

        #endregion

        #region Properties

        public string Name { get; private set; }

        public string InvariantName { get; private set; }

        #endregion
    }
}
