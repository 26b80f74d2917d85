/*
 * Converts between a pack voltage and a state of charge by linear interpolation in a per-cell
 * table of percent and millivolt points. The constructor checks and stores the table. Both
 * conversions scale by numberOfCells and walk the table to find the bracketing pair of points.
 * They return -1 for negative input and clamp to the table ends when the input is outside its
 * range.
 */
using System;
using System.Linq;

namespace Talrarel.Globals.Batteries
{
    public class Battery
    {
        public int Id { get; private set; }

        public string Name { get; private set; }
        
        private readonly VoltageInfo[] _voltageTable;

        /// <summary>
        /// Throws a bare ArgumentException for a table with fewer than two points, a first point
        /// not at 0 percent, a last point not at 100 percent, or any neighbouring pair whose
        /// millivolts or percent fails to rise strictly. These rules let the conversion loops
        /// assume a sorted 0 to 100 range with nonzero divisors.
        /// </summary>
        public Battery(int id, string name, params VoltageInfo[] voltageTable)
        {
            if (voltageTable.Length < 2)
            {
                throw new ArgumentException();
            }

            if (voltageTable[0].PercentFull != 0)
            {
                throw new ArgumentException();
            }

            if (voltageTable[voltageTable.Length - 1].PercentFull != 100)
            {
                throw new ArgumentException();
            }

            for (var i = 1; i < voltageTable.Length; i++)
            {
                if (voltageTable[i - 1].Millivolts >= voltageTable[i].Millivolts ||
                     voltageTable[i - 1].PercentFull >= voltageTable[i].PercentFull)
                {
                    throw new ArgumentException();
                }
            }

            Id = id;
            Name = name;
            _voltageTable = voltageTable.OrderBy(p => p.PercentFull).ToArray();
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// numberOfCells must be nonzero because the pack value is divided by it, using integer
        /// division. Alkaline example, 2400 mV over 2 cells: 1200 mV per cell lies between (44%,
        /// 1177) and (56%, 1207), giving (23*56 + 7*44) / 30 = 1596 / 30, which truncates to 53.
        /// </summary>
        public int MillivoltsToPercentFull(int millivolts, int numberOfCells)
        {
            if (millivolts < 0)
            {
                return -1;
            }
            millivolts = millivolts / numberOfCells;

            if (millivolts <= _voltageTable[0].Millivolts)
            {
                return 0;
            }
            
            for (var i = 1; i < _voltageTable.Length; i++)
            {
                if (millivolts <= _voltageTable[i].Millivolts)
                {
                    return ((millivolts - _voltageTable[i - 1].Millivolts) * _voltageTable[i].PercentFull +
                            (_voltageTable[i].Millivolts - millivolts) * _voltageTable[i - 1].PercentFull) /
                           (_voltageTable[i].Millivolts - _voltageTable[i - 1].Millivolts);
                }
            }
            return 100;
        }

        /// <summary>
        /// Works like MillivoltsToPercentFull in the other direction: it interpolates per-cell
        /// millivolts, then multiplies by numberOfCells, so a cell count of zero simply yields 0.
        /// Alkaline at 50%: (6*1207 + 6*1177) / 12 = 1192 mV per cell. Percentages above 100 return
        /// the full-charge voltage.
        /// </summary>
        public int PercentFullToMillivolts(int percentFull, int numberOfCells)
        {
            if (percentFull < 0)
            {
                return -1;
            }
            if (percentFull <= _voltageTable[0].PercentFull)
            {
                return numberOfCells * _voltageTable[0].Millivolts;
            }

            for (var i = 1; i < _voltageTable.Length; i++)
            {
                if (percentFull <= _voltageTable[i].PercentFull)
                {
                    return numberOfCells * (((percentFull - _voltageTable[i - 1].PercentFull) * _voltageTable[i].Millivolts +
                            (_voltageTable[i].PercentFull - percentFull) * _voltageTable[i - 1].Millivolts) /
                           (_voltageTable[i].PercentFull - _voltageTable[i - 1].PercentFull));
                }
            }
            return numberOfCells * _voltageTable[_voltageTable.Length - 1].Millivolts;
        }
    }
}
