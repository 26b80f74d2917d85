/*
 * Draws one element of a profile parameter as a colour map: each sample becomes a vertical column
 * of coloured depth cells, with a profile-depth line and the water bottom drawn over it.
 * ExtractRangeAndData walks the measurement's samples, gives each column an x span reaching
 * half-way to its neighbours, and gathers the x, depth and value extents. The draw method caches
 * that column list in _lastPlottedData for GetToolTipValue to hit-test. It also stores the colour
 * range in _lastDrawingCellRange, which both legend methods read, so tooltips and legend reflect
 * the most recent draw. GetCellRange reruns the extraction without collecting columns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.MeasurementDisplayData;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.Parameters;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.UI.Charting.Control;
using TalteVan.Framework.UI.Charting.Drawing;
using TalteVan.Framework.UI.Charting.Frame;
using TalteVan.Framework.UI.Charting.Layers;
using TalteVan.Framework.UI.Charting.Tools;
using TalteVan.Globals;
using TalteVan.Units;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.Chart
{
    /// <summary>
    /// Colour map layer for one parameter element; it also serves the chart's colour-map queries
    /// through IColorMapLayer.
    /// </summary>
    public sealed class MovingBoatColorMapChartLayer : MovingBoatLayerBase, IColorMapLayer
    {
        private readonly MovingBoatParameter _parameter;
        /// <summary>
        /// Picks the element of a multi-element parameter; passed to GetProfileData and used for
        /// the element name in the label.
        /// </summary>
        private readonly int _parameterElementIndex;
        /// <summary>
        /// Chooses whether HorizontalValueHelper yields track distance or time for the x axis.
        /// </summary>
        private readonly bool _isHorizontalAxisTrackDistance;
        /// <summary>
        /// When true, only ValidCellCount cells from FirstValidCellIndex are ranged, drawn and
        /// hit-tested; otherwise every cell from FirstValidCellIndex to the end is used.
        /// </summary>
        private readonly bool _isCellScreeningEnabled;
        private readonly bool _drawSolidBottom;
        /// <summary>
        /// Columns from the last draw, read by GetToolTipValue; null until the first draw, and
        /// empty when there were no samples.
        /// </summary>
        private List<KeyValuePair<CellSpan, ProfileParameterData>> _lastPlottedData;
        private Range _lastDrawingCellRange = new Range(0, 1);  // make sure range is non-zero so that after user resets to assume, the range gets back to something reasonable

        #region constructor

        public MovingBoatColorMapChartLayer(ChartModel chart, MovingBoatDisplayDataModel displayData, MovingBoatSampleType? sampleType, MovingBoatParameter parameter, int parameterElementIndex, VerticalAxisSide verticalAxis, bool isHorizontalAxisTrackDistance)
            : base(parameter.Name, chart, displayData, sampleType, verticalAxis, true, false, false)
        {
            // initialize fields
            _parameter = parameter;
            _parameterElementIndex = parameterElementIndex;
            _isHorizontalAxisTrackDistance = isHorizontalAxisTrackDistance;

            // Screening needs both the parameter's own flag and the transect threshold setting.
            _isCellScreeningEnabled = parameter.CellScreeningAppliesToProfileParameter && displayData.Measurement.TransectSetup.CalculationThresholds.EnableCellScreening;
            // The bottom fill follows the threshold setting alone, so it can be on while this
            // parameter's cells are unscreened.
            _drawSolidBottom = displayData.Measurement.TransectSetup.CalculationThresholds.EnableCellScreening;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Produces the x range of all columns, y from 0 to the deepest water depth, and the cell
        /// value range rounded outward to a grid step. When includeData is false, data comes back
        /// null and only the range is computed.
        /// </summary>
        private void ExtractRangeAndData(out XyzRange range, out List<KeyValuePair<CellSpan, ProfileParameterData>> data, bool includeData)
        {
            data = includeData ? new List<KeyValuePair<CellSpan, ProfileParameterData>>() : null;

            // horizontal helper (handles both Distance & Time cases)
            var axisHelper = new HorizontalValueHelper(_isHorizontalAxisTrackDistance, Measurement.Samples);

            // With no samples, data stays an empty list (when requested) and the range is
            // undefined.
            if (axisHelper.Samples == null || !axisHelper.Samples.Any())
            {
                // if there are no samples, there is no data to get
                range = XyzRange.Undefined;
                return;
            }

            // Sentinels: extents still at these values after the loop mean nothing contributed,
            // checked when building zRange and xyRange.
            double xMinValue = double.MaxValue;
            double xMaxValue = double.MinValue;
            double yMaxValue = double.MinValue;
            double zMinValue = double.MaxValue;
            double zMaxValue = double.MinValue;

            for (int i = 0; i < axisHelper.Samples.Count; i++)
            {
                MovingBoatSampleModel sample = axisHelper.Samples[i];

                // Only samples whose station is explicitly unused are skipped; a sample with no
                // station is kept.
                if (sample.StationaryStation?.UseStation == false)
                {
                    continue;
                }

                // Lower sample types are skipped and the first higher type ends the loop, so every
                // matching sample is reached only when samples are ordered by sample type.
                if (SampleType.HasValue)
                {
                    if (sample.SampleType < SampleType.Value)
                    {
                        continue;
                    }

                    if (sample.SampleType > SampleType.Value)
                    {
                        break;
                    }
                }

                double x = axisHelper[i];
                // A neighbour of another sample type counts as absent, so a column never stretches
                // toward a column of a different type.
                MovingBoatSampleModel prevSample = i <= 0 ? null : axisHelper.Samples[i - 1];
                if (SampleType.HasValue)
                {
                    if (SampleType != prevSample?.SampleType)
                    {
                        prevSample = null;
                    }
                }
                MovingBoatSampleModel nextSample = i >= axisHelper.Samples.Count - 1 ? null : axisHelper.Samples[i + 1];
                if (SampleType.HasValue)
                {
                    if (SampleType != nextSample?.SampleType)
                    {
                        nextSample = null;
                    }
                }
                // NaN marks a missing neighbour for the span calculation below.
                double prevX = prevSample == null ? double.NaN : axisHelper[i - 1];
                double nextX = nextSample == null ? double.NaN : axisHelper[i + 1];

                // In a stationary summary the neighbours are replaced by the nearest samples whose
                // station is used, searching outward in both directions regardless of sample type.
                if (DisplayData.Measurement.IsStationarySummary)
                {
                    // go find representative points for measure start & end
                    for (int j = i - 1; j >= 0; j--)
                    {
                        if (axisHelper.Samples[j].StationaryStation.UseStation)
                        {
                            prevSample = axisHelper.Samples[j];
                            prevX = axisHelper[j];
                            break;
                        }
                    }
                    for (int j = i + 1; j < axisHelper.Samples.Count; j++)
                    {
                        if (axisHelper.Samples[j].StationaryStation.UseStation)
                        {
                            nextSample = axisHelper.Samples[j];
                            nextX = axisHelper[j];
                            break;
                        }
                    }
                }

                double xMin = double.NaN;
                double xMax = double.NaN;
                // A NaN x leaves both bounds NaN; the comparisons below are then false, so such a
                // sample adds nothing to the x extent, but its column is still stored and later
                // skipped when drawing.
                if (!double.IsNaN(x))
                {
                    // An isolated sample gets a one-unit span, e.g. x = 10 gives 9.5 to 10.5.
                    if (double.IsNaN(prevX) && double.IsNaN(nextX))
                    {
                        // bins have zero length
                        xMin = x - 0.5;
                        xMax = x + 0.5;
                    }
                    else
                    {
                        // Bounds sit half-way to each neighbour, mirrored at an end: prev 4, x 6,
                        // next 10 gives 5 to 8; a first sample at 0 with next 2 gives -1 to 1.
                        xMin = double.IsNaN(prevX) ? (x - ((nextX - x) / 2)) : ((x + prevX) / 2);
                        xMax = double.IsNaN(nextX) ? (x + ((x - prevX) / 2)) : ((x + nextX) / 2);
                    }
                }

                if (xMinValue > xMin) xMinValue = xMin;
                if (xMaxValue < xMax) xMaxValue = xMax;

                var chartModelData = _parameter.GetProfileData(Measurement, sample, _parameterElementIndex);
                if (yMaxValue < chartModelData.WaterDepth) yMaxValue = chartModelData.WaterDepth;
                // End of the cells to use; the same rule is repeated when drawing and in the
                // tooltip so all three agree.
                int endIndex = _isCellScreeningEnabled ? (chartModelData.FirstValidCellIndex + chartModelData.ValidCellCount) : (chartModelData.Cells.Count);
                // NaN cells fail both comparisons, so they never widen the value range.
                for (int j = chartModelData.FirstValidCellIndex; j < endIndex; j++)
                {
                    double value = chartModelData.Cells[j];
                    if (zMinValue > value) zMinValue = value;
                    if (zMaxValue < value) zMaxValue = value;
                }

                data?.Add(new KeyValuePair<CellSpan, ProfileParameterData>(new CellSpan(x, xMin, xMax), chartModelData));
            }

            // Sentinels left untouched become NaN, giving an undefined range.
            var zRange = new Range(zMinValue == double.MaxValue ? double.NaN : zMinValue, zMaxValue == double.MinValue ? double.NaN : zMaxValue);
            // Rounds the value range outward to a grid step. With locations 2, 4, 6, 8 the spacing
            // is 6 / 3 = 2 (doubled only when there are more than four), so 2.3 to 7.9 becomes 2
            // to 8.
            if (!zRange.IsUndefined && zRange.Span > 0)
            {
                var locations = FrameDrawing.GetGridLineLocations(zRange.Min, zRange.Max, double.NaN, 10);  // only for the range values, no axis grid lines
                if (locations.Length >= 2)
                {
                    double spacing = (locations.Last() - locations.First()) / (locations.Length - 1);
                    if (locations.Length > 4) spacing *= 2;
                    zRange = new Range(Math.Floor(zRange.Min / spacing) * spacing, Math.Ceiling(zRange.Max / spacing) * spacing);
                    // Decimals follow the spacing: 2 / 100 = 0.02, Log10 is about -1.7, truncated
                    // to -1 and negated gives one decimal, which trims floating-point residue from
                    // the multiply.
                    double decimals = Math.Max(0, -(int)Math.Log10((spacing / 100)));
                    zRange = new Range(Math.Round(zRange.Min, (int)decimals), Math.Round(zRange.Max, (int)decimals));
                }
            }

            XyRange xyRange;
            // The plot area is undefined when no column had a usable x or no water depth was read;
            // the y minimum is always 0 (the surface).
            if (xMinValue == double.MaxValue || yMaxValue == double.MinValue)
            {
                xyRange = XyRange.Undefined;
            }
            else
            {
                xyRange = new XyRange(xMinValue, 0, xMaxValue, yMaxValue);
            }

            // Stationary percent discharge is plotted on a fixed 0 to 100 vertical scale instead
            // of water depth.
            if (DisplayData.Measurement.IsStationarySummary && _parameter == DisplayData.Parameters.StationaryPercentDischarge)
            {
                xyRange = new XyRange(xMinValue, 0, xMaxValue, 100);
            }

            range = new XyzRange(xyRange.MinX, xyRange.MinY, zRange.Min, xyRange.MaxX, xyRange.MaxY, zRange.Max);
        }

        /// <summary>
        /// Always extracts and caches the columns, even when only the known range is requested;
        /// drawing then uses the value range, replaced by the chart's manual range when one is set.
        /// </summary>
        public override void InternalDrawAndKnownRangeProcessing(IGraphicRenderer renderer, VerticalAxisConfiguration context, out XyRange lastKnownRange, bool doNotDrawJustUpdateLastKnownRange)
        {
            // get data & range
            ExtractRangeAndData(out var range, out var data, true);
            _lastPlottedData = data;

            // project data
            lastKnownRange = new XyRange(range.MinX, range.MinY, range.MaxX, range.MaxY);
            // Range-only calls return before the manual range and _lastDrawingCellRange are
            // touched.
            if (doNotDrawJustUpdateLastKnownRange)
            {
                return;
            }

            // This parameter is drawn as full-height bars instead of cells, and skips the manual
            // range and the legend range update.
            if (DisplayData.Measurement.IsStationarySummary && _parameter == DisplayData.Parameters.StationaryPercentDischargeAsProfileParameterForChartingOnly)
            {
                StationaryDrawPercentDischarge(renderer, context, data);
                return;
            }

            // Override the range if AutoScale is set to false and a manualRange is given (by chartmodel)
            var manualRange = Chart.ColorMapManualRange;
            // The manual range replaces only the colour range; x and y stay as extracted.
            if (manualRange != null)
            {
                range = new XyzRange(range.MinX, range.MinY, manualRange.Min, range.MaxX, range.MaxY, manualRange.Max);
            }

            // check range for null (after overwriting it with manual values, so it doesn't matter that this is late)
            if (!range.ZRange.IsUndefined)
            {
                // Kept only when defined, so the legend keeps its last usable range instead of
                // collapsing.
                _lastDrawingCellRange = range.ZRange;
            }
            if (range.XRange.IsUndefined || range.YRange.IsUndefined || range.ZRange.IsUndefined)
            {
                return;
            }

            // Plot color map
            var convertor = new CoordinateConverter(renderer, context);
            foreach (var dataSet in data)
            {
                if (double.IsNaN(dataSet.Key.CenterX))
                {
                    continue;
                }

                float minX = convertor.ConvertX(dataSet.Key.MinX);
                float maxX = convertor.ConvertX(dataSet.Key.MaxX);
                // Swapped when the axis conversion runs right to left, so minX is always the left
                // pixel edge.
                if (minX > maxX) GlobalUtilities.Swap(ref minX, ref maxX);
                // Columns entirely outside the visible width are culled.
                if (maxX < 0 || minX > renderer.Width)
                {
                    continue;
                }

                // Pixel top of cell 0; cellHeight is one cell's height in pixels, derived from the
                // pixel distance of one CellSize in depth.
                float topY = convertor.ConvertY(dataSet.Value.CellStart);
                if (topY > renderer.Height)
                {
                    continue;
                }

                float cellHeight = convertor.ConvertY(dataSet.Value.CellStart + dataSet.Value.CellSize) - topY;
                // Skips a column whose whole cell stack lies above the top edge.
                if (topY + cellHeight * dataSet.Value.Cells.Count < 0f)
                {
                    continue;
                }

                // Moves down to the first valid cell; cells above it are not drawn.
                topY += dataSet.Value.FirstValidCellIndex * cellHeight;
                if (topY > renderer.Height)
                {
                    continue;
                }

                int endIndex = _isCellScreeningEnabled ? (dataSet.Value.FirstValidCellIndex + dataSet.Value.ValidCellCount) : (dataSet.Value.Cells.Count);
                for (int i = dataSet.Value.FirstValidCellIndex; i < endIndex; i++)
                {
                    double value = dataSet.Value.Cells[i];
                    float bottomY = topY + cellHeight;
                    // NaN cells and cells ending above pixel 1 are not painted, but topY still
                    // advances so later cells keep their position.
                    if (!double.IsNaN(value) && bottomY >= 1)
                    {
                        uint color = Colors.InterpolateRainbowColor(value, range.MinZ, range.MaxZ, 50);
                        // Right and bottom edges extend one pixel so neighbouring cells overlap by
                        // a pixel.
                        renderer.FillRectangle(color, minX, topY, maxX + 1, bottomY + 1);
                    }
                    topY = bottomY;
                    // Cells below the visible area end the column.
                    if (topY > renderer.Height)
                    {
                        break;
                    }
                }
            }

            // Profile-depth line at ProfileDepth plus CellInterference for each column, drawn over
            // the cells.
            renderer.DrawPolyline(0xFF000000, ChartTheme.LineWidth, context, data.Select(p => new XyData(p.Key.CenterX, p.Value.ProfileDepth + p.Value.CellInterference)), false);

            // Water-bottom line, filled grey underneath only when cell screening is enabled.
            renderer.DrawBottom(0xFF000000, ChartTheme.LineLayerLineWidth, _drawSolidBottom ? 0xFF606060 : 0u, 
                context, data.Select(p => new XyData(p.Key.CenterX, p.Value.WaterDepth)));
        }

        /// <summary>
        /// Repeats the draw geometry on the cached columns, using the context's pixel size, and
        /// returns the formatted value of the first painted cell under the mouse, or null when none
        /// is hit or nothing was drawn yet.
        /// </summary>
        public string GetToolTipValue(FloatPoint mousePosition, VerticalAxisConfiguration context)
        {
            if (_lastPlottedData == null) return null;

            // Plot color map
            var convertor = new CoordinateConverter(new IntSize(context.PixelWidth, context.PixelHeight), context);
            foreach (var dataSet in _lastPlottedData)
            {
                if (double.IsNaN(dataSet.Key.CenterX))
                {
                    continue;
                }

                float minX = convertor.ConvertX(dataSet.Key.MinX);
                float maxX = convertor.ConvertX(dataSet.Key.MaxX);
                if (minX > maxX) GlobalUtilities.Swap(ref minX, ref maxX);
                if (maxX < 0 || minX > context.PixelWidth)
                {
                    continue;
                }

                // X bounds are inclusive, so on a shared column edge the earlier column wins.
                if (mousePosition.X < minX || mousePosition.X > maxX)
                {
                    continue;
                }

                float topY = convertor.ConvertY(dataSet.Value.CellStart);
                if (topY > context.PixelHeight)
                {
                    continue;
                }

                float cellHeight = convertor.ConvertY(dataSet.Value.CellStart + dataSet.Value.CellSize) - topY;
                if (topY + cellHeight * dataSet.Value.Cells.Count < 0f)
                {
                    continue;
                }

                topY += dataSet.Value.FirstValidCellIndex * cellHeight;
                if (topY > context.PixelHeight)
                {
                    continue;
                }

                int endIndex = _isCellScreeningEnabled ? (dataSet.Value.FirstValidCellIndex + dataSet.Value.ValidCellCount) : (dataSet.Value.Cells.Count);
                for (int i = dataSet.Value.FirstValidCellIndex; i < endIndex; i++)
                {
                    double value = dataSet.Value.Cells[i];
                    float bottomY = topY + cellHeight;
                    if (!double.IsNaN(value) && bottomY >= 1)
                    {
                        // Only cells that the draw would paint can match; NaN cells yield no
                        // tooltip.
                        if (topY <= mousePosition.Y && mousePosition.Y <= bottomY)
                        {
                            return _parameter.Measurement.FormatWithUnitName(value);
                        }
                    }
                    topY = bottomY;
                    if (topY > context.PixelHeight)
                    {
                        break;
                    }
                }
            }

            return null;
        }

        #endregion

        #region IChartLayer overrides

        /// <summary>
        /// Width estimate: three times the widths of the min, centre and max labels plus three
        /// label spacings, at least the title width and at most 15 font sizes, split evenly between
        /// label and data halves, with a height of four font sizes. For example, title 120 and data
        /// 200 at font size 12 cap to 180, giving 90 and 90.
        /// </summary>
        public override LegendRenderingInfo GetLegendInfo(IGraphicRenderer renderer, int itemIndex)
        {
            // get info for our single legend item
            int labelWidth = (int)(renderer.MeasureTextWidth(GetLabelWithUnits(), ChartTheme.LegendFontSize, ChartTheme.LegendLabelsBold) + ChartTheme.LegendFontSize);
            const int S = 3;
            float dataWidth = S * renderer.MeasureTextWidth(_parameter.Measurement.Format(_lastDrawingCellRange.Min), ChartTheme.LegendFontSize)
                              + S * renderer.MeasureTextWidth(_parameter.Measurement.Format(_lastDrawingCellRange.Center), ChartTheme.LegendFontSize)
                              + S * renderer.MeasureTextWidth(_parameter.Measurement.Format(_lastDrawingCellRange.Max), ChartTheme.LegendFontSize)
                              + S * ChartTheme.MinLabelSpacing;
            var dataWidthFloat = Math.Min(Math.Max(labelWidth, dataWidth), ChartTheme.LegendFontSize * 15);
            return new LegendRenderingInfo(this, itemIndex, dataWidthFloat / 2, dataWidthFloat / 2, ChartTheme.LegendFontSize * 4);
        }

        /// <summary>
        /// Lays out a title, a gradient bar inset by one font size on each side, ticks below it,
        /// and value labels under the ticks, all based on _lastDrawingCellRange.
        /// </summary>
        public override void DrawLegend(IGraphicRenderer renderer, int itemIndex, int left, int top, int labelWidth, int dataWidth, int height)
        {
            // theHorizontalCenter holds the item's right edge, left plus both widths;
            // horizontalCenter is the midpoint where the title goes.
            int theHorizontalCenter = left + labelWidth + dataWidth;
            int horizontalCenter = (left + theHorizontalCenter) / 2;
            float verticalCenterOffset = ChartTheme.LegendFontSize;

            // From here dataWidth is the bar's pixel width between the two insets.
            dataWidth = (int)(theHorizontalCenter - left - verticalCenterOffset * 2);
            var locationRange = _lastDrawingCellRange;

            // calculate width & middle value
            string minValue = _parameter.Measurement.Format(locationRange.Min);
            float minWidth = renderer.MeasureTextWidth(minValue, ChartTheme.LegendFontSize);
            string maxValue = _parameter.Measurement.Format(locationRange.Max);
            float maxWidth = renderer.MeasureTextWidth(maxValue, ChartTheme.LegendFontSize);
            string centerValue = _parameter.Measurement.Format(locationRange.Center);
            float centerWidth = renderer.MeasureTextWidth(centerValue, ChartTheme.LegendFontSize);

            // draw title
            string label = GetLabelWithUnits();
            renderer.DrawText(label, ChartTheme.LegendFontSize, false, ChartTheme.TextColor, horizontalCenter,
                top + ChartTheme.LegendFontSize * 0.6f, HorizontalAlignment.Center, VerticalAlignment.Center);

            // main rectangle
            for (int x = 0; x < dataWidth; x++)
            {
                renderer.DrawLine(Colors.InterpolateRainbowColor(x, 0, dataWidth, 50), 1, false, left + verticalCenterOffset + x, top + ChartTheme.LegendFontSize * 1.5f,
                    left + verticalCenterOffset + x, top + ChartTheme.LegendFontSize * 2.5f);
            }

            renderer.DrawRectangle(ChartTheme.FrameColor, ChartTheme.LineWidth, left + ChartTheme.LegendFontSize, top + ChartTheme.LegendFontSize * 1.5f,
                theHorizontalCenter - ChartTheme.LegendFontSize, top + ChartTheme.LegendFontSize * 2.5f);

            // don't have space to draw grid lines / labels around rectangle
            if (minWidth + maxWidth + ChartTheme.MinLabelSpacing > theHorizontalCenter - left)
            {
                return;
            }

            // detect spacing we're going to use
            var gridLines = FrameDrawing.GetGridLineLocations(locationRange.Min, locationRange.Max, false, double.NaN, dataWidth, (int)ChartTheme.LegendFontSize, _parameter.Measurement, renderer, ChartTheme.LegendFontSize, ChartTheme.LegendFontSize / 2);

            // Falls back to end labels when fewer than three grid lines are found or the end
            // labels do not match the formatted min and max.
            if (gridLines.Length < 3 || gridLines.First().Label != minValue || gridLines.Last().Label != maxValue)
            {
                // detected spacing doesn't fit, draw min & max values, then try to fit center value as well

                // draw 2 ends first, but only ends
                renderer.DrawLine(ChartTheme.FrameColor, ChartTheme.LineWidth, false, left + verticalCenterOffset, top + ChartTheme.LegendFontSize * 2.5f,
                    left + verticalCenterOffset, top + ChartTheme.LegendFontSize * 2.8f);
                // Narrow labels are centred on the tick; wider ones are aligned to the outer edge
                // to stay inside the item.
                if (minWidth < ChartTheme.LegendFontSize * 2)
                {
                    renderer.DrawText(minValue, ChartTheme.LegendFontSize, false, ChartTheme.TextColor, left + verticalCenterOffset, top + ChartTheme.LegendFontSize * 3.4f,
                        HorizontalAlignment.Center, VerticalAlignment.Center);
                }
                else
                {
                    renderer.DrawText(minValue, ChartTheme.LegendFontSize, false, ChartTheme.TextColor, left, top + ChartTheme.LegendFontSize * 3.4f,
                        HorizontalAlignment.Left, VerticalAlignment.Center);
                }

                renderer.DrawLine(ChartTheme.FrameColor, ChartTheme.LineWidth, false, theHorizontalCenter - verticalCenterOffset, top + ChartTheme.LegendFontSize * 2.5f,
                    theHorizontalCenter - verticalCenterOffset, top + ChartTheme.LegendFontSize * 2.8f);
                if (maxWidth < ChartTheme.LegendFontSize * 2)
                {
                    renderer.DrawText(maxValue, ChartTheme.LegendFontSize, false, ChartTheme.TextColor, theHorizontalCenter - verticalCenterOffset, top + ChartTheme.LegendFontSize * 3.4f,
                        HorizontalAlignment.Center, VerticalAlignment.Center);
                }
                else
                {
                    renderer.DrawText(maxValue, ChartTheme.LegendFontSize, false, ChartTheme.TextColor, theHorizontalCenter, top + ChartTheme.LegendFontSize * 3.4f,
                        HorizontalAlignment.Right, VerticalAlignment.Center);
                }

                // next, try to fit center
                int middleValueCenterLocation = (left + theHorizontalCenter) / 2;
                // The centre label is drawn only if it clears both end labels with half an inset
                // to spare.
                if (left + minWidth < middleValueCenterLocation - centerWidth / 2 + verticalCenterOffset / 2 && middleValueCenterLocation + centerWidth / 2 + verticalCenterOffset / 2 < theHorizontalCenter - maxWidth / 2)
                {
                    renderer.DrawLine(ChartTheme.FrameColor, ChartTheme.LineWidth, false, middleValueCenterLocation, top + ChartTheme.LegendFontSize * 2.5f,
                        middleValueCenterLocation, top + ChartTheme.LegendFontSize * 2.8f);
                    renderer.DrawText(centerValue, ChartTheme.LegendFontSize, false, ChartTheme.TextColor, middleValueCenterLocation, top + ChartTheme.LegendFontSize * 3.4f,
                        HorizontalAlignment.Center, VerticalAlignment.Center);
                }
            }
            else
            {
                // try to fit grid lines
                float start = left + verticalCenterOffset;
                foreach (var curGridLine in gridLines)
                {
                    float loc = start + curGridLine.Location;
                    if (ChartTheme.GridLinesCoordinateRounding)
                    {
                        loc = (float)Math.Round(loc);
                    }
                    // From Table.GetLegendRenderingHelperForEachLayer: "round up to whole points to avoid blurry pixels during rendering (because we start top & left at an odd number and are drawing over 2x2 dot pixels)"
                    if (ChartTheme.GridLinesCoordinateRounding)
                    {
                        loc = (float)Math.Round(loc);
                    }
                    float labelLocation = start + curGridLine.LabelLocation;
                    renderer.DrawLine(ChartTheme.FrameColor, ChartTheme.LineWidth, false, loc, top + ChartTheme.LegendFontSize * 2.5f,
                        loc, top + ChartTheme.LegendFontSize * 2.8f);
                    renderer.DrawText(curGridLine.Label, ChartTheme.LegendFontSize, false, ChartTheme.TextColor, labelLocation, top + ChartTheme.LegendFontSize * 3.4f,
                        curGridLine.Alignment, VerticalAlignment.Center);
                }
            }
        }

        /// <summary>
        /// Appends a dot and the element name when the parameter has more than one element, and the
        /// unit abbreviation in parentheses when a measurement exists; for element 1 of a
        /// two-element parameter this is Label, ".", ElementNames[1], then " (unit)".
        /// </summary>
        private string GetLabelWithUnits()
        {
            return Label + (_parameter.ElementCount == 1 ? "" : "." + _parameter.ElementNames[_parameterElementIndex])
                               + (_parameter.Measurement == null ? "" : " (" + _parameter.Measurement.DisplayUnit.Abbreviation + ")");
        }

        #endregion

        #region IColorMapLayer methods

        public Measurement UnitsMeasurement => _parameter.Measurement;

        /// <summary>
        /// Unlike drawing, this ignores the manual range and leaves the cached columns and legend
        /// range unchanged; the result is undefined when there are no samples.
        /// </summary>
        public Range GetCellRange()
        {
            ExtractRangeAndData(out var range, out var data, false);
            return new Range(range.MinZ, range.MaxZ);
        }

        #endregion

        /// <summary>
        /// Each column with non-zero water depth becomes a full-height bar (10 px beyond both
        /// edges) coloured from its first cell: negative is transparent, up to 5 green, up to 10
        /// yellow, anything else red, including NaN since every comparison fails. The value is
        /// printed centred with one decimal in the current culture.
        /// </summary>
        private void StationaryDrawPercentDischarge(IGraphicRenderer renderer, VerticalAxisConfiguration context, List<KeyValuePair<CellSpan, ProfileParameterData>> data)
        {
            // Plot color map
            var convertor = new CoordinateConverter(renderer, context);
            foreach (var dataSet in data)
            {
                // stationary percent discharge
                if (dataSet.Value.WaterDepth == 0)
                {
                    continue;
                }

                float minX = convertor.ConvertX(dataSet.Key.MinX);
                float maxX = convertor.ConvertX(dataSet.Key.MaxX);
                if (minX > maxX) GlobalUtilities.Swap(ref minX, ref maxX);
                var value = dataSet.Value.Cells[0];
                uint color;
                if (value < 0)
                {
                    color = 0x00000000;
                }
                else if (value <= 5)
                {
                    color = 0xFF00FF00;
                }
                else if (value <= 10)
                {
                    color = 0xFFFFFF00;
                }
                else
                {
                    color = 0xFFFF0000;
                }

                renderer.FillAndOutlineRectangle(color, 0xFFFFFFFF, 2, false, minX, -10, maxX, renderer.Height + 10);
                renderer.DrawText(value.ToString("0.0", NumberFormatInfo.CurrentInfo), ChartTheme.FontSize, 0xFF000000, (minX + maxX) / 2,
                    renderer.Height / 2f, HorizontalAlignment.Center, VerticalAlignment.Center);
            }
        }

        /// <summary>
        /// Immutable horizontal extent of one column: the sample's x and the half-way bounds
        /// computed in ExtractRangeAndData.
        /// </summary>
        private class CellSpan
        {
            public CellSpan(double centerX, double minX, double maxX)
            {
                CenterX = centerX;
                MinX = minX;
                MaxX = maxX;
            }

            public double CenterX { get; }
            public double MinX { get; }
            public double MaxX { get; }
        }
    }
}
