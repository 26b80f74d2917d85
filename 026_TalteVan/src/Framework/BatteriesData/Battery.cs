using System;
using System.Linq;

namespace TalteVan.Framework.BatteriesData
{
    /// <summary>
    /// Represents a single battery type.
    /// </summary>
    public class Battery
    {
        /// <summary>
        /// Gets the name (English).
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the invariant name (English).
        /// </summary>
        public string InvariantName { get; private set; }

        /// <summary>
        /// Gets the voltage table describing the battery.
        /// </summary>
        private readonly VoltageInfo[] _voltageTable;

        /// <summary>
        /// Constructs a new battery.
        /// </summary>
        /// <param name="invariantName">Battery name (English)</param>
        /// <param name="name">Battery name (in current locale)</param>
        /// <param name="voltageTable">Table of voltages</param>
        /// <exception cref="ArgumentException"/>
        public Battery(string invariantName, string name, params VoltageInfo[] voltageTable)
        {
            // The table must have at least two points, run from 0% to 100%, and rise strictly in
            // both millivolts and percent. The lookups below depend on this.
            if (voltageTable.Length < 2)
                throw new ArgumentException();

            if (voltageTable[0].PercentFull != 0)
                throw new ArgumentException();

            if (voltageTable[voltageTable.Length-1].PercentFull != 100)
                throw new ArgumentException();

            for (int n = 1; n < voltageTable.Length; n++)
            {
                if (voltageTable[n - 1].Millivolts >= voltageTable[n].Millivolts ||
                    voltageTable[n-1].PercentFull >= voltageTable[n].PercentFull)
                    throw new ArgumentException();
            }

            this.InvariantName = invariantName;
            this.Name = name;
            // The table has already been checked to be ascending, so this stores an ordered copy
            // of the caller's array.
            this._voltageTable = voltageTable.OrderBy(p => p.PercentFull).ToArray();
        }

        /// <summary>
        /// Override. Gets the name
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Converts from Voltage to percent (0-100).
        /// </summary>
        /// <param name="millivolts">Total battery voltage</param>
        /// <param name="numberOfCells">Number of cells in the battery</param>
        /// <returns>Calculated percent full</returns>
        public int MillivoltsToPercentFull(int millivolts, int numberOfCells)
        {
            // A negative reading is reported as -1, not clamped.
            if (millivolts < 0)
                return -1;

            // The table is per cell, so the total is divided down. Integer division truncates, and
            // zero cells throws DivideByZeroException.
            millivolts /= numberOfCells;

            if (millivolts <= _voltageTable[0].Millivolts)
                return 0;

            for (int n = 1; n < _voltageTable.Length; n++)
            {
                if (millivolts <= _voltageTable[n].Millivolts)
                {
                    // This is linear interpolation between neighbouring points, truncated. With
                    // points (3300 mV, 0%) and (3700 mV, 50%), 3500 mV gives (200*50 + 200*0) /
                    // 400 = 25.
                    return (((millivolts - _voltageTable[n - 1].Millivolts) * _voltageTable[n].PercentFull +
                        (_voltageTable[n].Millivolts - millivolts) * _voltageTable[n - 1].PercentFull)) /
                        (_voltageTable[n].Millivolts - _voltageTable[n - 1].Millivolts);
                }
            }

            // Anything above the top point reads as full.
            return 100;
        }

        /// <summary>
        /// Converts from percent to voltage
        /// </summary>
        /// <param name="percentFull">Percent full (0-100)</param>
        /// <param name="numberOfCells">Number of cells in the battery</param>
        /// <returns>Calculated total battery voltage</returns>
        public int PercentFullToMillivolts(int percentFull, int numberOfCells)
        {
            if (percentFull < 0)
                return -1;

            // Zero percent and below (except negatives) give the bottom voltage.
            if (percentFull <= _voltageTable[0].PercentFull)
                return numberOfCells * _voltageTable[0].Millivolts;

            for (int n = 1; n < _voltageTable.Length; n++)
            {
                if (percentFull <= _voltageTable[n].PercentFull)
                {
                    // This reverses the interpolation per cell, truncates, then scales to the
                    // whole battery. Between (0%, 3300) and (50%, 3700), 25% gives (25*3700 +
                    // 25*3300) / 50 = 3500, or 7000 for two cells.
                    return numberOfCells * (((percentFull - _voltageTable[n - 1].PercentFull) * _voltageTable[n].Millivolts +
                        (_voltageTable[n].PercentFull - percentFull) * _voltageTable[n - 1].Millivolts) /
                        (_voltageTable[n].PercentFull - _voltageTable[n - 1].PercentFull));
                }
            }

            // Percentages above the top point give the full-battery voltage.
            return numberOfCells * _voltageTable[_voltageTable.Length-1].Millivolts;
        }
    }
}
