using TalteVan.Globals.Tools;

namespace TalteVan.Framework.UI.Charting.Tools
{
    /// <summary>
    /// The data a color map or two-axis chart covers: X and Y ranges plus a Z (value) range.
    /// </summary>
    [Immutable]
    public class XyzRange
    {
        public XyzRange(double minX, double minY, double minZ, double maxX, double maxY, double maxZ)
        {
            MinX = minX;
            MinY = minY;
            MinZ = minZ;
            MaxX = maxX;
            MaxY = maxY;
            MaxZ = maxZ;
        }

        /// <summary>
        /// No data: all bounds NaN.
        /// </summary>
        public static readonly XyzRange Undefined = new XyzRange(double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN);

        public double MinX { get; }

        public double MinY { get; }

        public double MinZ { get; }

        public double MaxX { get; }

        public double MaxY { get; }

        public double MaxZ { get; }

        public Range XRange => new Range(MinX, MaxX);

        public Range YRange => new Range(MinY, MaxY);

        public Range ZRange => new Range(MinZ, MaxZ);
    }
}
