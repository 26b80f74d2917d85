/*
 * Measures and draws legend entries. The Get methods return LegendRenderingInfo sizes, and the
 * Draw methods paint into the same rectangle: a data or symbol section of dataWidth on the left,
 * then the label text. The bar-chart variants split the data section into three coloured bands
 * with their own labels. The text passed to a Get method and the one drawn must match for the
 * measured widths to fit.
 */
using TalteVan.Framework.UI.Charting.Drawing;
using TalteVan.Framework.UI.Charting.Layers;
using System.Linq;

namespace TalteVan.Framework.UI.Charting.Tools
{
    public static class LegendUtilities
    {
        /// <summary>
        /// The default labels for the three bands, paired by position with the three colours below
        /// and drawn left to right.
        /// </summary>
        public static readonly string BarChartLessThanOneLabel = "<1";
        public static readonly string BarChartOneToTwoLabel = "1-2";
        public static readonly string BarChartMoreThanTwoLabel = ">2";
        public static readonly uint BarChartLessThanOneColor = 0xFF00FF00;
        public static readonly uint BarChartOneToTwoColor = 0xFFFFAA00;
        public static readonly uint BarChartMoreThanTwoColor = 0xFFFF0000;

        public static int GetTextSectionWidth(string label, IGraphicRenderer renderer)
        {
            // Measured text width plus one font size of padding, truncated to int. With font size
            // 10 and text measuring 42.7, the result is 52.
            return (int)(renderer.MeasureTextWidth(label, ChartTheme.LegendFontSize, ChartTheme.LegendLabelsBold) + ChartTheme.LegendFontSize);
        }

        public static int GetDefaultSymbolSectionWidth()
        {
            return (int)(ChartTheme.LegendFontSize * 2);
        }

        public static int GetDefaultHeight()
        {
            // Example: font size 10 gives a row height of 12.5, truncated to 12.
            return (int)(ChartTheme.LegendFontSize * 1.25);
        }

        public static LegendRenderingInfo GetDefaultLegendInfo(LayerBase layer, int itemIndex, string label, IGraphicRenderer renderer)
        {
            return new LegendRenderingInfo(layer, itemIndex, GetTextSectionWidth(label, renderer), GetDefaultSymbolSectionWidth(), GetDefaultHeight());
        }

        public static LegendRenderingInfo GetBarChartLegendInfo(LayerBase layer, int itemIndex, string label, IGraphicRenderer renderer)
        {
            // Each band must fit the widest of the three band labels, so the section is three
            // times that width plus two font sizes. Band label widths 20, 26 and 22 with font size
            // 10 give 26*3+20 = 98.
            return new LegendRenderingInfo(
                       layer,
                       itemIndex,
                       GetTextSectionWidth(label, renderer),
                       new int[] { GetTextSectionWidth(BarChartLessThanOneLabel, renderer), GetTextSectionWidth(BarChartOneToTwoLabel, renderer), GetTextSectionWidth(BarChartMoreThanTwoLabel, renderer) }.Max() * 3 + 2 * ChartTheme.LegendFontSize,
                       GetDefaultHeight());
        }

        public static LegendRenderingInfo GetBarChartLegendInfoCustomLimits(LayerBase layer, int itemIndex, string label, IGraphicRenderer renderer, double lowerLimit, double upperLimit)
        {
            // Each limit is formatted with one decimal. Limits 0.5 and 2 give "<0.5", "0.5-2.0"
            // and ">2.0". These strings must stay identical to the ones in
            // DrawBarChartLegendWithLimits, or the drawn labels may not fit the measured width.
            string barChartLessThanOneLabel = $"<{lowerLimit.ToString("F1")}";
            string barChartOneToTwoLabel = lowerLimit.ToString("F1") + "-" + upperLimit.ToString("F1");
            string barChartMoreThanTwoLabel = $">{upperLimit.ToString("F1")}";
            return new LegendRenderingInfo(
                       layer,
                       itemIndex,
                       GetTextSectionWidth(label, renderer),
                       new int[] { GetTextSectionWidth(barChartLessThanOneLabel, renderer), GetTextSectionWidth(barChartOneToTwoLabel, renderer), GetTextSectionWidth(barChartMoreThanTwoLabel, renderer) }.Max() * 3 + 2 * ChartTheme.LegendFontSize,
                       GetDefaultHeight());
        }

        private static void DrawLineSection(uint lineColor, IGraphicRenderer renderer, int left, int top, int dataWidth, int height)
        {
            float lineSectionWidth = dataWidth - ChartTheme.LegendFontSize / 2f;
            renderer.DrawLine(lineColor, ChartTheme.LineLayerLineWidth, false, left, top + height / 2, left + lineSectionWidth, top + height / 2);
        }

        public static void DrawTextSection(string label, IGraphicRenderer renderer, int left, int top, int dataWidth, int labelWidth, int height, HorizontalAlignment alignment = HorizontalAlignment.Left)
        {
            // Text starts half a font size after the data section. When right-aligned, the anchor
            // moves right by labelWidth minus one font size. For a labelWidth from
            // GetTextSectionWidth, that equals the measured text width, so right-aligned text ends
            // where left-aligned text would.
            renderer.DrawText(label, ChartTheme.LegendFontSize, ChartTheme.LegendLabelsBold, ChartTheme.LegendLabelColor, left + dataWidth + ChartTheme.LegendFontSize / 2 + (alignment == HorizontalAlignment.Right ? labelWidth - ChartTheme.LegendFontSize : 0), top + height / 2, alignment, VerticalAlignment.Center, false);
        }

        public static void DrawLineLegend(string label, uint lineColor, IGraphicRenderer renderer, int left, int top, int labelWidth, int dataWidth, int height)
        {
            DrawTextSection(label, renderer, left, top, dataWidth, labelWidth, height, HorizontalAlignment.Left);
            // Both sections share the same left and top. The text is offset by dataWidth inside
            // DrawTextSection, so the two never overlap.
            DrawLineSection(lineColor, renderer, left, top, dataWidth, height);
        }

        public static void DrawBarChartLegend(string label, uint lineColor, IGraphicRenderer renderer, int left, int top, int labelWidth, int dataWidth, int height)
        {
            // Integer division: a dataWidth of 98 gives bars of 32, leaving 2 pixels at the right
            // of the data section unfilled.
            int barWidth = dataWidth / 3;
            DrawTextSection(label, renderer, left, top, dataWidth, labelWidth, height, HorizontalAlignment.Left);

            // The last two coordinates are the far corner, which is computed from left and top,
            // not a size.
            renderer.FillRectangle(BarChartLessThanOneColor, left, top, left + barWidth, top + height);
            renderer.FillRectangle(BarChartOneToTwoColor, left + barWidth, top, left + 2 * barWidth, top + height);
            renderer.FillRectangle(BarChartMoreThanTwoColor, left + 2 * barWidth, top, left + 3 * barWidth, top + height);

            // Each band label is anchored at the horizontal middle of its bar and the vertical
            // middle of the row.
            renderer.DrawText(BarChartLessThanOneLabel, ChartTheme.LegendFontSize, ChartTheme.TextColor, left + 0.5f * barWidth, top + height / 2);
            renderer.DrawText(BarChartOneToTwoLabel, ChartTheme.LegendFontSize, ChartTheme.TextColor, left + 1.5f * barWidth, top + height / 2);
            renderer.DrawText(BarChartMoreThanTwoLabel, ChartTheme.LegendFontSize, ChartTheme.TextColor, left + 2.5f * barWidth, top + height / 2);
        }

        public static void DrawBarChartLegendWithLimits(string label, uint lineColor, IGraphicRenderer renderer, int left, int top, int labelWidth, int dataWidth, int height, double lowerLimit, double upperLimit)
        {
            string barChartLessThanOneLabel = $"<{lowerLimit.ToString("F1")}";
            string barChartOneToTwoLabel = lowerLimit.ToString("F1") + "-" + upperLimit.ToString("F1");
            string barChartMoreThanTwoLabel = $">{upperLimit.ToString("F1")}";
            // Same three-band layout as DrawBarChartLegend, only with the limit-based labels built
            // above.
            int barWidth = dataWidth / 3;
            DrawTextSection(label, renderer, left, top, dataWidth, labelWidth, height, HorizontalAlignment.Left);

            renderer.FillRectangle(BarChartLessThanOneColor, left, top, left + barWidth, top + height);
            renderer.FillRectangle(BarChartOneToTwoColor, left + barWidth, top, left + 2 * barWidth, top + height);
            renderer.FillRectangle(BarChartMoreThanTwoColor, left + 2 * barWidth, top, left + 3 * barWidth, top + height);

            renderer.DrawText(barChartLessThanOneLabel, ChartTheme.LegendFontSize, ChartTheme.TextColor, left + 0.5f * barWidth, top + height / 2);
            renderer.DrawText(barChartOneToTwoLabel, ChartTheme.LegendFontSize, ChartTheme.TextColor, left + 1.5f * barWidth, top + height / 2);
            renderer.DrawText(barChartMoreThanTwoLabel, ChartTheme.LegendFontSize, ChartTheme.TextColor, left + 2.5f * barWidth, top + height / 2);
        }
    }
}
