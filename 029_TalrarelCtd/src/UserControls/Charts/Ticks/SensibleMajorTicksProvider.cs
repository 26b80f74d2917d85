/*
 * Produces major axis ticks for DynamicDataDisplay charts with steps of 1, 2 or 5 times a power of
 * ten, choosing the smallest such step that gives no more intervals than the requested count. Each
 * GetTicks call also passes the chosen step's subdivision to the paired minor-tick provider, so
 * minor ticks always follow the most recent major calculation. The last range width, tick count
 * and chosen step are cached, so a repeated request with the same width and count skips the search
 * even if the range has shifted.
 */
using System;
using Microsoft.Research.DynamicDataDisplay.Charts;

namespace Talrarel.Ctd.UserControls.Charts.Ticks
{
    public sealed class SensibleMajorTicksProvider : ITicksProvider<double>
    {
        #region Fields

        /// <summary>
        /// Built with a reference to this provider and reconfigured from GetTicks on every call.
        /// </summary>
        private readonly SensibleMinorTicksProvider _sensibleMinorTicksProvider;
        private double _lastRangeWidth;
        private int _lastTicksCount;
        private double _lastTickSize;
        private int _lastSizeIndex;

        /// <summary>
        /// The three arrays are parallel and indexed by tickSizeIndex: a step of 1 gets 10 minor
        /// divisions, 2 gets 4, and 5 gets 5; the third array's value is passed on unchanged.
        /// </summary>
        private static readonly int[] PossibleMajorTickSizes = new int[] { 1, 2, 5 };

        private static readonly int[] NumberOfMinorTicksPerMajorTick =
            new int[] { 10, 4, 5 };

        private static readonly int[] LongerMinorTickEveryNumberOfTicks = new int[] { 0, 2, 0 };
        #endregion

        #region Constructor

        public SensibleMajorTicksProvider()
        {
            _sensibleMinorTicksProvider = new SensibleMinorTicksProvider(this);
        }

        #endregion

        #region Implementation of ITicksProvider<double>

        /// <summary>
        /// The event accessors discard handlers, so subscribers never receive Changed.
        /// </summary>
        public event EventHandler Changed
        {
            add { }
            remove { }
        }

        public ITicksInfo<double> GetTicks(Range<double> range, int ticksCount)
        {
            double tickSize;
            int tickSizeIndex = 0;

            double rangeWidth = range.Max - range.Min;

            // A range with no width has no decade to start from, so a single tick at its value is drawn.
            if (rangeWidth <= 0)
                return new CtdTicksInfo(new[] { range.Min }, 1, 1, 1, 0);

            // Если мы тот же график рисуем, то не пересчитываем параметры
            if (Math.Abs(rangeWidth - _lastRangeWidth) <= 1e-7 &&
                _lastTicksCount == ticksCount)
            {
                // A cache hit needs a width within 1e-7 of the last width and the same count; tick
                // positions are still recomputed below from range.Min.
                tickSize = _lastTickSize;
                tickSizeIndex = _lastSizeIndex;
            }
            else
            {
                // Определяем порядок величины интервала
                int rangeMagnitude = (int)Math.Floor(Math.Log10(range.Max - range.Min));

                // единичная последовательность значений
                double sizeSequenceUnit = 1.0;
                // The loops build 10^rangeMagnitude; for example, width 37 gives magnitude 1 and
                // unit 10, and width 0.037 gives magnitude -2 and unit 0.01.
                if (rangeMagnitude > 0)
                {
                    for (int p = 0; p < rangeMagnitude; p++)
                        sizeSequenceUnit *= 10.0;
                }
                else if (rangeMagnitude < 0)
                {
                    for (int p = 0; p > rangeMagnitude; p--)
                        sizeSequenceUnit /= 10.0;
                }

                // определяем                размер деления  
                while ((range.Max - range.Min) / (PossibleMajorTickSizes[tickSizeIndex] * sizeSequenceUnit) < ticksCount)
                {
                    // Walks the step down through 5, 2, 1 per decade until it gives at least
                    // ticksCount intervals; for width 37 with 10 ticks, step 10 becomes 5 (7.4
                    // intervals) and then 2 (18.5).
                    tickSizeIndex--;
                    
                    // Below index 0 the step wraps to 5 of the next lower decade.
                    if (tickSizeIndex < 0)
                    {
                        tickSizeIndex = PossibleMajorTickSizes.Length -1;
                        sizeSequenceUnit /= 10.0;
                    }
                }

                // Then grows the step until it gives at most ticksCount intervals; in the example,
                // step 2 (18.5) becomes 5 (7.4), so the tick size is 5.
                while ((range.Max - range.Min) / (PossibleMajorTickSizes[tickSizeIndex] * sizeSequenceUnit) > ticksCount)
                {
                    tickSizeIndex++;
                    if (tickSizeIndex >= PossibleMajorTickSizes.Length)
                    {
                        tickSizeIndex = 0;
                        sizeSequenceUnit *= 10.0;
                    }
                }
            
                tickSize = PossibleMajorTickSizes[tickSizeIndex] * sizeSequenceUnit;

                _lastTickSize = tickSize;
                _lastRangeWidth = rangeWidth;
                _lastSizeIndex = tickSizeIndex;
                _lastTicksCount = ticksCount;
            }


            // The first tick is the multiple of the step at or below range.Min; for a range of 3
            // to 40 with step 5 it is 0, and the count is ceil(40/5)+1 = 9, giving ticks 0 through
            // 40.
            double firstTickValue = Math.Floor(range.Min / tickSize) * tickSize;
            int numberOfTicks = (int)Math.Ceiling((range.Max - firstTickValue) / tickSize) + 1;
            // More than 1000 ticks falls back to a single tick at firstTickValue.
            if (numberOfTicks > 1000) numberOfTicks = 1;

            double[] tickValues = new double[numberOfTicks];
            for (int i = 0; i < tickValues.Length; i++)
            {
                tickValues[i] = firstTickValue + i * tickSize;
            }
            
            // The minor step is the major step divided by its division count; for example, step 5
            // gives minor ticks every 1.
            _sensibleMinorTicksProvider.SetTickSize(firstTickValue,
                tickSize / NumberOfMinorTicksPerMajorTick[tickSizeIndex],
                LongerMinorTickEveryNumberOfTicks[tickSizeIndex]);
            
            var majorTicksInfo = new CtdTicksInfo(tickValues, 1, 1, 1, tickSize);

            return majorTicksInfo;
        }

        /// <summary>
        /// A count of 4 is returned unchanged, so decreasing from 4 has no effect; other counts
        /// drop by one.
        /// </summary>
        public int DecreaseTickCount(int ticksCount)
        {
            if (ticksCount == 4) return 4;
            return ticksCount - 1;
        }

        public int IncreaseTickCount(int ticksCount)
        {
            return ticksCount + 1;
        }

        public ITicksProvider<double> MinorProvider
        {
            get { return _sensibleMinorTicksProvider; }
        }

        public ITicksProvider<double> MajorProvider
        {
            // Returns null because this provider has no coarser major level above it.
            get { return null; }
        }

        #endregion

    }
}
