/*
 * An immutable chart coordinate pair, tagged with a point type, that is used by the chart
 * rendering code.
 */
namespace Talrarel.Ctd.UserControls.Charts.Rendering
{
    internal class ChartPoint
    {
        public ChartPoint(double x, double y, ChartPointType pointType)
        {
            X = x;
            Y = y;
            PointType = pointType;
        }

        public double X { get; private set; }

        public double Y { get; private set; }

        public ChartPointType PointType { get; private set; }
    }
}
