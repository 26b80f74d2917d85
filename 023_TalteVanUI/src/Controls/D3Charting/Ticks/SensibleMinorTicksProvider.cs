/*
 * Produces minor ticks from a start point, step and long-tick period that the major provider sets
 * on every major layout. It raises Changed on each such call, even when the values are unchanged.
 */
using System;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Range = Microsoft.Research.DynamicDataDisplay.Charts.Range<double>;

namespace TalteVan.UI.Controls.D3Charting.Ticks
{
    public sealed class SensibleMinorTicksProvider : ITicksProvider<double>
    {
        public SensibleMinorTicksProvider(SensibleMajorTicksProvider majorTicksProvider)
        {
            _majorTicksProvider = majorTicksProvider;
        }

        internal void SetTickSize(double firstMajorTick, double minorTickSize, int longerTickLineEveryNumberOfTicks)
        {
            _firstMajorTick = firstMajorTick;
            _tickSize = minorTickSize;
            _longerTickLineEveryNumberOfTicks = longerTickLineEveryNumberOfTicks;

            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }

        public event EventHandler Changed;

        public ITicksInfo<double> GetTicks(Range range, int ticksCount)
        {
            // Ticks start at the first major tick, not at range.Min, and ticksCount is ignored; a
            // start of 0, step 0.5 and max 40 give 80 ticks, from 0 to 39.5.
            int ticksCountInRange = (int)Math.Ceiling((range.Max - _firstMajorTick) / _tickSize);

            // keep the tick count positive and bounded
            if ((ticksCountInRange <= 0) || (ticksCountInRange > UpperHardLimitMinorTicksCount))
                ticksCountInRange = 1;


            double[] ticks = new double[ticksCountInRange];
            for (int i = 0; i < ticks.Length; i++)
            {
                ticks[i] = _firstMajorTick + i * _tickSize;
            }

            // Minor lines are 0.3 long, or 0.7 at each tick whose index is a multiple of the
            // period.
            return new TicksInfo(ticks, 0.3, 0.7, _longerTickLineEveryNumberOfTicks, _tickSize);
        }

        public int DecreaseTickCount(int ticksCount)
        {
            // The minor count is fixed, so both adjustments return 10 whatever they are given.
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

        public ITicksProvider<double> MajorProvider
        {
            get { return _majorTicksProvider; }
        }

        #region Private and protected members

        private const int UpperHardLimitMinorTicksCount = 10000;

        /// <summary>
        /// These are the defaults until SetTickSize is first called: step 1 from 0, and period 1
        /// makes every tick long.
        /// </summary>
        private double _tickSize = 1;
        private int _longerTickLineEveryNumberOfTicks = 1; 
        private readonly SensibleMajorTicksProvider _majorTicksProvider;
        private double _firstMajorTick;

        #endregion
    }
}
