/*
 * Tick data for a DynamicDataDisplay axis: the tick positions, one line length per tick, and an
 * opaque info object.
 */
using Microsoft.Research.DynamicDataDisplay.Charts;

namespace Talrarel.Ctd.UserControls.Charts.Ticks
{
    internal class CtdTicksInfo : ITicksInfo<double>
    {
        public CtdTicksInfo(double[] ticks, double shortTicksLineSize, double longTicksLineSize, int longTickLineEveryNumberOdTicks, object info)
        {
            Ticks = ticks;
            Info = info;
            TickSizes = new double[ticks.Length];
            for (int i = 0; i < TickSizes.Length; i++)
            {
                // Every Nth tick, counting from index 0, gets the long length. For example, N=5
                // marks indices 0, 5 and 10. N=0 makes all ticks short and avoids a modulo by
                // zero.
                TickSizes[i] = (longTickLineEveryNumberOdTicks != 0 && i % longTickLineEveryNumberOdTicks == 0) ? longTicksLineSize : shortTicksLineSize;
            }
        }

        #region ITicksInfo<double> Members

        public double[] Ticks { get; private set; }

        public double[] TickSizes { get; private set; }

        public object Info { get; private set; }

        #endregion
    }
}
