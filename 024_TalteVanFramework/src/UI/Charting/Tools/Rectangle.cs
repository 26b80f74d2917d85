/*
 * An axis-aligned rectangle in data coordinates. The corners are normalized on construction, so
 * Width and Height are never negative for ordinary numbers. The corner and centre points are
 * computed fresh from the four stored edges on each read.
 */
using TalteVan.Framework.Data;
using System.Runtime.CompilerServices;

namespace TalteVan.Framework.UI.Charting.Tools
{
    public class Rectangle
    {
        /// <summary>
        /// The size is added to the corner. A negative size still gives a valid rectangle, because
        /// the main constructor sorts the edges.
        /// </summary>
        public Rectangle(XyData lowerLeft, XyData size) : this(lowerLeft.X, lowerLeft.Y, lowerLeft.X + size.X, lowerLeft.Y + size.Y)
        {

        }

        public Rectangle(double x1, double y1, double x2, double y2)
        {
            // Left always gets the smaller X. Corners (5,0) and (2,0) give Left 2, Right 5 and
            // Width 3.
            if (x1 < x2)
            {
                Left = x1;
                Right = x2;
            }
            else
            {
                Left = x2;
                Right = x1;
            }
            // Y grows downward as on screen: Bottom takes the larger Y and Top the smaller; for
            // example y values 2 and 5 give Height 3.
            if (y1 < y2)
            {
                Bottom = y2;
                Top = y1;
            }
            else
            {
                Bottom = y1;
                Top = y2;
            }
        }

        public double Left { get; }
        public double Bottom { get; }
        public double Right { get; }
        public double Top { get; }

        public double Width => Right - Left;
        public double Height => Bottom - Top;
        /// <summary>
        /// The "lower" corners use Bottom, which holds the larger Y.
        /// </summary>
        public XyData LowerLeft => new XyData(Left, Bottom);
        public XyData LowerRight => new XyData(Right, Bottom);
        public XyData UpperLeft => new XyData(Left, Top);
        public XyData UpperRight => new XyData(Right, Top);
        public XyData Center => new XyData((Left + Right) / 2, (Bottom + Top) / 2);

        /// <summary>
        /// NaN makes every comparison false, so the else branches run and all edges, Width, Height
        /// and Center are NaN.
        /// </summary>
        public static Rectangle Undefined = new Rectangle(double.NaN, double.NaN, double.NaN, double.NaN);
    }
}
