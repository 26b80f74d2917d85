/*
 * Picks the major tick spacing for a numeric axis from the 1-2-5 sequence scaled by powers of ten,
 * never below 1, so that the range width divided by the spacing does not exceed the requested tick
 * count. The result is cached by range width and tick count, so moving an axis without changing
 * its width keeps the same spacing. Each call also passes the first major tick, the minor spacing
 * and the longer-tick interval to the paired IntegerMinorTicksProvider, which builds the minor
 * ticks from that state.
 */
using System;
using Microsoft.Research.DynamicDataDisplay.Charts;

namespace TalteVan.UI.Controls.D3Charting.Ticks
{
    public sealed class IntegerMajorTicksProvider : ITicksProvider<double>
    {
        public IntegerMajorTicksProvider()
        {
            _minorTicksProvider = new IntegerMinorTicksProvider(this);
        }
        /// <summary>
        /// Handlers are neither stored nor raised, so subscribing has no effect.
        /// </summary>
        public event EventHandler Changed
        {
            add { } remove { }
        }

        private readonly IntegerMinorTicksProvider _minorTicksProvider;

        /// <summary>
        /// The three arrays are indexed together by sizeIndex: a spacing of 1, 2 or 5 (times a
        /// power of ten) is split into 10, 4 or 5 minor steps, with a longer-tick setting of 0, 2
        /// or 0.
        /// </summary>
        private static readonly int[] PossibleMajorTickSizes = new[] { 1, 2, 5 };
        private static readonly int[] NumberOfMinorTicksPerMajorTick = new[] { 10, 4, 5 };
        private static readonly int[] LongerMinorTickEveryNumberOfTicks = new[] { 0, 2, 0 };
        /// <summary>
        /// Inputs and result of the last calculation, reused when the width matches within 1e-7 and
        /// the count is equal.
        /// </summary>
        private double _lastRangeWidth;
        private int _lastTicksCount;
        private double _lastTickSize;
        private int _lastSizeIndex;

        public ITicksInfo<double> GetTicks(Range<double> range, int ticksCount)
        {
            double majorTickSize;
            var sizeIndex = 0;
            var rangeWidth = range.Max - range.Min;
            if (Math.Abs(rangeWidth - _lastRangeWidth) <= 0.0000001 && _lastTicksCount == ticksCount)
            {
                majorTickSize = _lastTickSize;
                sizeIndex = _lastSizeIndex;
            }
            else
            {
                // Starts from 10^floor(log10(width)), built by repeated multiplication; a width
                // below 10 leaves the multiplier at 1.
                var exponent = (int)Math.Floor(Math.Log10(range.Max - range.Min));
                double sizeMultiplier = 1;

                if (exponent > 0)
                {
                    for (var i = 0; i < exponent; i++)
                    {
                        sizeMultiplier *= 10;
                    }
                }

                // Steps down the 1-2-5 sequence until width/spacing reaches ticksCount, without
                // going below a spacing of 1. Example: width 100 and ticksCount 5 start at spacing
                // 100 (1 interval), try 50 (2 intervals), then stop at 20 (5 intervals).
                if (sizeMultiplier > 1 || (sizeMultiplier == 1 && sizeIndex > 0))
                {
                    while (sizeMultiplier > 1 || (sizeMultiplier == 1 && sizeIndex > 0))
                    {
                        if ((range.Max - range.Min) / (PossibleMajorTickSizes[sizeIndex] * sizeMultiplier) >= ticksCount)
                        {
                            break;
                        }

                        sizeIndex--;

                        if (sizeIndex < 0)
                        {
                            sizeIndex = PossibleMajorTickSizes.Length - 1;
                            sizeMultiplier /= 10;
                        }
                    }
                }

                // Then steps up while there would be more than ticksCount intervals. For width 100
                // and count 5, 100/20 = 5 is not more, so 20 is kept. For width 3 and count 2,
                // spacing 1 gives 3 > 2, so the spacing rises to 2.
                while ((range.Max - range.Min) / (PossibleMajorTickSizes[sizeIndex] * sizeMultiplier) > ticksCount)
                {
                    sizeIndex++;

                    if (sizeIndex >= PossibleMajorTickSizes.Length)
                    {
                        sizeIndex = 0;
                        sizeMultiplier *= 10;
                    }
                }

                majorTickSize = PossibleMajorTickSizes[sizeIndex] * sizeMultiplier;
                _lastTickSize = majorTickSize;
                _lastRangeWidth = rangeWidth;
                _lastSizeIndex = sizeIndex;
                _lastTicksCount = ticksCount;
            }

            // The first tick is the largest multiple of the spacing at or below range.Min, so
            // ticks can start before the visible range. Example: range 13..97 with spacing 20
            // gives a first tick of 0 and ceil(97/20)+1 = 6 ticks, from 0 to 100.
            var firstMajorTick = Math.Floor(range.Min / majorTickSize) * majorTickSize;
            var majorTicksNeeded = (int)Math.Ceiling((range.Max - firstMajorTick) / majorTickSize) + 1;
            // More than 1000 ticks is cut back to a single tick at firstMajorTick.
            if (majorTicksNeeded > 1000)
            {
                majorTicksNeeded = 1;
            }
            var majorTicks = new double[majorTicksNeeded];
            for (var i = 0; i < majorTicks.Length; i++)
            {
                majorTicks[i] = firstMajorTick + (i * majorTickSize);
            }

            // A minor spacing under 1 is raised to 1 with a longer-tick interval of 1, which keeps
            // minor ticks on integers. Example: spacing 1 with 10 steps gives 0.1, which becomes
            // 1.
            var minorTickSize = majorTickSize / NumberOfMinorTicksPerMajorTick[sizeIndex];
            _minorTicksProvider.SetTickSize(firstMajorTick,
                minorTickSize < 1 ? 1 : minorTickSize,
                minorTickSize < 1 ? 1 : LongerMinorTickEveryNumberOfTicks[sizeIndex]);

            return new TicksInfo(majorTicks, 1, 1, 1, majorTickSize);
        }

        /// <summary>
        /// A count of exactly 4 is returned unchanged. Other counts drop by one, and int.MinValue
        /// stays as it is to avoid overflow.
        /// </summary>
        public int DecreaseTickCount(int ticksCount)
        {
            if (ticksCount == 4)
            {
                return 4;
            }

            return ticksCount <= int.MinValue ? ticksCount : ticksCount - 1;
        }

        /// <summary>
        /// Adds one, holding at int.MaxValue.
        /// </summary>
        public int IncreaseTickCount(int ticksCount)
        {
            return ticksCount >= int.MaxValue ? ticksCount : ticksCount + 1;
        }

        public ITicksProvider<double> MinorProvider
        {
            get { return _minorTicksProvider; }
        }

        /// <summary>
        /// No coarser provider sits above this one.
        /// </summary>
        public ITicksProvider<double> MajorProvider
        {
            get { return null; }
        }
    }
}
