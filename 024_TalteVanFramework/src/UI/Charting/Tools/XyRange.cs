using TalteVan.Globals.Tools;

namespace TalteVan.Framework.UI.Charting.Tools
{
    /// <summary>
    /// The rectangle of data a chart layer covers: a horizontal (X) and a vertical (Y) range.
    /// </summary>
    [Immutable]
    public class XyRange
    {
        public XyRange(double minX, double minY, double maxX, double maxY)
        {
            MinX = minX;
            MinY = minY;
            MaxX = maxX;
            MaxY = maxY;
        }

        /// <summary>
        /// No data: all bounds NaN.
        /// </summary>
        public static readonly XyRange Undefined = new XyRange(double.NaN, double.NaN, double.NaN, double.NaN);

        public double MinX { get; }

        public double MinY { get; }

        public double MaxX { get; }

        public double MaxY { get; }

        public Range HorizontalRange => new Range(MinX, MaxX);

        public Range VerticalRange => new Range(MinY, MaxY);

        /// <summary>
        /// Both ranges scaled by the factor around their centers.
        /// </summary>
        public XyRange GetResized(double factor)
        {
            var horizontal = HorizontalRange.GetResized(factor);
            var vertical = VerticalRange.GetResized(factor);
            return new XyRange(horizontal.Min, vertical.Min, horizontal.Max, vertical.Max);
        }

        public bool IsUndefined => double.IsNaN(MinX) || double.IsNaN(MinY) || double.IsNaN(MaxX) || double.IsNaN(MaxY);
    }
}
