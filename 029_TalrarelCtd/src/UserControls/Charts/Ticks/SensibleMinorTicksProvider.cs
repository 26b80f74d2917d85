using System;
using Microsoft.Research.DynamicDataDisplay.Charts;

namespace Talrarel.Ctd.UserControls.Charts.Ticks
{
    /// <summary>
    /// Minor ticks between the major ticks of a <see cref="SensibleMajorTicksProvider"/>, which
    /// sets their spacing each time it makes its own ticks.
    /// </summary>
    public sealed class SensibleMinorTicksProvider : ITicksProvider<double>
    {
        private readonly SensibleMajorTicksProvider _majorTicksProvider;
        private double _firstTick;
        /// <summary>
        /// Starts at 1 so GetTicks before the first SetTickSize doesn't divide by zero.
        /// </summary>
        private double _tickSize = 1;
        private int _longerTickEveryNumberOfTicks;

        public SensibleMinorTicksProvider(SensibleMajorTicksProvider majorTicksProvider)
        {
            _majorTicksProvider = majorTicksProvider;
        }

        /// <summary>
        /// Called by the major provider each time it makes its ticks.
        /// </summary>
        internal void SetTickSize(double firstTick, double tickSize, int longerTickEveryNumberOfTicks)
        {
            _firstTick = firstTick;
            _tickSize = tickSize;
            _longerTickEveryNumberOfTicks = longerTickEveryNumberOfTicks;
        }

        /// <summary>
        /// Never raised and handlers are dropped; spacing changes arrive only through SetTickSize.
        /// </summary>
        public event EventHandler Changed
        {
            add { }
            remove { }
        }

        public ITicksInfo<double> GetTicks(Range<double> range, int ticksCount)
        {
            // Ticks lie on firstTick + k * tickSize. With firstTick 0, size 0.5 and range 0.2 to
            // 1.7: first 1, last 3, giving ticks 0.5, 1 and 1.5.
            int first = (int)Math.Ceiling((range.Min - _firstTick) / _tickSize);
            int last = (int)Math.Floor((range.Max - _firstTick) / _tickSize);
            // Zero when no grid point falls in the range; capped at 10000 for very small tick
            // sizes.
            int count = Math.Max(0, Math.Min(last - first + 1, 10000));
            var ticks = new double[count];
            for (int i = 0; i < count; i++)
                ticks[i] = _firstTick + (first + i) * _tickSize;
            return new CtdTicksInfo(ticks, 0.5, 0.75, _longerTickEveryNumberOfTicks, _tickSize);
        }

        /// <summary>
        /// The requested count is ignored; spacing comes only from SetTickSize.
        /// </summary>
        public int DecreaseTickCount(int ticksCount)
        {
            return ticksCount;
        }

        public int IncreaseTickCount(int ticksCount)
        {
            return ticksCount;
        }

        public ITicksProvider<double> MinorProvider
        {
            get { return null; }
        }

        public ITicksProvider<double> MajorProvider
        {
            get { return _majorTicksProvider; }
        }
    }
}
