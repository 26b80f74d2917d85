/*
 * Paints a chart's background and frame from a FrameConfiguration: axis titles, grid lines with
 * value labels, and the data-area rectangle, using its Layout for pixel positions and its ranges
 * for values. GetGridLineLocations does most of the work in two layers: the numeric overload picks
 * a step from a 1-2-5 sequence so the line count stays within a limit, and the layout overload
 * turns those values into pixel offsets, checks that the labels don't overlap, and retries with
 * fewer lines, falling back to the two range ends. VerticalAxisConfiguration is an immutable
 * snapshot of one vertical axis, changed only through clone methods, and Translate gives the
 * localized name of an axis side.
 */
namespace TalteVan.Framework.UI.Charting.Frame
{
    using Drawing;
    using Globals;
    using Localization;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Tools;
    using Units;

    public class FrameDrawing
    {
        /// <summary>
        /// Allowed steps within each power of ten, so a grid spacing is one of these times a power
        /// of ten, e.g. 0.5, 1, 2, 5, 10, 20, unless minGridLineSpacing raises it.
        /// </summary>
        private static readonly Int32[] GridLineDivisors = new Int32[] { 1, 2, 5 };
        // allow drawing grid labels on grid borders if min/max labels are cut off
        private const Int32 MinNumberOfGridLinesBeforeSwitchingToBorderLabels = 0;

        /// <summary>
        /// Draws background color rectangle for whole control.
        /// Method expects that renderer is initialized.
        /// </summary>
        public static void DrawBackground(IGraphicRenderer renderer, FrameConfiguration context)
        {
            // Covers the whole control from 0,0, not just the data area, so it has to run before
            // DrawFrame or it would paint over the frame.
            renderer.FillRectangle(ChartTheme.BackgroundColor, 0, 0, context.Layout.Width, context.Layout.Height);
        }

        /// <summary>
        /// Draws chart frame, grid lines + values and chart axis labels.
        /// Method expects that renderer is initialized.
        /// </summary>
        public static void DrawFrame(IGraphicRenderer renderer, FrameConfiguration context)
        {
            var configuration = context.Configuration;
            var layout = context.Layout;
            // A data area under one pixel in either direction draws nothing, not even the axis
            // titles or the frame.
            if (layout.DataWidth < 1 || layout.DataHeight < 1)
            {
                return;
            }

            // axis labels
            if (configuration.BottomAxis.LabelVisibility == Visibility.Visible)
            {
                // Prefers the title with units and falls back to the plain title; each is drawn
                // only when its bold width is strictly less than the data width, so a title that
                // fits neither is left out rather than clipped.
                if (configuration.BottomAxis.DisplayUnitsWithLabel && renderer.MeasureTextWidth(configuration.BottomAxis.LabelWithUnits, ChartTheme.FontSize, isBold: true) < layout.DataWidth)
                {
                    renderer.DrawBoldText(configuration.BottomAxis.LabelWithUnits, ChartTheme.FontSize, ChartTheme.TextColor, layout.DataCenterX, layout.BottomLabelY, false);
                }
                else if (renderer.MeasureTextWidth(configuration.BottomAxis.Label, ChartTheme.FontSize, isBold: true) < layout.DataWidth)
                {
                    renderer.DrawBoldText(configuration.BottomAxis.Label, ChartTheme.FontSize, ChartTheme.TextColor, layout.DataCenterX, layout.BottomLabelY, false);
                }
            }

            if (configuration.LeftAxis.LabelVisibility == Visibility.Visible)
            {
                // Vertical titles are measured against DataHeight instead of DataWidth, matching
                // the final true argument passed to DrawBoldText for the left and right axes.
                if (configuration.LeftAxis.DisplayUnitsWithLabel && renderer.MeasureTextWidth(configuration.LeftAxis.LabelWithUnits, ChartTheme.FontSize, isBold: true) < layout.DataHeight)
                {
                    renderer.DrawBoldText(configuration.LeftAxis.LabelWithUnits, ChartTheme.FontSize, ChartTheme.TextColor, layout.LeftLabelX, layout.DataCenterY, true);
                }
                else if (renderer.MeasureTextWidth(configuration.LeftAxis.Label, ChartTheme.FontSize, isBold: true) < layout.DataHeight)
                    {
                    renderer.DrawBoldText(configuration.LeftAxis.Label, ChartTheme.FontSize, ChartTheme.TextColor, layout.LeftLabelX, layout.DataCenterY, true);
                }
            }

            if (configuration.RightAxis.LabelVisibility == Visibility.Visible)
            {
                if (configuration.RightAxis.DisplayUnitsWithLabel && renderer.MeasureTextWidth(configuration.RightAxis.LabelWithUnits, ChartTheme.FontSize, isBold: true) < layout.DataHeight)
                {
                    renderer.DrawBoldText(configuration.RightAxis.LabelWithUnits, ChartTheme.FontSize, ChartTheme.TextColor, layout.RightLabelX, layout.DataCenterY, true);
                }
                else if (renderer.MeasureTextWidth(configuration.RightAxis.Label, ChartTheme.FontSize, isBold: true) < layout.DataHeight)
                {
                    renderer.DrawBoldText(configuration.RightAxis.Label, ChartTheme.FontSize, ChartTheme.TextColor, layout.RightLabelX, layout.DataCenterY, true);
                }
            }

            // grid lines
            var roundFontSize = (Int32)ChartTheme.FontSize / 3;
            // roundFontSize above casts before dividing, so it is integer division: a FontSize of
            // 21 gives 7. It is passed as the extra pixels the first and last labels may reach
            // beyond each end of the axis.
            if (configuration.BottomAxis.GridValuesVisibility == Visibility.Visible)
            {
                foreach (var gridLine in GetGridLineLocations(context.HorizontalRange.Min, context.HorizontalRange.Max, configuration.BottomAxis.InvertDirection, configuration.BottomAxis.MinGridLineSpacing, layout.DataWidth, roundFontSize, configuration.BottomAxis.Measurement, renderer))
                {
                    // Location is a pixel offset from the start of the data area, so adding
                    // DataLeft gives a control coordinate; the label uses LabelLocation, which
                    // differs when an end label was aligned to an edge.
                    var x = layout.DataLeft + gridLine.Location;
                    if (ChartTheme.GridLinesCoordinateRounding)
                    {
                        x = (Single)Math.Round(x);
                    }
                    var x2 = layout.DataLeft + gridLine.LabelLocation;
                    if (ChartTheme.ShowGridLines)
                    {
                        // Lines within 1.5 pixels of the left or right edge are skipped because
                        // the frame drawn last lies there; the label is still drawn.
                        if (x > layout.DataLeft + 1.5 && x < layout.DataRight - 1.5)
                        {
                            renderer.DrawLine(ChartTheme.GridLinesColor, ChartTheme.GridsLinesWidth, false, x, layout.DataTop, x, layout.DataBottom);
                        }
                    }
                    renderer.DrawText(gridLine.Label, ChartTheme.FontSize, false, ChartTheme.TextColor, x2, layout.BottomGridValuesY, gridLine.Alignment, VerticalAlignment.Center);
                }
            }
            if (configuration.LeftAxis.GridValuesVisibility == Visibility.Visible)
            {
                foreach (var gridLine in GetGridLineLocations(context.LeftAxisRange.Min, context.LeftAxisRange.Max, configuration.LeftAxis.InvertDirection, configuration.LeftAxis.MinGridLineSpacing, layout.DataHeight, roundFontSize, configuration.LeftAxis.Measurement, renderer))
                {
                    // Subtracting from DataBottom makes higher values appear higher on screen,
                    // e.g. Location 40 with DataBottom 300 gives y = 260.
                    var y = layout.DataBottom - gridLine.Location;
                    if (ChartTheme.GridLinesCoordinateRounding)
                    {
                        y = (Single)Math.Round(y);
                    }
                    var y2 = layout.DataBottom - gridLine.LabelLocation;
                    if (ChartTheme.ShowGridLines)
                    {
                        if (y > layout.DataTop + 0.5 && y < layout.DataBottom - 0.5)
                        {
                            renderer.DrawLine(ChartTheme.GridLinesColor, ChartTheme.GridsLinesWidth, false, layout.DataLeft, y, layout.DataRight, y);
                        }
                    }
                    renderer.DrawText(gridLine.Label, ChartTheme.FontSize, false, ChartTheme.TextColor, layout.LeftGridValuesX, y2, gridLine.Alignment, VerticalAlignment.Center, true);
                }
                // While the left axis draws full grid lines, the right axis only adds short ticks
                // outside the frame, Padding / 2 long but at least 3 pixels, in text color and
                // regardless of ShowGridLines, so only the left axis's lines cross the data area.
                if (configuration.RightAxis.GridValuesVisibility == Visibility.Visible)
                {
                    foreach (var gridLine in GetGridLineLocations(context.RightAxisRange.Min, context.RightAxisRange.Max, configuration.RightAxis.InvertDirection, configuration.RightAxis.MinGridLineSpacing, layout.DataHeight, roundFontSize, configuration.RightAxis.Measurement, renderer))
                    {
                        var y = layout.DataBottom - gridLine.Location;
                        if (ChartTheme.GridLinesCoordinateRounding)
                        {
                            y = (Single)Math.Round(y);
                        }
                        if (y > layout.DataTop + 0.5 && y < layout.DataBottom - 0.5)
                        {
                            renderer.DrawLine(ChartTheme.TextColor, ChartTheme.LineWidth, false, layout.DataRight, y, layout.DataRight + Math.Max(3, layout.Padding / 2), y);
                        }
                        var y2 = layout.DataBottom - gridLine.LabelLocation;
                        renderer.DrawText(gridLine.Label, ChartTheme.FontSize, false, ChartTheme.TextColor, layout.RightGridValuesX, y2, gridLine.Alignment, VerticalAlignment.Center, true);
                    }
                }
            }
            else if (configuration.RightAxis.GridValuesVisibility == Visibility.Visible)
            {
                foreach (var gridLine in GetGridLineLocations(context.RightAxisRange.Min, context.RightAxisRange.Max, configuration.RightAxis.InvertDirection, configuration.RightAxis.MinGridLineSpacing, layout.DataHeight, roundFontSize, configuration.RightAxis.Measurement, renderer))
                {
                    var y = layout.DataBottom - gridLine.Location;
                    if (ChartTheme.GridLinesCoordinateRounding)
                    {
                        y = (Single)Math.Round(y);
                    }
                    if (ChartTheme.ShowGridLines)
                    {
                        if (y > layout.DataTop + 0.5 && y < layout.DataBottom - 0.5)
                        {
                            renderer.DrawLine(ChartTheme.GridLinesColor, ChartTheme.GridsLinesWidth, false, layout.DataLeft, y, layout.DataRight, y);
                        }
                    }
                    var y2 = layout.DataBottom - gridLine.LabelLocation;
                    renderer.DrawText(gridLine.Label, ChartTheme.FontSize, false, ChartTheme.TextColor, layout.RightGridValuesX, y2, gridLine.Alignment, VerticalAlignment.Center, true);
                }
            }

            // chart frame
            renderer.DrawRectangle(ChartTheme.FrameColor, ChartTheme.LineWidth, layout.DataLeft, layout.DataTop, layout.DataRight, layout.DataBottom);
        }

        /// <summary>
        /// Places grid lines for one axis along a span of pixelWidth pixels, which callers pass as
        /// the data height for vertical axes. It asks the numeric overload for values under a line
        /// limit, then lays out labels one by one; on any overlap it retries with fewer lines, and
        /// if no count fits it returns only the min and max ends. Labels may reach
        /// additionalLabelSpaceOnLeftAndRight pixels past each end.
        /// </summary>
        public static FrameDrawingGridLineInfo[] GetGridLineLocations(Double min, Double max, Boolean invertDirection, Double minGridLineSpacing, Int32 pixelWidth, Int32 additionalLabelSpaceOnLeftAndRight, Measurement measurement, IGraphicRenderer renderer, Single fontSize = Single.NaN, Single minLabelSpacing = Single.NaN)
        {
            // A negative spacing turns grid values off for the axis.
            if (minGridLineSpacing < 0.0)
            {
                return new FrameDrawingGridLineInfo[0];
            }
            if (Single.IsNaN(fontSize))
            {
                fontSize = ChartTheme.FontSize;
            }
            if (Single.IsNaN(minLabelSpacing))
            {
                minLabelSpacing = ChartTheme.MinLabelSpacing;
            }

            var minLabel = measurement.Format(min);
            var minLabelWidth = renderer.MeasureTextWidth(minLabel, fontSize, false);
            // Gives up before any layout when the min label plus two font sizes, or both end
            // labels plus one font size, is wider than the span including the extra room at both
            // ends.
            if (minLabelWidth + 2f * fontSize > pixelWidth + 2 * additionalLabelSpaceOnLeftAndRight)
            {
                return new FrameDrawingGridLineInfo[0];
            }
            var maxLabel = measurement.Format(max);
            var maxLabelWidth = renderer.MeasureTextWidth(maxLabel, fontSize, false);
            if (minLabelWidth + maxLabelWidth + fontSize > pixelWidth + 2 * additionalLabelSpaceOnLeftAndRight)
            {
                return new FrameDrawingGridLineInfo[0];
            }

            // The starting limit is how many three-digit labels would fit side by side, e.g. a
            // span of 600 pixels and a width of 24 for "123" allows at most 25 lines.
            var sampleLabelWidth = renderer.MeasureTextWidth("123", fontSize, false);
            var maxNumberOfGridLines = (Int32)(pixelWidth / sampleLabelWidth);
            while (maxNumberOfGridLines > 0)
            {
                var gridLineValues = GetGridLineLocations(min, max, minGridLineSpacing, maxNumberOfGridLines);
                if (gridLineValues.Length == 0)
                {
                    break;
                }
                if (invertDirection)
                {
                    // Reversed so results run in increasing pixel order, which the overlap check
                    // relies on; inverted axes measure location from max instead of min.
                    gridLineValues = Enumerable.Reverse(gridLineValues).ToArray();
                }

                var result = new FrameDrawingGridLineInfo[gridLineValues.Length];
                var fits = true;
                // nextFreeLocation is the first pixel the next label may start at; starting at
                // minus the extra room lets the first label use that room.
                Double nextFreeLocation = -additionalLabelSpaceOnLeftAndRight;
                for (var index = 0; index < gridLineValues.Length; index++)
                {
                    var value = gridLineValues[index];
                    var label = measurement.Format(value);
                    var labelWidth = renderer.MeasureTextWidth(label, fontSize, false);
                    // Linear map from value to pixels, e.g. min 0, max 10, span 500: value 2 lands
                    // at 100, or at 400 on an inverted axis.
                    var location = (invertDirection ? max - value : value - min) / (max - min) * pixelWidth;
                    var labelLocation = location;
                    var alignment = HorizontalAlignment.Center;
                    var labelEnd = labelLocation + labelWidth / 2f;
                    // A centered label starting before the free position overlaps its neighbor.
                    // Only the first label may recover, by aligning its left edge to the start of
                    // the extra room; any later overlap rejects this line count.
                    if (nextFreeLocation > location - labelWidth / 2f)
                    {
                        if (index > 0)
                        {
                            fits = false;
                            break;
                        }
                        labelLocation = -additionalLabelSpaceOnLeftAndRight;
                        alignment = HorizontalAlignment.Left;
                        labelEnd = labelLocation + labelWidth;
                    }
                    // Running past the end is allowed only for the last value, which is then
                    // right-aligned to the end of the extra room and must still clear the previous
                    // label; otherwise this count is rejected. For a right-aligned label the
                    // anchor is its right edge, so labelEnd equals it.
                    if (labelEnd > pixelWidth + additionalLabelSpaceOnLeftAndRight)
                    {
                        if (index < gridLineValues.Length - 1 || nextFreeLocation > pixelWidth + additionalLabelSpaceOnLeftAndRight - labelWidth)
                        {
                            fits = false;
                            break;
                        }
                        labelLocation = pixelWidth + additionalLabelSpaceOnLeftAndRight;
                        alignment = HorizontalAlignment.Right;
                        labelEnd = labelLocation;
                    }
                    result[index] = new FrameDrawingGridLineInfo(value, (Single)location, (Single)labelLocation, label, alignment);
                    // Each label reserves minLabelSpacing pixels after its end before the next one
                    // may start.
                    nextFreeLocation = labelEnd + minLabelSpacing;
                }
                if (fits)
                {
                    return result;
                }
                // Lowers the limit to one below its current value, or to the number of values just
                // produced if that is smaller, so each retry strictly shrinks it and the loop
                // ends.
                maxNumberOfGridLines = Math.Min(maxNumberOfGridLines - 1, gridLineValues.Length);
            }

            // Fallback when no line count fits: only the two range ends with the formatted min and
            // max labels, left-aligned at the start and right-aligned at the end, swapped on an
            // inverted axis.
            return new FrameDrawingGridLineInfo[]
            {
                new FrameDrawingGridLineInfo(invertDirection ? max : min, 0f, -additionalLabelSpaceOnLeftAndRight, invertDirection ? maxLabel : minLabel, HorizontalAlignment.Left),
                new FrameDrawingGridLineInfo(invertDirection ? min : max, pixelWidth, pixelWidth + additionalLabelSpaceOnLeftAndRight, invertDirection ? minLabel : maxLabel, HorizontalAlignment.Right),
            };
        }

        /// <summary>
        /// Picks a step from the 1-2-5 sequence so the line count does not exceed
        /// maxNumberOfGridLines, then lists the multiples of the step within [min, max]. Example:
        /// min 0, max 10, limit 4: step 1 gives 11 divisions, step 2 gives 6, step 5 gives 3, so
        /// the result is 0, 5, 10.
        /// </summary>
        public static Double[] GetGridLineLocations(Double min, Double max, Double minGridLineSpacing, Int32 maxNumberOfGridLines)
        {
            if (Double.IsNaN(min) || Double.IsNaN(max))
            {
                // NaN bounds yield a fixed 0 and 1 rather than an empty result.
                return new Double[] { 0.0, 1.0 };
            }
            // A zero-width range is widened by 0.01 each way so there is a span to divide.
            if (min == max)
            {
                min -= 0.01;
                max += 0.01;
            }
            if (maxNumberOfGridLines < 0)
            {
                maxNumberOfGridLines = 0;
            }

            var divisorIndex = 0;
            var divisorMultiplier = 1.0;
            Int32 numberOfDivisions;
            // The first loop shrinks the step (1, 0.5, 0.2, 0.1, 0.05, ...) until there are at
            // least as many divisions as the limit; the second grows it (1, 2, 5, 10, 20, ...)
            // until there are no more than the limit, giving the finest step within the limit.
            // Int32.MinValue marks a count that came out NaN and ends with an empty array.
            while ((numberOfDivisions = GetNumberOfDivisions(min, max, GetDivisor(divisorIndex, divisorMultiplier))) < maxNumberOfGridLines)
            {
                if (numberOfDivisions == Int32.MinValue)
                {
                    return new Double[0];
                }
                divisorIndex--;
                if (divisorIndex < 0)
                {
                    divisorIndex = GridLineDivisors.Length - 1;
                    divisorMultiplier /= 10.0;
                }
            }
            while ((numberOfDivisions = GetNumberOfDivisions(min, max, GetDivisor(divisorIndex, divisorMultiplier))) > maxNumberOfGridLines)
            {
                if (numberOfDivisions == Int32.MinValue)
                {
                    return new Double[0];
                }
                divisorIndex++;
                if (divisorIndex >= GridLineDivisors.Length)
                {
                    divisorIndex = 0;
                    divisorMultiplier *= 10.0;
                }
            }

            var divisor = GetDivisor(divisorIndex, divisorMultiplier);
            // A minimum spacing overrides the chosen step, which can then leave the 1-2-5 sequence
            // and produce fewer lines than the limit.
            if (divisor < minGridLineSpacing)
            {
                divisor = minGridLineSpacing;
            }
            // Rounding digits, about two beyond the step's own scale, used to strip floating-point
            // drift from repeated addition; step 5 gives log10(0.05) = -1.3, truncated to -1, so 1
            // decimal.
            var decimals = Math.Max(0, -(Int32)Math.Log10(divisor / 100.0));
            // Starts at the multiple of the step at or below min and moves up one step if it is
            // below, so no line lies under min; lines continue up to and including max.
            var gridLine = Math.Floor(min / divisor) * divisor;
            var gridLines = new List<Double>();
            if (gridLine < min)
            {
                gridLine = Math.Round(gridLine + divisor, decimals);
            }
            while (gridLine <= max)
            {
                gridLines.Add(gridLine);
                gridLine = Math.Round(gridLine + divisor, decimals);
            }
            return gridLines.ToArray();
        }

        private static Double GetDivisor(Int32 divisorIndex, Double divisorMultiplier)
        {
            // divisorIndex must stay within 0 to 2; the calling loops wrap it and move the power
            // of ten instead.
            return GridLineDivisors[divisorIndex] * divisorMultiplier;
        }

        private static Int32 GetNumberOfDivisions(Double min, Double max, Double divisor)
        {
            // Counts lines from the step multiple at or below min up to max, both ends included.
            // Example: min 0.3, max 9.7, step 2: the start floors to 0, ceil(9.7 / 2) = 5 steps,
            // plus 1 gives 6.
            min = Math.Floor(min / divisor) * divisor;
            if (Double.IsNaN(min) || Double.IsNaN(max) || Double.IsNaN(divisor))
            {
                return Int32.MinValue;
            }
            return (Int32)Math.Ceiling((max - min) / divisor) + 1;
        }

        /// <summary>
        /// Immutable result for one grid line: Value is the data value, Location the line's pixel
        /// offset from the start of the data area, and LabelLocation with Alignment tell where and
        /// how its label is anchored, which differ from the centered default only for edge-aligned
        /// end labels.
        /// </summary>
        public class FrameDrawingGridLineInfo
        {
            public FrameDrawingGridLineInfo(Double value, Single location, Single labelLocation, String label, HorizontalAlignment alignment)
            {
                Value = value;
                Location = location;
                LabelLocation = labelLocation;
                Label = label;
                Alignment = alignment;
            }

            public Double Value { get; }
            public Single Location { get; }
            public Single LabelLocation { get; }
            public String Label { get; }
            public HorizontalAlignment Alignment { get; }
        }
    }

    /// <summary>
    /// Immutable snapshot of one vertical axis: its side, its layers, the data area size and both
    /// ranges with their inversion flags. Changes are made by cloning; ContentVersion rises only
    /// through CloneWithNewContentVersion, while the other two clone methods start again at 0.
    /// </summary>
    public class VerticalAxisConfiguration
    {
        /// <summary>
        /// Takes the horizontal range and inversion from the bottom axis, and the vertical range
        /// and inversion from whichever side axis matches side.
        /// </summary>
        public VerticalAxisConfiguration(VerticalAxisSide side, System.Collections.Generic.IEnumerable<Layers.LayerBase> layers, FrameConfiguration frameConfiguration)
            : this(side, layers, frameConfiguration.Layout.DataWidth, frameConfiguration.Layout.DataHeight, frameConfiguration.HorizontalRange, frameConfiguration.Configuration.BottomAxis.InvertDirection, side == VerticalAxisSide.Left ? frameConfiguration.LeftAxisRange : frameConfiguration.RightAxisRange, side == VerticalAxisSide.Left ? frameConfiguration.Configuration.LeftAxis.InvertDirection : frameConfiguration.Configuration.RightAxis.InvertDirection)
        {

        }

        public VerticalAxisConfiguration(VerticalAxisSide side, System.Collections.Generic.IEnumerable<Layers.LayerBase> layers, Int32 pixelWidth, Int32 pixelHeight, Range horizontalRange, Boolean invertHorizontalAxis, Range verticalRange, Boolean invertVerticalAxis)
        {
            Side = side;
            // An existing ReadOnlyCollection is kept as the same instance; any other sequence is
            // copied into an array, so later changes to that sequence do not reach this snapshot.
            this.Layers = layers as System.Collections.ObjectModel.ReadOnlyCollection<Layers.LayerBase> ?? new System.Collections.ObjectModel.ReadOnlyCollection<Layers.LayerBase>(layers.ToArray());
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            HorizontalRange = horizontalRange;
            InvertHorizontalAxis = invertHorizontalAxis;
            VerticalRange = verticalRange;
            InvertVerticalAxis = invertVerticalAxis;
        }

        public VerticalAxisSide Side { get; }
        public System.Collections.ObjectModel.ReadOnlyCollection<Layers.LayerBase> Layers { get; }
        public Int32 PixelWidth { get; }
        public Int32 PixelHeight { get; }
        public Range HorizontalRange { get; }
        public Boolean InvertHorizontalAxis { get; }
        public Range VerticalRange { get; }
        public Boolean InvertVerticalAxis { get; }

        public Int32 ContentVersion { get; private set; }

        public VerticalAxisConfiguration CloneWithNewFrameConfiguration(FrameConfiguration frameConfiguration)
        {
            return new VerticalAxisConfiguration(Side, Layers, frameConfiguration);
        }

        public VerticalAxisConfiguration CloneWithNewLayers(System.Collections.Generic.IEnumerable<Layers.LayerBase> layers)
        {
            return new VerticalAxisConfiguration(Side, layers as System.Collections.ObjectModel.ReadOnlyCollection<Layers.LayerBase> ?? new System.Collections.ObjectModel.ReadOnlyCollection<Layers.LayerBase>(layers.ToArray()), PixelWidth, PixelHeight, HorizontalRange, InvertHorizontalAxis, VerticalRange, InvertVerticalAxis);
        }

        public VerticalAxisConfiguration CloneWithNewContentVersion()
        {
            return new VerticalAxisConfiguration(Side, Layers, PixelWidth, PixelHeight, HorizontalRange, InvertHorizontalAxis, VerticalRange, InvertVerticalAxis) { ContentVersion = ContentVersion + 1 };
        }
    }

    public static class VerticalAxisSideExtensions
    {
        public static String Translate(this VerticalAxisSide enumValue)
        {
            switch (enumValue)
            {
                case VerticalAxisSide.Left: return Lang.Enum_VerticalAxisSide_Left;
                case VerticalAxisSide.Right: return Lang.Enum_VerticalAxisSide_Right;
                // Values other than Left and Right fall back to the shared default translation.
                default: return GlobalUtilities.DefaultTranslate(enumValue);
            }
        }
    }
}
