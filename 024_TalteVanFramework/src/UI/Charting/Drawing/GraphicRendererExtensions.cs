using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Framework.UI.Charting.Frame;
using TalteVan.Framework.UI.Charting.Tools;
using TalteVan.Globals;

namespace TalteVan.Framework.UI.Charting.Drawing
{
    /// <summary>
    /// Useful methods to draw graphic objects on a target surface.
    /// </summary>
    public static class GraphicRendererExtensions
    {
        /// <summary>
        /// Draws a segment.
        /// </summary>
        /// <param name="renderer">The renderer.</param>
        /// <param name="color">The color.</param>
        /// <param name="width">The width.</param>
        /// <param name="x1">The X of the first endpoint.</param>
        /// <param name="y1">The Y of the first endpoint.</param>
        /// <param name="x2">The X of the second endpoint.</param>
        /// <param name="y2">The Y of the second endpoint.</param>
        public static void DrawLine(this IGraphicRenderer renderer, uint color,
            float width, int x1, int y1, int x2, int y2)
        {
            // Forwards with the dash flag fixed to false, so this overload always draws a solid
            // line.
            renderer.DrawLine(color, width, false, x1, y1, x2, y2);
        }

        /// <summary>
        /// Draws a segment.
        /// </summary>
        /// <param name="renderer">The renderer.</param>
        /// <param name="color">The color.</param>
        /// <param name="width">The width.</param>
        /// <param name="x1">The X of the first endpoint.</param>
        /// <param name="y1">The Y of the first endpoint.</param>
        /// <param name="x2">The X of the second endpoint.</param>
        /// <param name="y2">The Y of the second endpoint.</param>
        public static void DrawLine(this IGraphicRenderer renderer, uint color,
            float width, float x1, float y1, float x2, float y2)
        {
            // Same as the integer overload: the dash flag is fixed to false.
            renderer.DrawLine(color, width, false, x1, y1, x2, y2);
        }

        /// <summary>
        /// Draws a rectangle.
        /// </summary>
        /// <param name="renderer">The renderer.</param>
        /// <param name="color">The color.</param>
        /// <param name="width">The width of the border.</param>
        /// <param name="left">The left boundary.</param>
        /// <param name="top">The top boundary.</param>
        /// <param name="right">The right boundary.</param>
        /// <param name="bottom">The bottom boundary.</param>
        public static void DrawRectangle(this IGraphicRenderer renderer,
            uint color, float width, int left, int top, int right, int bottom)
        {
            // The third argument is fixed to false on every rectangle drawn through this helper.
            renderer.DrawRectangle(color, width, false, left, top, right, bottom);
        }

        /// <summary>
        /// Draws a rectangle.
        /// </summary>
        /// <param name="renderer">The renderer.</param>
        /// <param name="color">The color.</param>
        /// <param name="width">The width of the border.</param>
        /// <param name="left">The left boundary.</param>
        /// <param name="top">The top boundary.</param>
        /// <param name="right">The right boundary.</param>
        /// <param name="bottom">The bottom boundary.</param>
        public static void DrawRectangle(this IGraphicRenderer renderer,
            uint color, float width, float left, float top, float right, float bottom)
        {
            // Same as the integer overload: the third argument is fixed to false.
            renderer.DrawRectangle(color, width, false, left, top, right, bottom);
        }

        /// <summary>
        /// Draws a text.
        /// </summary>
        /// <param name="renderer">The renderer.</param>
        /// <param name="text">The text.</param>
        /// <param name="size">The size.</param>
        /// <param name="color">The color.</param>
        /// <param name="x">The x-coordinate.</param>
        /// <param name="y">The y-coordinate.</param>
        /// <param name="isVertical">if set to <see langword="true"/> [is vertical].</param>
        public static void DrawText(this IGraphicRenderer renderer,
            string text, float size, uint color, float x, float y, bool isVertical = false)
        {
            // Regular weight, centred on (x, y) both horizontally and vertically.
            renderer.DrawText(text, size, false, color, x, y,
                HorizontalAlignment.Center, VerticalAlignment.Center, isVertical);
        }

        /// <summary>
        /// Draws a text.
        /// </summary>
        /// <param name="renderer">The renderer.</param>
        /// <param name="text">The text.</param>
        /// <param name="size">The size.</param>
        /// <param name="color">The color.</param>
        /// <param name="x">The x-coordinate.</param>
        /// <param name="y">The y-coordinate.</param>
        /// <param name="horizontalAlignment">The horizontal alignment.</param>
        /// <param name="verticalAlignment">The vertical alignment.</param>
        /// <param name="isVertical">if set to <see langword="true"/> [is vertical].</param>
        public static void DrawText(this IGraphicRenderer renderer, string text,
            float size, uint color, float x, float y,
            HorizontalAlignment horizontalAlignment,
            VerticalAlignment verticalAlignment, bool isVertical = false)
        {
            // The bold flag is false here; DrawBoldText differs only in passing true.
            renderer.DrawText(text, size, false, color, x, y, horizontalAlignment,
                verticalAlignment, isVertical);
        }

        /// <summary>
        /// Draws a bold text.
        /// </summary>
        /// <param name="renderer">The renderer.</param>
        /// <param name="text">The text.</param>
        /// <param name="size">The size.</param>
        /// <param name="color">The color.</param>
        /// <param name="x">The x-coordinate.</param>
        /// <param name="y">The y-coordinate.</param>
        /// <param name="isVertical">if set to <see langword="true"/> [is vertical].</param>
        public static void DrawBoldText(this IGraphicRenderer renderer,
            string text, float size, uint color, float x, float y, bool isVertical = false)
        {
            // Bold weight, centred on (x, y) both horizontally and vertically.
            renderer.DrawText(text, size, true, color, x, y,
                HorizontalAlignment.Center, VerticalAlignment.Center, isVertical);
        }

        /// <summary>
        /// Draws a bold text.
        /// </summary>
        /// <param name="renderer">The renderer.</param>
        /// <param name="text">The text.</param>
        /// <param name="size">The size.</param>
        /// <param name="color">The color.</param>
        /// <param name="x">The x-coordinate.</param>
        /// <param name="y">The y-coordinate.</param>
        /// <param name="horizontalAlignment">The horizontal alignment.</param>
        /// <param name="verticalAlignment">The vertical alignment.</param>
        /// <param name="isVertical">if set to <see langword="true"/> [is vertical].</param>
        public static void DrawBoldText(this IGraphicRenderer renderer,
            string text, float size, uint color, float x, float y,
            HorizontalAlignment horizontalAlignment,
            VerticalAlignment verticalAlignment, bool isVertical = false)
        {
            // The only difference from the matching DrawText overload is that the bold flag is
            // true.
            renderer.DrawText(text, size, true, color, x, y,
                horizontalAlignment, verticalAlignment, isVertical);
        }

        /// <summary>
        /// Draws the specified polyline.
        /// </summary>
        /// <param name="renderer">The renderer.</param>
        /// <param name="color">The color.</param>
        /// <param name="width">The width.</param>
        /// <param name="context">The drawing area configuration.</param>
        /// <param name="data">The polyline.</param>
        /// <param name="isDashed">if set to <see langword="true"/> [is dashed].</param>
        public static void DrawPolyline(this IGraphicRenderer renderer, uint color,
            float width, VerticalAxisConfiguration context, IEnumerable<XyData> data, bool isDashed = false)
        {
            // A null sequence draws nothing. An empty sequence still reaches the renderer, with a
            // zero-length point array.
            if (data == null)
            {
                return;
            }

            var converter = new CoordinateConverter(renderer, context);
            // Points are converted from data units to surface coordinates in input order. No
            // clipping or splitting happens here.
            var points = data.Select(converter.Convert).ToArray();
            renderer.DrawPolyline(color, width, isDashed, points);
        }

        /// <summary>
        /// Draws a bar/histogram graph in a rectangle area.
        /// </summary>
        /// <param name="renderer">The renderer.</param>
        /// <param name="context">The configuration.</param>
        /// <param name="data">The data.</param>
        /// <param name="lessThanOneColor">The color to use for values lower than one.</param>
        /// <param name="oneToTwoColor">The color to use for values between one and two.</param>
        /// <param name="moreThanTwoColor">The color to use for values greater than two.</param>
        public static void DrawBarGraph(this IGraphicRenderer renderer, VerticalAxisConfiguration context,
            IEnumerable<XyData> data, uint lessThanOneColor, uint oneToTwoColor, uint moreThanTwoColor)
        {
            if (data == null)
            {
                return;
            }

            var converter = new CoordinateConverter(renderer, context);
            // The array is reused when possible so the data is enumerated only once. Neighbour
            // lookups by index need random access.
            var array = data as XyData[] ?? data.ToArray();
            for (int k = 0; k < array.Length; k++)
            {
                // Determine the left and right limits (x-axis) of the polygon that represents the bar graph.
                double previousX = (k == 0) ? double.NaN : array[k - 1].X;
                // NaN marks a missing neighbour, so the first and last bars can tell which side
                // has no adjacent point.
                double nextX = (k == array.Length - 1) ? double.NaN : array[k + 1].X;
                double currentX = array[k].X;
                // With no neighbours at all, the bar keeps these defaults and is one X unit wide,
                // centred on its X.
                double lowX = currentX - 0.5;
                double highX = currentX + 0.5;
                // The bar width comes from the spacing to neighbouring points, so bars tile
                // without gaps. Points are assumed to be ordered by X.
                if (!double.IsNaN(previousX) || !double.IsNaN(nextX))
                {
                    if (double.IsNaN(previousX))
                    {
                        highX = (currentX + nextX) / 2;
                        lowX = currentX - (highX - currentX);
                    }
                    else if (double.IsNaN(nextX))
                    {
                        lowX = (previousX + currentX) / 2;
                        highX = currentX + (currentX - lowX);
                    }
                    else
                    {
                        // Each edge sits halfway to the neighbour. For example, with X values 2,
                        // 4, 7 the bar at 4 spans 3 to 5.5.
                        lowX = (previousX + currentX) / 2;
                        highX = (currentX + nextX) / 2;
                    }
                }
                float left = converter.ConvertX(lowX);
                float right = converter.ConvertX(highX);
                // A reversed X axis or unordered X values can make left exceed right. Swapping
                // keeps the rectangle's bounds ordered for FillRectangle.
                if (left > right)
                {
                    GlobalUtilities.Swap(ref left, ref right);
                }
                // Determine the top and bottom limits of the polygon that represents the bar graph.
                float bottom = converter.ConvertY(0);
                // The bar rises from Y = 0 in data units to the point's value.
                double value = array[k].Y;
                float top = converter.ConvertY(value);
                // Draw the polygon.
                if (value < 1)
                {
                    renderer.FillRectangle(lessThanOneColor, left, top, right, bottom);
                }
                else if (value > 2)
                {
                    renderer.FillRectangle(moreThanTwoColor, left, top, right, bottom);
                }
                else
                {
                    renderer.FillRectangle(oneToTwoColor, left, top, right, bottom);
                }
            }
        }

        /// <summary>
        /// Draws a bar/histogram graph in a rectangle area with color selections for a data range.
        /// </summary>
        /// <param name="renderer">The renderer.</param>
        /// <param name="context">The configuration.</param>
        /// <param name="data">The data.</param>
        /// <param name="lessThanOneColor">The color to use for values lower than one.</param>
        /// <param name="oneToTwoColor">The color to use for values between one and two.</param>
        /// <param name="moreThanTwoColor">The color to use for values greater than two.</param>
        /// <param name="lowRangeLimit">The low range limiter.</param>
        /// <param name="highRangeLimit">The high range limiter.</param>
        public static void DrawBarGraphWithColorRanges(this IGraphicRenderer renderer, VerticalAxisConfiguration context,
            IEnumerable<XyData> data, uint lessThanOneColor, uint oneToTwoColor, uint moreThanTwoColor,
            double lowRangeLimit, double highRangeLimit)
        {
            if (data == null)
            {
                return;
            }

            var converter = new CoordinateConverter(renderer, context);
            // The array is reused when possible so the data is enumerated only once; neighbour
            // lookups need indexing.
            var array = (data as XyData[]) ?? data.ToArray();
            for (int k = 0; k < array.Length; k++)
            {
                // Determine the left and right limits (x-axis) of the polygon that represents the bar graph.
                double previousX = (k == 0) ? double.NaN : array[k - 1].X;
                // NaN marks a missing neighbour at either end of the series.
                double nextX = (k == array.Length - 1) ? double.NaN : array[k + 1].X;
                double currentX = array[k].X;
                double lowX = currentX - 0.5;
                double highX = currentX + 0.5;
                // The width comes from neighbour spacing, exactly as in DrawBarGraph. For X values
                // 2, 4, 7 the bar at 4 spans 3 to 5.5.
                if (!double.IsNaN(previousX) || !double.IsNaN(nextX))
                {
                    if (double.IsNaN(previousX))
                    {
                        highX = (currentX + nextX) / 2;
                        lowX = currentX - (highX - currentX);
                    }
                    else if (double.IsNaN(nextX))
                    {
                        lowX = (previousX + currentX) / 2;
                        highX = currentX + (currentX - lowX);
                    }
                    else
                    {
                        lowX = (previousX + currentX) / 2;
                        highX = (currentX + nextX) / 2;
                    }
                }
                float left = converter.ConvertX(lowX);
                float right = converter.ConvertX(highX);
                // Keeps left no greater than right when the X axis is reversed or the X values are
                // not ascending.
                if (left > right)
                {
                    GlobalUtilities.Swap(ref left, ref right);
                }
                // Determine the top and bottom limits of the polygon that represents the bar graph.
                var value = array[k].Y;
                float bottom = converter.ConvertY(0);
                float top = converter.ConvertY(value);
                // Adjust top, bottom for potential negative values by switching the 'top' and 'bottom' values.
                if (value < 0)
                {
                    bottom = converter.ConvertY(value);
                    top = converter.ConvertY(0);
                }

                // Draw the polygon.
                if (value < lowRangeLimit)
                {
                    renderer.FillRectangle(lessThanOneColor, left, top, right, bottom);
                }
                else if (value > highRangeLimit)
                {
                    renderer.FillRectangle(moreThanTwoColor, left, top, right, bottom);
                }
                else
                {
                    renderer.FillRectangle(oneToTwoColor, left, top, right, bottom);
                }
            }
        }

        /// <summary>
        /// Draws the bottom.
        /// </summary>
        /// <param name="renderer">The renderer.</param>
        /// <param name="outlineColor">The outline color.</param>
        /// <param name="outlineWidth">The outline width.</param>
        /// <param name="fillColor">The fill color.</param>
        /// <param name="context">The drawing area configuration.</param>
        /// <param name="data">The bottom shape data.</param>
        public static void DrawBottom(this IGraphicRenderer renderer,
            uint outlineColor, float outlineWidth, uint fillColor,
            VerticalAxisConfiguration context, IEnumerable<XyData> data)
        {
            // A null sequence draws nothing. Points are converted in order and passed unchanged to
            // the renderer's bottom-profile drawing.
            if (data == null)
            {
                return;
            }

            var converter = new CoordinateConverter(renderer, context);
            var points = data.Select(converter.Convert).ToArray();
            renderer.DrawBottom(outlineColor, outlineWidth, fillColor, points);
        }
    }
}
