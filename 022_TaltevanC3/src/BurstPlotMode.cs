/*
 * Lists four burst plot modes; the implicit values are 0 through 3, in declaration order.
 */
namespace Taltevan.C3
{
    public enum BurstPlotMode
    {
        SingleProfile,
        AverageProfile,
        TimeSeries,
        Contour,
    }

}
