/*
 * Holds tick positions with a parallel array of line lengths. Each tick whose index is a multiple
 * of the period gets the long length and the rest get the short one; period 0 makes all ticks
 * short, and period 2 makes indices 0, 2 and 4 long.
 */
using Microsoft.Research.DynamicDataDisplay.Charts;

namespace TalteVan.UI.Controls.D3Charting.Ticks
{
    class TicksInfo : ITicksInfo<double>
    {
        public double[] Ticks { get; private set; }
        public double[] TickSizes { get; private set; }
        public object Info { get; private set; }

        public TicksInfo(double[] ticks, double shortTicksLineSize, double longTicksLineSize, int longTickLineEveryNumberOdTicks, object info)
        {
            Ticks = ticks;
            Info = info;

            // tick sizes
            TickSizes = new double[ticks.Length];

            for (int i = 0; i < TickSizes.Length; i++)
            {
                TickSizes[i] = longTickLineEveryNumberOdTicks == 0 ||
                               i % longTickLineEveryNumberOdTicks != 0
                                   ? shortTicksLineSize
                                   : longTicksLineSize;
            }
        }
    }
}
