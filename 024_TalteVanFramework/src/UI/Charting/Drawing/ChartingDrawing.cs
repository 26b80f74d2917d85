/*
 * Supplies the chart's look: ChartTheme exposes sizes, line widths, colors and flags, and Colors
 * holds packed 32-bit color constants plus a rainbow lookup that maps a number within a range to a
 * color. Most sizes are expression-bodied and multiply by PlatformUtilities.ChartingScale, so they
 * are recomputed on every read and follow a scale change, while colors and read-only flags are
 * fixed at type initialization. Grid line width and coordinate rounding depend on whether the
 * operating system string contains WINDOWS.
 */
namespace TalteVan.Framework.UI.Charting.Drawing
{
    using Globals;
    using System;

    public static class ChartTheme
    {
        //chart default
        public static Single FontSize => 14f * PlatformUtilities.ChartingScale;
        public static Single MinLabelSpacing => 10f * PlatformUtilities.ChartingScale;
        /// <summary>
        /// Clamped to at least one pixel so a scale below 1 cannot thin the frame further; the
        /// other widths have no such floor.
        /// </summary>
        public static Single LineWidth => Math.Max(1f, 1f * PlatformUtilities.ChartingScale);
        public static Single ThickLineWidth => 2f * PlatformUtilities.ChartingScale;
        public static Single GridsLinesWidth
        {
            get
            {
                // Upper-casing first makes the match ignore case; on Windows the width is a fixed
                // 0.3 that ignores ChartingScale, elsewhere it scales like the other widths.
                if (PlatformUtilities.OperatingSystemInfo.ToUpperInvariant().Contains("WINDOWS"))
                {
                    return 0.3f;
                }
                return 1f * PlatformUtilities.ChartingScale;
            }
        }
        public static UInt32 BackgroundColor { get; } = Colors.White;
        public static UInt32 TextColor { get; } = Colors.Black;
        public static UInt32 FrameColor { get; } = Colors.Black;
        public static UInt32 GridLinesColor { get; } = Colors.LightGray;
        /// <summary>
        /// The only settable member here; FrameDrawing reads it on each draw to decide whether full
        /// grid lines are painted, while grid value labels are drawn either way.
        /// </summary>
        public static Boolean ShowGridLines { get; set; } = true;
        /// <summary>
        /// The opposite of the Windows test above, evaluated once: off Windows, FrameDrawing rounds
        /// grid line coordinates to whole pixels before drawing.
        /// </summary>
        public static Boolean GridLinesCoordinateRounding { get; } = !PlatformUtilities.OperatingSystemInfo.ToUpperInvariant().Contains("WINDOWS");

        public static Boolean LegendLabelsBold { get; } = false;
        public static UInt32 LegendLabelColor { get; } = Colors.Black;
        public static UInt32 LegendBackgroundColor { get; } = Colors.White;
        public static UInt32 LegendFrameColor { get; } = Colors.DarkGray;
        public static Single LegendFontSize => 12f * PlatformUtilities.ChartingScale;

        public static Single LineLayerLineWidth => 2f * PlatformUtilities.ChartingScale;
    }

    public static class Colors
    {
        /// <summary>
        /// Colors are packed with alpha in the top byte, as FromRgb shows, so a zero top byte is
        /// fully transparent.
        /// </summary>
        public const UInt32 Transparent = 0x0000000;
        public const UInt32 White = 0xffffffff;
        public const UInt32 Black = 0xff000000;
        public const UInt32 Red = 0xffff0000;
        public const UInt32 Green = 0xff00ff00;
        public const UInt32 Blue = 0xff0000ff;
        public const UInt32 DarkGray = 0xff606060;
        public const UInt32 LightGray = 0xffb0b0b0;
        public const UInt32 Yellow = 0xffffff00;
        public const UInt32 Orange = 0xffff6a00;
        public const UInt32 RslOrange = 0xffffa500;
        public const UInt32 Purple = 0xffff00ff;
        public const UInt32 DarkPurple = 0xff7f007f;
        public const UInt32 DarkOrange = 0xffdf4a00;
        public const UInt32 LightOrange = 0xffffaa00;
        public const UInt32 DarkBrown = 0xff654321;

        public const UInt32 BottomTrackLineColor = 0xff0000ff; // blue
        public const UInt32 GgaTrackLineColor = 0xff800080; // purple
        public const UInt32 VtgTrackLineColor = 0xffffa500; // orange

        public static UInt32 FromRgb(UInt32 rgb)
        {
            // Sets the alpha byte to 0xff so the result is opaque, e.g. 0x123456 becomes
            // 0xff123456; bits already set in rgb are never cleared.
            return 0xff000000 | rgb;
        }

        public static readonly System.Collections.ObjectModel.ReadOnlyCollection<UInt32> DefaultMultiLineColors = new System.Collections.ObjectModel.ReadOnlyCollection<UInt32>(new[] { Red, Blue, Green, RslOrange, Purple, Yellow, DarkGray, LightGray, Black });

        /// <summary>
        /// Higher values get lower indices: the relative position gives an offset from 0 to 100,
        /// shifted by rainbowCenter - 50, and Rainbow.Length is added before the modulo so a
        /// negative shift still gives a non-negative index. With rainbowCenter 50, value = maxValue
        /// gives Rainbow[0], the midpoint offset 50, and value = minValue offset 100.
        /// </summary>
        public static UInt32 InterpolateRainbowColor(Double value, Double minValue, Double maxValue, Int32 rainbowCenter = 50)
        {
            // Checked first so a zero-width range returns the center entry instead of dividing by
            // zero; here rainbowCenter is used as the index without wrapping.
            if (minValue == maxValue)
            {
                return Rainbow[rainbowCenter];
            }
            if (Double.IsNaN(value) || Double.IsNaN(minValue) || Double.IsNaN(maxValue))
            {
                return Transparent;
            }
            // Out-of-range values are clamped, so anything below minValue gets the color of
            // minValue.
            if (value < minValue)
            {
                value = minValue;
            }
            else if (value > maxValue)
            {
                value = maxValue;
            }
            var index = (Int32)(((maxValue - value) / (maxValue - minValue)) * 100.0 + (rainbowCenter - 50) + Rainbow.Length);
            return Rainbow[index % Rainbow.Length];
        }

        private static readonly UInt32[] Rainbow = new UInt32[] { 0xffff0000, 0xffff0d00, 0xffff1a00, 0xffff2600, 0xffff3300, 0xffff4000, 0xffff4d00, 0xffff5900, 0xffff6600, 0xffff7300, 0xffff8000, 0xffff8c00, 0xffff9900, 0xffffa600, 0xffffb300, 0xffffbf00, 0xffffcc00, 0xffffd900, 0xffffe600, 0xfffff200, 0xffffff00, 0xfff2ff00, 0xffe6ff00, 0xffd9ff00, 0xffccff00, 0xffbfff00, 0xffb3ff00, 0xffa6ff00, 0xff99ff00, 0xff8cff00, 0xff80ff00, 0xff73ff00, 0xff66ff00, 0xff59ff00, 0xff4dff00, 0xff40ff00, 0xff33ff00, 0xff26ff00, 0xff1aff00, 0xff0dff00, 0xff00ff00, 0xff00ff0d, 0xff00ff1a, 0xff00ff26, 0xff00ff33, 0xff00ff40, 0xff00ff4d, 0xff00ff59, 0xff00ff66, 0xff00ff73, 0xff00ff86, 0xff00ff93, 0xff00ff9f, 0xff00ffac, 0xff00ffb9, 0xff00ffc6, 0xff00ffd2, 0xff00ffdf, 0xff00ffec, 0xff00fff9, 0xff00f9ff, 0xff00ecff, 0xff00dfff, 0xff00d2ff, 0xff00c6ff, 0xff00b9ff, 0xff00acff, 0xff009fff, 0xff0093ff, 0xff0086ff, 0xff0079ff, 0xff006cff, 0xff0060ff, 0xff0053ff, 0xff0046ff, 0xff0039ff, 0xff002dff, 0xff0020ff, 0xff0013ff, 0xff0006ff, 0xff0600ff, 0xff1300ff, 0xff2000ff, 0xff2d00ff, 0xff3900ff, 0xff4600ff, 0xff5300ff, 0xff6000ff, 0xff6c00ff, 0xff7900ff, 0xff8600ff, 0xff9300ff, 0xff9f00ff, 0xffac00ff, 0xffb900ff, 0xffc600ff, 0xffd200ff, 0xffdf00ff, 0xffec00ff, 0xffff00ff, 0xffff00f2, 0xffff00e6, 0xffff00d9, 0xffff00cc, 0xffff00bf, 0xffff00b3, 0xffff00a6, 0xffff0099, 0xffff008c, 0xffff0080, 0xffff0073, 0xffff0066, 0xffff0059, 0xffff004d, 0xffff0040, 0xffff0033, 0xffff0026, 0xffff001a, 0xffff000d, 0xffff0000 };
    }
}
