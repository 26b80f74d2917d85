/*
 * Chooses major tick spacing for a double axis from the series 1, 2, 5 times a power of ten, so
 * that the range holds at most ticksCount intervals, and lists the multiples of that spacing that
 * cover the range. Each GetTicks call also passes the first major tick, a minor step and a
 * long-tick period to the paired minor provider, so the minor ticks follow the latest major
 * layout. The chosen spacing is cached and reused when the range width and the tick count repeat.
 */
using System;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Range = Microsoft.Research.DynamicDataDisplay.Charts.Range<double>;

namespace TalteVan.UI.Controls.D3Charting.Ticks
{
    public sealed class SensibleMajorTicksProvider : ITicksProvider<double>
    {
        public SensibleMajorTicksProvider()
        {
            _minorTicksProvider = new SensibleMinorTicksProvider(this);
        }

        /// <summary>
        /// Subscriptions are ignored, so this provider never raises Changed; the minor provider
        /// raises its own event from SetTickSize.
        /// </summary>
        public event EventHandler Changed
        {
            add { /*do nothing*/ }
            remove { /*do nothing*/}
        }

        public ITicksInfo<double> GetTicks(Range range, int ticksCount)
        {
            double tickSize;
            int sizeIndex = 0;

            double rangeWidthInSI = range.Max - range.Min;

            // A range with no width has no decade to start from, so a single tick at its value is drawn.
            if (rangeWidthInSI <= 0)
                return new TicksInfo(new[] { range.Min }, 1, 1, 1, 0);

            // Reuses the last spacing when the width matches the previous one within 1e-7 and
            // ticksCount is unchanged, so a range that only shifts keeps its spacing.
            if (Math.Abs(rangeWidthInSI - _lastRangeWidth) <= 0.0000001 &&
                _lastTicksCount == ticksCount)
            {
                tickSize = _lastTickSize;
                sizeIndex = _lastSizeIndex;
            }
            else
            {
                // The loops below make scale 10^power; for example, width 37 gives power 1 and
                // scale 10, and width 0.04 gives power -2 and scale 0.01.
                int power = (int)Math.Floor(Math.Log10(range.Max - range.Min));
                double scale = 1;
                if (power > 0)
                {
                    for (int i = 0; i < power; i++)
                    {
                        scale *= 10;
                    }
                }
                else if (power < 0)
                {
                    for (int i = 0; i > power; i--)
                    {
                        scale /= 10;
                    }
                }

                // Steps down through 5, 2, 1 and then the next lower decade until the range holds
                // at least ticksCount intervals. With width 37 and ticksCount 10, 1*10 gives 3.7,
                // the index wraps to 5*1 for 7.4, then 2*1 gives 18.5 and the loop stops.
                while ((range.Max - range.Min)/(PossibleMajorTickSizes[sizeIndex]*scale) < ticksCount)
                {
                    sizeIndex--;

                    if (sizeIndex < 0)
                    {
                        sizeIndex = PossibleMajorTickSizes.Length - 1;
                        scale /= 10;
                    }
                }

                // Steps back up until the count no longer exceeds ticksCount; in the example, 18.5
                // moves to 5*1 for 7.4, so the spacing is 5.
                while ((range.Max - range.Min)/(PossibleMajorTickSizes[sizeIndex]*scale) > ticksCount)
                {
                    sizeIndex++;

                    if (sizeIndex >= PossibleMajorTickSizes.Length)
                    {
                        sizeIndex = 0;
                        scale *= 10;
                    }
                }

                tickSize = PossibleMajorTickSizes[sizeIndex] * scale;
                
                _lastTickSize = tickSize;
                _lastRangeWidth = rangeWidthInSI;
                _lastSizeIndex = sizeIndex;
                _lastTicksCount = ticksCount;
            }

            // Starts at the multiple of tickSize at or below range.Min, and the +1 makes the last
            // tick reach or pass range.Max; range 3 to 40 with spacing 5 gives nine ticks, 0
            // through 40.
            double firstTick = Math.Floor(range.Min/tickSize)*tickSize;
            int ticksCountInRange = (int) Math.Ceiling((range.Max - firstTick)/tickSize) + 1;

            // More than 1000 ticks collapse to a single tick at firstTick.
            if (ticksCountInRange > UpperHardLimitMajorTicksCount)
                ticksCountInRange = 1;

            double[] ticks = new double[ticksCountInRange];
            for (int i = 0; i < ticks.Length; i++)
                ticks[i] = firstTick + i * tickSize;



            // sizeIndex picks the minor step and long-tick period that match the chosen 1, 2 or 5
            // spacing, and the minor ticks start at firstTick so they line up with the majors.
            _minorTicksProvider.SetTickSize(firstTick, tickSize / NumberOfMinorTicksPerMajorTick[sizeIndex], LongerMinorTickEveryNumberOfTicks[sizeIndex]);

            // Major lines all get length 1, and the spacing is carried as the Info object.
            return new TicksInfo(ticks, 1, 1, 1, tickSize);
        }

        public int DecreaseTickCount(int ticksCount)
        {
	        // Decrements but stops at 4 and never goes below int.MinValue; counts already below 4
	        // still decrease.
	        return (ticksCount == 4) ? 4 : (ticksCount <= int.MinValue) ? ticksCount : ticksCount - 1;
        }

        public int IncreaseTickCount(int ticksCount)
        {
	        // Increments unless the count is already int.MaxValue, so it cannot overflow.
	        return (ticksCount >= int.MaxValue) ? ticksCount : ticksCount + 1;
        }


        public ITicksProvider<double> MinorProvider
        {
            get { return _minorTicksProvider; }
        }

        public ITicksProvider<double> MajorProvider
        {
            get { return null; }
        }

        #region Private and protected members

        private const int UpperHardLimitMajorTicksCount = 1000;

        // possible tick sizes in SI
        private static readonly int[] PossibleMajorTickSizes = new[]
                                                                   {
                                                                       1, // 1
                                                                       2, // 2
                                                                       5  // 5
                                                                   };

        private static readonly int[] NumberOfMinorTicksPerMajorTick = new[]
                                                                       {
                                                                           10, // 1   - 0.1
                                                                           4,  // 2   - 0.5
                                                                           5   // 5   - 1      
                                                                       };
        /// <summary>
        /// Period used by TicksInfo for the minor ticks: 0 makes every minor tick short, and 2 with
        /// spacing 2 makes every second half-step tick long, which are the whole multiples of
        /// scale.
        /// </summary>
        private static readonly int[] LongerMinorTickEveryNumberOfTicks = new[]
                                                                       {
                                                                           0,
                                                                           2,
                                                                           0
                                                                       };

        /// <summary>
        /// Cache key and cached result for the reuse check in GetTicks.
        /// </summary>
        private double _lastRangeWidth;
        private int _lastTicksCount;

        private double _lastTickSize;
        private int _lastSizeIndex;

        private readonly SensibleMinorTicksProvider _minorTicksProvider;

        #endregion
    }
}
