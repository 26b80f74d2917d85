/*
 * Produces minor ticks at a fixed spacing, starting from the first major tick. The spacing and
 * start come from IntegerMajorTicksProvider, which calls SetTickSize on each of its GetTicks
 * calls. The range minimum and the requested count passed to GetTicks are not used.
 */
using System;
using Microsoft.Research.DynamicDataDisplay.Charts;

namespace TalteVan.UI.Controls.D3Charting.Ticks
{
    public sealed class IntegerMinorTicksProvider : ITicksProvider<double>
    {
        #region constructor
        public IntegerMinorTicksProvider(IntegerMajorTicksProvider majorTicksProvider)
        {
            _majorTicksProvider = majorTicksProvider;
        }
        #endregion

        private readonly IntegerMajorTicksProvider _majorTicksProvider;

        /// <summary>
        /// Defaults in effect until SetTickSize is first called.
        /// </summary>
        private double _tickSize = 1;
        private int _longerTickLineEveryNumberOfTicks = 1;
        private double _firstMajorTick;

        /// <summary>
        /// Raises Changed after storing the values, so that subscribers learn of the new spacing.
        /// </summary>
        internal void SetTickSize(double firstMajorTick, double minorTickSize, int longerTickLineEveryNumberOfTicks)
        {
            _firstMajorTick = firstMajorTick;
            _tickSize = minorTickSize;
            _longerTickLineEveryNumberOfTicks = longerTickLineEveryNumberOfTicks;
            if (Changed != null)
            {
                Changed(this, new EventArgs());
            }
        }

        #region ITicksProvider<double> Members
        public event EventHandler Changed;

        public ITicksInfo<double> GetTicks(Range<double> range, int ticksCount)
        {
            // The count runs from the first major tick up to range.Max. Example: first 0, spacing
            // 5 and max 97 give ceil(19.4) = 20 ticks, from 0 to 95. A count of zero or less, or
            // over 10000, falls back to one tick.
            var minorTicksNumber = (int)Math.Ceiling((range.Max - _firstMajorTick) / _tickSize);
            if (minorTicksNumber <= 0 || minorTicksNumber > 10000)
            {
                minorTicksNumber = 1;
            }
            var minorTicks = new double[minorTicksNumber];
            for (var i = 0; i < minorTicks.Length; i++)
            {
                minorTicks[i] = _firstMajorTick + (i * _tickSize);
            }

            return new TicksInfo(minorTicks, 0.3, 0.7, _longerTickLineEveryNumberOfTicks, _tickSize);

        }

        /// <summary>
        /// Both tick-count adjustments ignore their input and return 10.
        /// </summary>
        public int DecreaseTickCount(int ticksCount)
        {
            return 10;
        }

        public int IncreaseTickCount(int ticksCount)
        {
            return 10;
        }

        public ITicksProvider<double> MinorProvider
        {
            get { return null; }
        }

        /// <summary>
        /// Points back to the major provider that supplies this one's spacing.
        /// </summary>
        public ITicksProvider<double> MajorProvider
        {
            get { return _majorTicksProvider; }
        }
        #endregion
    }
}
