/*
 * Draws the vertical profile of one moving-boat parameter for a single selected sample, with cell
 * values along the horizontal axis and depth down the vertical axis. ExtractRangeAndData picks the
 * sample and collects one ProfileParameterData for each chosen element index. It also computes the
 * data range, which extrapolation fits widen when they are enabled.
 * InternalDrawAndKnownRangeProcessing reuses that output to shade below the deepest water depth
 * and to draw one polyline per element plus one per profile section fit. The legend methods share
 * one item numbering: extrapolation fits take items 1 to 3, and the SNR parameter puts a pulse
 * type and frequency header at item 0.
 */
using static TalteVan.Framework.Calculations.ProfileExtrapolation;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.Parameters;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.UI.Charting.Control;
using TalteVan.Framework.UI.Charting.Drawing;
using TalteVan.Framework.UI.Charting.Frame;
using TalteVan.Framework.UI.Charting.Layers;
using TalteVan.Framework.UI.Charting.Tools;
using TalteVan.Globals;
using TalteVan.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.Framework.UI.Charting.Control.FrameElements;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.QCWarnings;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.MeasurementDisplayData;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.Chart
{
    /// <summary>
    /// Represents a profile chart layer.
    /// </summary>
    public sealed class MovingBoatProfileChartLayer : MovingBoatLayerBase
    {
        /// <summary>
        /// Gets the profile parameter.
        /// </summary>
        private readonly MovingBoatParameter _parameter;

        /// <summary>
        /// Element indexes read from the parameter, in ascending order: one index when the
        /// constructor was given a specific element, otherwise every element from 0 to ElementCount
        /// - 1.
        /// </summary>
        private readonly int[] _parameterElementIndexes;

        /// <summary>
        /// Line colours of the three extrapolation fits. Both the drawing loop and DrawLegend use
        /// them, so changing one here changes the plot and the legend together.
        /// </summary>
        private const uint ExtrapolationTopFitColor = 0xFF00FF00;
        private const uint ExtrapolationMiddleFitColor = 0xFF7F007F;
        private const uint ExtrapolationBottomFitColor = 0xFFDF4A00;

        /// <summary>
        /// True only when the parameter is the DisplayData's DischargePerCell instance; the value
        /// is passed on to the extrapolation calculation.
        /// </summary>
        private readonly bool _isMovingBoatDischargeData;

        /// <summary>
        /// Whether fits are computed and drawn: for DischargePerCell, or for the stationary normal
        /// velocity profile of a measurement that is a stationary summary. It also fixes the legend
        /// at four items.
        /// </summary>
        private readonly bool _drawExtrapolation;
        /// <summary>
        /// Initializes a new instance of the <see cref="MovingBoatProfileChartLayer"/> class.
        /// </summary>
        /// <param name="chart">The chart.</param>
        /// <param name="displayData">The profile display data.</param>
        /// <param name="parameter">The profile parameter.</param>
        /// <param name="verticalAxis">The vertical axis used for this layer.</param>
        public MovingBoatProfileChartLayer(ChartModel chart, MovingBoatDisplayDataModel displayData, MovingBoatSampleType? sampleType, MovingBoatParameter parameter, int? parameterElementIndex, VerticalAxisSide verticalAxis)
            : base(parameter.Name, chart, displayData, sampleType, verticalAxis, false, true, true)
        {
            _parameter = parameter;
            // Parameters are matched by object identity against the instances held in
            // DisplayData.Parameters, not by name.
            _isMovingBoatDischargeData = ReferenceEquals(_parameter, DisplayData.Parameters.DischargePerCell);
            _drawExtrapolation = ReferenceEquals(_parameter, DisplayData.Parameters.DischargePerCell) ||
                                (displayData.Measurement.IsStationarySummary && ReferenceEquals(_parameter, DisplayData.Parameters.StationaryNormalVelocityProfile));

            // With parameterElementIndex 2 the range is start 2, end 2, giving [2]; with null and
            // ElementCount 3 it is 0 to 2, giving [0, 1, 2].
            var start = parameterElementIndex ?? 0;
            var end = parameterElementIndex ?? _parameter.ElementCount - 1;
            _parameterElementIndexes = Enumerable.Range(start, end - start + 1).ToArray();
        }

        /// <summary>
        /// Extracts the range and data.
        /// </summary>
        /// <param name="range">The range.</param>
        /// <param name="data">The data.</param>
        /// <param name="includeData">True to include data in the data pair, false to include nothing.</param>
        private void ExtractRangeAndData(out XyRange range, out List<KeyValuePair<int, ProfileParameterData>> data, out MovingBoatSampleModel sample, bool includeData)
        {
            // Every output is set before the first early return, so when nothing can be drawn the
            // caller sees an undefined range, no sample, and either an empty list or null.
            data = includeData ? new List<KeyValuePair<int, ProfileParameterData>>() : null;
            range = XyRange.Undefined;
            sample = null;

            var samples = Measurement.Samples;
            if (!samples.Any())
            {
                return;
            }

            // A selection out of range, including a negative index, leaves the range undefined.
            var sampleIndex = Measurement.SelectedSampleIndex;
            if (sampleIndex < 0 || sampleIndex >= samples.Count)
            {
                return;
            }
            var displaySample = samples[sampleIndex];
            // With a sample type filter, a selected sample of a lower type is replaced by the
            // first sample of the wanted type, and one of a higher type by the last such sample;
            // an equal type is kept. If no sample has the wanted type, the method returns with the
            // range undefined.
            if (SampleType.HasValue)
            {
                if (displaySample.SampleType < SampleType.Value)
                {
                    displaySample = samples.FirstOrDefault(s => s.SampleType == SampleType.Value);
                    if (ReferenceEquals(displaySample, null))
                    {
                        return;
                    }
                }
                else if (displaySample.SampleType > SampleType.Value)
                {
                    displaySample = samples.LastOrDefault(s => s.SampleType == SampleType.Value);
                    if (ReferenceEquals(displaySample, null))
                    {
                        return;
                    }
                }
            }
            sample = displaySample;

            // Sentinels: each maximum stays at double.MinValue and each minimum at double.MaxValue
            // until some profile supplies a value.
            var maxWaterDepth = double.MinValue;
            var maxProfileDepth = double.MinValue;

            var minValueSoFar = double.MaxValue;
            var maxValueSoFar = double.MinValue;

            foreach (var id in _parameterElementIndexes)
            {
                var profile = _parameter.GetProfileData(DisplayData.Measurement, sample, id); 

                if (maxWaterDepth < profile.WaterDepth)
                {
                    maxWaterDepth = profile.WaterDepth;
                }
                if (maxProfileDepth < profile.ProfileDepth)
                {
                    maxProfileDepth = profile.ProfileDepth;
                }
                // Only the valid cells, from FirstValidCellIndex for ValidCellCount cells, set the
                // value range; the drawing loop later plots every cell.
                for (var j = profile.FirstValidCellIndex; j < profile.FirstValidCellIndex + profile.ValidCellCount; ++j)
                {
                    var reading = profile.Cells[j];
                    if (minValueSoFar > reading)
                    {
                        minValueSoFar = reading;
                    }
                    if (maxValueSoFar < reading)
                    {
                        maxValueSoFar = reading;
                    }
                }
                if (_drawExtrapolation)
                {
                    // Each fit section's points also widen the value range, so the fitted curves
                    // are not cut off at the chart edge. The stationary station's extrapolation
                    // configuration is used when the sample has one, otherwise the transect
                    // setup's.
                    foreach (var profileSectionType in GlobalUtilities.EnumGetValues<ProfileSectionType>())
                    {
                        var extrapolationConfiguration = (sample.StationaryStation?.Station.ExtrapolationConfiguration) ?? 
                                                         (DisplayData.Measurement.TransectSetup.ExtrapolationConfiguration);
                        var points = ExtrapolatedProfileDataArray.GetExrapolatedProfileDataArray(sample, profileSectionType, profile, extrapolationConfiguration, _isMovingBoatDischargeData);

                        // Points are ignored when the list is empty or when every point is
                        // undefined or a zero point.
                        if(points.Any() && !points.All(s => s.IsUndefined || s.IsZeroPoint))
                        {
                            var minX = points.Min(p => p.X);
                            if (minValueSoFar > minX)
                            {
                                minValueSoFar = minX;
                            }
                            var maxX = points.Max(p => p.X);
                            if (maxValueSoFar < maxX)
                            {
                                maxValueSoFar = maxX;
                            }
                        }
                    }
                }

                // The list is null when includeData is false, so only the range is computed.
                data?.Add(new KeyValuePair<int, ProfileParameterData>(id, profile));
            }

            // An untouched sentinel becomes NaN, for example when no profile had any valid cells.
            var valueRange = new Range(
                                 minValueSoFar == double.MaxValue ? double.NaN : minValueSoFar,
                                 maxValueSoFar == double.MinValue ? double.NaN : maxValueSoFar);
            // The vertical range runs from 0 to the larger of 1.1 times the deepest water depth
            // and the deepest profile depth, and is then resized by 1.05. Example: water depth 10
            // and profile depth 9 give max(11, 9) = 11 before resizing.
            range = new XyRange(
                            valueRange.Min,
                            0, 
                            valueRange.Max, 
                            Math.Max(maxWaterDepth * 1.1, (maxProfileDepth))).GetResized(1.05);
        }

        /// <summary>
        /// Always recomputes lastKnownRange from the current sample. It draws only when that range
        /// is defined and doNotDrawJustUpdateLastKnownRange is false.
        /// </summary>
        public override void InternalDrawAndKnownRangeProcessing(IGraphicRenderer renderer, VerticalAxisConfiguration context, out XyRange lastKnownRange, bool doNotDrawJustUpdateLastKnownRange)
        {
            ExtractRangeAndData(out lastKnownRange, out var data, out var sample, true);

            if (lastKnownRange.IsUndefined)
            {
                return;
            }

            if (doNotDrawJustUpdateLastKnownRange)
            {
                return;
            }

            if (data.Any())
            {
                var converter = new CoordinateConverter(renderer, context);

                // Everything from the pixel row of the deepest water depth down to the bottom of
                // the renderer is filled with one grey, whatever the profile values.
                var beyondCutLineY = converter.ConvertY(data.Max(item => item.Value.WaterDepth));
                renderer.FillRectangle(0xFF606060u, 0, beyondCutLineY, renderer.Width, renderer.Height);

                foreach (var item in data)
                {
                    // A profile whose first cell lies below the bottom edge is skipped. cellSize
                    // is the pixel height of one cell, taken as the converted distance from
                    // CellStart to CellStart + CellSize.
                    var firstCellCenterY = converter.ConvertY(item.Value.CellStart);
                    if (firstCellCenterY > renderer.Height)
                    {
                        continue;
                    }
                    var cellSize = converter.ConvertY(item.Value.CellStart + item.Value.CellSize) - firstCellCenterY;

                    // The profile is also skipped when its whole column of cells ends above the
                    // top edge.
                    if (firstCellCenterY + (cellSize * item.Value.Cells.Count) < 0)
                    {
                        continue;
                    }
                    // One point per cell: x is the cell value, and y steps down from the first
                    // cell by cellSize per index. The colour is chosen by element index.
                    renderer.DrawPolyline(
                                _parameter.ElementColors[item.Key],
                                ChartTheme.LineLayerLineWidth,
                                false,
                                item.Value.Cells.Select((c, ix) => new FloatPoint(converter.ConvertX(c), firstCellCenterY + (ix * cellSize))).ToArray());

                    if (!_drawExtrapolation)
                    {
                        continue;
                    }

                    // Recomputes the same fit points as ExtractRangeAndData, with the same choice
                    // of configuration, so the drawn curves match the computed range.
                    foreach (var profileSectionType in GlobalUtilities.EnumGetValues<ProfileSectionType>())
                    {
                        var extrapolationConfiguration = (sample.StationaryStation?.Station.ExtrapolationConfiguration) ??
                                                         (DisplayData.Measurement.TransectSetup.ExtrapolationConfiguration);
                        var points = ExtrapolatedProfileDataArray.GetExrapolatedProfileDataArray(sample, profileSectionType, item.Value, extrapolationConfiguration, _isMovingBoatDischargeData);
                        // Each section type has its own colour: Top, MidSection for the middle fit,
                        // and any other section type for the bottom fit; these must match the
                        // colours in DrawLegend.
                        var lineColor = profileSectionType == ProfileSectionType.TopSection ? ExtrapolationTopFitColor :
                                        (profileSectionType == ProfileSectionType.MidSection ? ExtrapolationMiddleFitColor :
                                        ExtrapolationBottomFitColor);
                        renderer.DrawPolyline(
                                lineColor,
                                ChartTheme.LineLayerLineWidth,
                                false,
                            points.Select(p => converter.Convert(p)).ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// Four items when fits are drawn (item 0 plus one per fit); for SNR, one header item plus
        /// one per element; otherwise one per element.
        /// </summary>
        public override int GetLegendItemCount()
        {
            if (_drawExtrapolation)
            {
                return 4;
            }

            if (ReferenceEquals(_parameter, DisplayData.Parameters.Snr))
            {
                return _parameter.ElementCount + 1;
            }
            return _parameter.ElementCount;
        }

        /// <summary>
        /// Only SNR item 0, the header text, gets a narrower label width: label width minus data
        /// width minus 0.75 font sizes, never below 1.
        /// </summary>
        public override LegendRenderingInfo GetLegendInfo(IGraphicRenderer renderer, int itemIndex)
        {
            var defaultLegendInfo = LegendUtilities.GetDefaultLegendInfo(this, itemIndex, GetElementLabel(itemIndex), renderer);
            if (!ReferenceEquals(_parameter, DisplayData.Parameters.Snr) || itemIndex > 0)
            {
                return defaultLegendInfo;
            }
            return new LegendRenderingInfo(defaultLegendInfo.Layer, 
                                    defaultLegendInfo.ItemIndex, 
                                    Math.Max(1, defaultLegendInfo.LabelWidth - defaultLegendInfo.DataWidth - (0.75 * ChartTheme.LegendFontSize)),
                                    defaultLegendInfo.DataWidth, 
                                    defaultLegendInfo.Height);
        }

        /// <summary>
        /// Must run on the dispatcher thread. Returns an empty string when there are no samples or
        /// the selected index is out of range. Otherwise it returns the water profiling type text,
        /// a dash, the water track frequency and its unit abbreviation, read from the selected
        /// sample directly without the sample type matching of ExtractRangeAndData.
        /// </summary>
        private string GetCurrentSamplePulseTypeAndFrequencyText()
        {
            PlatformUtilities.DispatcherVerifyAccess();

            var sampleList = DisplayData.Measurement.Samples;
            if(sampleList == null)
            {
                return "";
            }
            var sampleIndex = DisplayData.Measurement.SelectedSampleIndex;
            if (sampleIndex < 0 || sampleIndex >= sampleList.Count)
            {
                return "";
            }
            var sample = sampleList[sampleIndex];
            return DisplayData.Parameters.WaterProfilingTypeText.GetTextData(sample, false) 
                   + " - " 
                   + DisplayData.Parameters.WaterTrackFrequency.GetTimeSeriesData(sample, 0) 
                   + " " + Units.Measurements.Frequency.DisplayUnit.Abbreviation;
        }

        /// <summary>
        /// Chooses a colour by the same numbering as GetElementLabel and draws a line legend item.
        /// SNR item 0 is the exception and is drawn as a text section.
        /// </summary>
        public override void DrawLegend(IGraphicRenderer renderer, int itemIndex, int left, int top, int labelWidth, int dataWidth, int height)
        {
            uint color;
            // Item 0 of an extrapolation layer falls through to the element colours below.
            if (_drawExtrapolation && itemIndex > 0)
            {
                switch (itemIndex)
                {
                    case 1:
                        color = ExtrapolationTopFitColor;
                        break;
                    case 2:
                        color = ExtrapolationMiddleFitColor;
                        break;
                    default:
                        color = ExtrapolationBottomFitColor;
                        break;
                }
            }
            else if(ReferenceEquals(_parameter, DisplayData.Parameters.Snr))
            {
                if (itemIndex == 0)
                {
                    // The header spans both the label and data widths and starts half a font size
                    // left of the item.
                    LegendUtilities.DrawTextSection(GetCurrentSamplePulseTypeAndFrequencyText(), renderer, 
                                                left - (int)(ChartTheme.LegendFontSize / 2f), top, 0, 
                                                dataWidth + labelWidth, height, HorizontalAlignment.Left);                        
                    return;
                }
                // SNR items are shifted by one because item 0 is the header, so item 1 takes
                // element colour 0. An index past the elements gets the fallback colour.
                if (itemIndex - 1 < _parameter.ElementCount)
                {
                    color = _parameter.ElementColors[itemIndex - 1];
                }
                else
                {
                    color = 0xFFFFFF00u;
                }
            }
            else if (itemIndex < _parameter.ElementCount)
            {
                color = _parameter.ElementColors[itemIndex];
            }
            else
            {
                color = 0xFFFFFF00u;
            }
            LegendUtilities.DrawLineLegend(GetElementLabel(itemIndex), color, renderer, left, top, labelWidth, dataWidth, height);
        }

        private string GetElementLabel(int elementIndex)
        {
            // Items 1, 2, and 3 or more name the top, power law and bottom fits, matching the
            // colours DrawLegend assigns.
            if (_drawExtrapolation && elementIndex > 0)
            {
                switch (elementIndex)
                {
                    case 1:
                        return Lang.ProfileExtrapolation_TopFit;
                    case 2:
                        return Lang.ProfileExtrapolation_PowerLaw;
                    default:
                        return Lang.ProfileExtrapolation_BottomFit;
                }
            }

            // For SNR, item 0 is the header text, and later items step back one to reach the
            // element index.
            if (ReferenceEquals(_parameter, DisplayData.Parameters.Snr))
            {
                if (elementIndex == 0)
                {
                    return GetCurrentSamplePulseTypeAndFrequencyText();
                }
                --elementIndex;
            }
            // A single-element parameter shows just Label; otherwise the label is Label, a dot and
            // the element name. Out-of-range indexes give "?".
            if (elementIndex < _parameter.ElementCount)
            {
                return Label + (_parameter.ElementCount == 1 ? "" : "." + _parameter.ElementNames[elementIndex]);
            }
            return "?";
        }
    }
}
