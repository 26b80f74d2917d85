/*
 * Draws one MovingBoatParameter of the layer's measurement as a chart layer, and supplies the
 * matching legend entries. ExtractRangeAndData walks the measurement's samples through
 * HorizontalValueHelper, skips unused stationary stations and samples of other types, and builds
 * one XyData list per parameter element together with the overall data range.
 * InternalDrawAndKnownRangeProcessing either stops after reporting that range or draws it. It
 * picks the style by parameter instance: arrows for the stationary mean velocity, bar graphs for
 * the speed ratio and percent discharge, polylines split by disabled beam for beam ranges, and
 * polylines for everything else, with an extra 3.5 limit overlay for magnetic error. The legend
 * methods repeat the same identity checks, the 5 and 10 limits and the color override, so the
 * legend and the plot stay consistent only if both are changed together.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.MeasurementDisplayData;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.Parameters;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.UI.Charting.Control;
using TalteVan.Framework.UI.Charting.Drawing;
using TalteVan.Framework.UI.Charting.Frame;
using TalteVan.Framework.UI.Charting.Layers;
using TalteVan.Framework.UI.Charting.Tools;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.Units;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.Chart
{
    /// <summary>
    /// Handles parameter settings and color settings based on parameters
    /// </summary>
    public sealed class MovingBoatLineChartLayer : MovingBoatLayerBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="chart"></param>
        /// <param name="displayData"></param>
        /// <param name="sampleType"></param>
        /// <param name="parameter"></param>
        /// <param name="verticalAxis"></param>
        /// <param name="colorOverride"></param>
        /// <param name="isHorizontalAxisTrackDistance"></param>
        public MovingBoatLineChartLayer(ChartModel chart,
                                        MovingBoatDisplayDataModel displayData,
                                        MovingBoatSampleType? sampleType,
                                        MovingBoatParameter parameter,
                                        VerticalAxisSide verticalAxis,
                                        uint? colorOverride,
                                        bool isHorizontalAxisTrackDistance)
            : base(parameter.Name,
                   chart,
                   displayData,
                   sampleType,
                   verticalAxis,
                   parameter.Name == Lang.Parameters_Summary_BoatWaterSpeedRatio,
                   false,
                   false)
        {
            // Parameter is compared by reference throughout this class, so it must be the same
            // instance held by DisplayData.Parameters for any special drawing or legend branch to
            // be chosen.
            Parameter = parameter;
            // A non-null override replaces every element color, both in the polylines and in the
            // line legend, so all elements of a multi-element parameter then share one color.
            _colorOverride = colorOverride;
            // Decides whether HorizontalValueHelper yields track distances or sample numbers,
            // which also controls the half-sample padding of the range.
            _isHorizontalAxisTrackDistance = isHorizontalAxisTrackDistance;

            // Set only for the two beam range parameter instances; it turns on collection of
            // per-sample disabled beam indices and the segmented drawing path.
            _includesBottomTrackBeamRangeParameter = ReferenceEquals(Parameter, displayData.Parameters.BottomTrackBeamRange)
                                                     || ReferenceEquals(Parameter, displayData.Parameters.AllBeamsBeamRange);
        }

        /// <summary>
        /// Parameter being rendered on this layer
        /// </summary>
        public MovingBoatParameter Parameter { get; }

        /// <summary>
        /// Extracts the range and data for the chart.
        /// </summary>
        /// <param name="range">Returned range</param>
        /// <param name="data">Chart data</param>
        /// <param name="includeData">Indicates if data should be extracted in addition to range.</param>
        /// <param name="disabledBeams"></param>
        private void ExtractRangeAndData(out XyRange range,
                                out List<XyData>[] data,
                                bool includeData,
                                out List<int> disabledBeams)
        {
            // One list per parameter element, so data[ix] holds the points of element ix; when
            // only the range is wanted, data is null and the later data?[ix] adds are skipped.
            data = includeData
                       ? Enumerable.Range(0,
                                  Parameter.ElementCount)
                                   .Select(ix => new List<XyData>())
                                   .ToArray()
                       : null;
            // Built only when the points are also built, because it must run parallel to them:
            // entry i is the disabled beam of the sample behind point i in every data list.
            disabledBeams = includeData && _includesBottomTrackBeamRangeParameter
                                ? new List<int>()
                                : null;

            // The helper supplies both the sample list and the horizontal value for each index, in
            // the mode chosen by the constructor flag.
            var helper = new HorizontalValueHelper(_isHorizontalAxisTrackDistance, Measurement.Samples);
            // With no samples, range is Undefined while data stays as empty lists, so drawing
            // callers still get valid lists to iterate.
            if (helper.Samples == null || !helper.Samples.Any())
            {
                range = XyRange.Undefined;
                return;
            }

            // Extremes start at the opposite ends of double, so the first accepted value sets both
            // min and max; an untouched min later signals that nothing was accepted.
            var horzMin = double.MaxValue;
            var horzMax = double.MinValue;
            var vertMin = double.MaxValue;
            var vertMax = double.MinValue;

            for (var i = 0; i < helper.Samples.Count; i++)
            {
                var smp = helper.Samples[i];
                // A sample without a StationaryStation gives null here, which is not equal to
                // false, so it is kept; only stations explicitly marked as unused are dropped.
                if (smp.StationaryStation?.UseStation == false)
                {
                    continue; // do not include skipped samples in the range computation or data collection
                }

                // A null SampleType means samples of every type are taken.
                if (SampleType != null)
                {
                    // Samples of a lower type are skipped until the requested type is reached.
                    if (smp.SampleType < SampleType)
                    {
                        continue;
                    }
                    // The loop ends at the first sample of a higher type, so this relies on
                    // samples being grouped in ascending SampleType order; a matching sample
                    // placed after a higher-type one is never reached.
                    if (smp.SampleType > SampleType)
                    {
                        break;
                    }
                }

                // The horizontal value comes from the helper at the sample's index, not from the
                // sample itself, so the axis mode is applied in one place.
                var horzValue = helper[i];

                if (horzMin > horzValue)
                {
                    horzMin = horzValue;
                }
                if (horzMax < horzValue)
                {
                    horzMax = horzValue;
                }

                // Every element of the parameter is evaluated for the sample, so the vertical
                // range covers all plotted lines together.
                for (var ix = 0; ix < Parameter.ElementCount; ix++)
                {
                    // If this value is NaN, both comparisons below are false, so it leaves the
                    // range unchanged but is still added to the data list.
                    var vertValue = Parameter.GetTimeSeriesData(smp, ix);
                    if (vertMin > vertValue)
                    {
                        vertMin = vertValue;
                    }
                    if (vertMax < vertValue)
                    {
                        vertMax = vertValue;
                    }

                    // Points of different elements share the same horizontal value for a given
                    // sample, so all lists grow by one per accepted sample and keep equal lengths.
                    data?[ix]
                        .Add(new XyData(horzValue, vertValue));
                }

                // Added once per accepted sample, after the element loop, so its count equals the
                // length of each data list.
                disabledBeams?.Add(smp.DisabledBeamIndex);
            }

            // Still at the start value when every sample was filtered out, or when the parameter
            // has no elements, in which case vertMin never changes.
            if (horzMin == double.MaxValue ||
                vertMin == double.MaxValue)
            {
                range = XyRange.Undefined;
                return;
            }

            // this is essential for letting the visual look good as points may ... fall outside the visual range
            if (!helper.UseTrackDistance)
            {
                // In sample-number mode each sample gets half a unit on either side, so samples 10
                // to 20 give a horizontal range of 9.5 to 20.5 and the end points are not drawn on
                // the frame edge.
                horzMin = horzMin - 0.5;
                horzMax = horzMax + 0.5;
            }

            // The range is built with both minimums first and then both maximums.
            range = new XyRange(horzMin,
                                vertMin,
                                horzMax,
                                vertMax);
        }

        /// <summary>
        /// Does internal draw - extracts and draws parameter
        /// </summary>
        /// <param name="renderer"></param>
        /// <param name="context"></param>
        /// <param name="lastKnownRange"></param>
        /// <param name="doNotDrawJustUpdateLastKnownRange">If set to true the method only attempts to update the range but doesn't draw anything.</param>
        public override void InternalDrawAndKnownRangeProcessing(
            IGraphicRenderer renderer,
            VerticalAxisConfiguration context,
            out XyRange lastKnownRange,
            bool doNotDrawJustUpdateLastKnownRange)
        {
            // The data is always extracted, even when only the range is needed, because the range
            // comes from the same pass.
            ExtractRangeAndData(out lastKnownRange,
                                out var data,
                                true,
                                out var disabledBeams);

            // In range-only mode the range has already been written to lastKnownRange, so the
            // method can stop before touching the renderer.
            if (doNotDrawJustUpdateLastKnownRange)
            {
                return;
            }

            // we treat stationary BT mean velocity specially as we draw it with additional vectors around
            if (DisplayData.Measurement.IsStationarySummary &&
                ReferenceEquals(Parameter,
                                DisplayData.Parameters.StationaryTrueVelocityForChartingOnly))
            {
                // This branch needs at least two element lists, since the arrow drawing reads
                // data[0] and data[1].
                StationaryDrawMeanVelocity(renderer,
                                           context,
                                           data);
                return;
            }

            if (ReferenceEquals(Parameter,
                                Measurement.DisplayData.Parameters.BoatWaterSpeedRatio) ||
                ReferenceEquals(Parameter,
                                Measurement.DisplayData.Parameters.StationaryBoatWaterSpeedRatio))
            {
                // Only the first element is drawn as bars, colored with the three bar chart colors
                // from LegendUtilities; GetLegendInfo and DrawLegend use the matching bar legend
                // for the same two parameters.
                renderer.DrawBarGraph(context,
                                      data[0],
                                      LegendUtilities.BarChartLessThanOneColor,
                                      LegendUtilities.BarChartOneToTwoColor,
                                      LegendUtilities.BarChartMoreThanTwoColor);
            }
            else if (ReferenceEquals(Parameter,
                                     Measurement.DisplayData.Parameters.StationaryPercentDischarge))
            {
                // The limits 5 and 10 are repeated in GetLegendInfo and DrawLegend, so a change
                // here must be mirrored there for the legend to match the bars.
                renderer.DrawBarGraphWithColorRanges(context,
                                      data[0],
                                      LegendUtilities.BarChartLessThanOneColor,
                                      LegendUtilities.BarChartOneToTwoColor,
                                      LegendUtilities.BarChartMoreThanTwoColor,
                                      5,
                                      10);
            }
            else
            {
                // Default drawing walks every element, with the color taken from the element's
                // index unless an override is set.
                for (var ix = 0; ix < Parameter.ElementCount; ix++)
                {
                    // Parameters other than the beam ranges draw each element as one continuous
                    // polyline.
                    if (!_includesBottomTrackBeamRangeParameter)
                    {
                        // The polyline is drawn first, so the limit line and the marks below are
                        // painted on top of it.
                        renderer.DrawPolyline(_colorOverride ?? Parameter.ElementColors[ix],
                                              ChartTheme.LineLayerLineWidth,
                                              context,
                                              data[ix]);

                        // magnetic error exception handling
                        if (ReferenceEquals(Parameter,
                                            DisplayData.Parameters.MagneticError) &&
                            data[ix].Count >= 2)
                        {
                            // The converter is built from the renderer and the axis context, so
                            // its pixel values match those used for the polyline.
                            var coordinateConverter = new CoordinateConverter(renderer, context);
                            // The limit 3.5 is used twice, here for the red line and below for
                            // choosing which points get a mark, so both must change together.
                            var y_limit = coordinateConverter.ConvertY(3.5);

                            {
                                // draw a line at the limit value
                                renderer.DrawLine(0xFFFF0000,
                                                  ChartTheme.LineLayerLineWidth,
                                                  true,
                                                  0,
                                                  y_limit,
                                                  renderer.Width,
                                                  y_limit);
                            }

                            {
                                // draw x color for errors above limit
                                var markSize = ChartTheme.LineLayerLineWidth * 2;

                                // Points with Y equal to 3.5 pass the check below and are marked;
                                // only undefined points and values below 3.5 are skipped.
                                foreach (var xy in data[ix])
                                {
                                    if (xy.IsUndefined || xy.Y < 3.5)
                                    {
                                        continue;
                                    }

                                    // Converts the point to pixels so it can be culled against the
                                    // renderer size.
                                    var fp = coordinateConverter.Convert(xy);

                                    // Each bound is widened by markSize, so a cross whose centre
                                    // lies just outside the area but whose arms reach in is still
                                    // drawn.
                                    if (fp.X < -markSize)
                                    {
                                        continue; // don't bother drawing off-screen samples
                                    }

                                    if (fp.X > renderer.Width + markSize)
                                    {
                                        continue;
                                    }

                                    if (fp.Y < -markSize)
                                    {
                                        continue;
                                    }

                                    if (fp.Y > renderer.Height + markSize)
                                    {
                                        continue;
                                    }

                                    // The first diagonal runs from top-left to bottom-right of a
                                    // square of half-size markSize around the point.
                                    renderer.DrawLine(0xFFFF0000,
                                                      ChartTheme.LineLayerLineWidth,
                                                      false,
                                                      fp.X - markSize,
                                                      fp.Y - markSize,
                                                      fp.X + markSize,
                                                      fp.Y + markSize);

                                    // The second diagonal crosses the first, so together they form
                                    // an X centred on the point.
                                    renderer.DrawLine(0xFFFF0000,
                                                      ChartTheme.LineLayerLineWidth,
                                                      false,
                                                      fp.X - markSize,
                                                      fp.Y + markSize,
                                                      fp.X + markSize,
                                                      fp.Y - markSize);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Beam range elements are split into runs where the element's beam is
                        // disabled or not, each run drawn as its own polyline.
                        var dataVector = data[ix];
                        // Both lists get one entry per accepted sample, so they are expected to
                        // have equal counts; when they differ the element is skipped rather than
                        // misaligned.
                        if (dataVector.Count != disabledBeams.Count)
                        {
                            continue;
                        }

                        var subvector = new List<XyData>();
                        var wasDisabled = false;
                        for (var i = 0; i < disabledBeams.Count; i++)
                        {
                            // The element counts as disabled at sample i when that sample's
                            // disabled beam index equals the element index.
                            var disabled = disabledBeams[i] == ix;
                            // With disabled flags F, F, T, T, F: points 0 and 1 collect; at 2 the
                            // run [p0,p1] is drawn and [p1,p2] starts; p3 joins; at 4 [p1,p2,p3]
                            // is drawn as disabled and [p3,p4] starts, which the final flush draws
                            // as enabled.
                            if (i == 0 || disabled == wasDisabled)
                            {
                                subvector.Add(dataVector[i]);
                            }
                            else
                            {
                                // A run of a single point is not drawn; this happens when the
                                // state changes at i equal to 1, leaving only p0 in the run.
                                if (subvector.Count > 1)
                                {
                                    renderer.DrawPolyline(_colorOverride ?? Parameter.ElementColors[ix],
                                                          ChartTheme.LineLayerLineWidth,
                                                          context,
                                                          subvector,
                                                          wasDisabled);
                                }

                                // The new run starts with the previous point, so consecutive runs
                                // share an end point and the line has no gap.
                                subvector.Clear();
                                // Because wasDisabled is set to the new state below, the
                                // connecting segment from the previous point is drawn in the new
                                // run's state.
                                subvector.Add(dataVector[i - 1]);
                                subvector.Add(dataVector[i]);
                            }

                            // The run state is updated after each point, so the next comparison is
                            // always against the immediately preceding sample.
                            wasDisabled = disabled;
                        }

                        // Flushes the last open run, which is never drawn inside the loop.
                        if (subvector.Any())
                        {
                            // The run's disabled state is passed to DrawPolyline as its last
                            // argument, as for the runs drawn inside the loop.
                            renderer.DrawPolyline(_colorOverride ?? Parameter.ElementColors[ix],
                                                  ChartTheme.LineLayerLineWidth,
                                                  context,
                                                  subvector,
                                                  wasDisabled);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Profile type parameter values
        /// </summary>
        private static readonly ProfileType[] WaterProfilingTypeParameterLegendValues =
        {
            ProfileType.IC,
            ProfileType.HD,
            ProfileType.PC,
            ProfileType.BB,
            ProfileType.PCBB
        };

        /// <summary>
        /// Gets legend item count
        /// </summary>
        /// <returns></returns>
        public override int GetLegendItemCount()
        {
            // For the water profiling type parameter, item 0 is the element name and items 1 to 5
            // describe the five profile types, giving six items; any other parameter has one item
            // per element.
            return ReferenceEquals(Parameter,
                                   Measurement.DisplayData.Parameters.WaterProfilingTypeNumber)
                       ? 1 + WaterProfilingTypeParameterLegendValues.Length
                       : Parameter.ElementCount;
        }

        /// <summary>
        /// Gets legend info
        /// </summary>
        /// <param name="renderer"></param>
        /// <param name="itemIndex"></param>
        /// <returns></returns>
        public override LegendRenderingInfo GetLegendInfo(IGraphicRenderer renderer,
                                                          int itemIndex)
        {
            // The same two parameters drawn as bars get the bar chart legend entry.
            if (ReferenceEquals(Parameter,
                                Measurement.DisplayData.Parameters.BoatWaterSpeedRatio) ||
                ReferenceEquals(Parameter,
                                Measurement.DisplayData.Parameters.StationaryBoatWaterSpeedRatio))
            {
                // Only the element name changes with itemIndex here; the bar legend helper
                // provides the rest.
                return LegendUtilities.GetBarChartLegendInfo(this,
                                              itemIndex,
                                              Parameter.ElementNames[itemIndex],
                                              renderer);
            }

            // The custom limits 5 and 10 match those passed to DrawBarGraphWithColorRanges.
            if (ReferenceEquals(Parameter,
                                Measurement.DisplayData.Parameters.StationaryPercentDischarge))
            {
                // Built from the element name, the renderer and the same limits used when the bars
                // are drawn.
                return LegendUtilities.GetBarChartLegendInfoCustomLimits(this,
                                              itemIndex,
                                              Parameter.ElementNames[itemIndex],
                                              renderer,
                                                                         5,
                                                                         10);
            }

            // Only items 1 to 5 of the profiling type parameter get a profile type text; item 0
            // and every other parameter fall back to the element name at the same index.
            return
                ReferenceEquals(Parameter,
                                Measurement.DisplayData.Parameters.WaterProfilingTypeNumber
                                ) && itemIndex > 0 && itemIndex <= WaterProfilingTypeParameterLegendValues.Length
                    ? LegendUtilities.GetDefaultLegendInfo(this,
                                                            itemIndex,
                                                           GetProfileTypeLegendItemText(itemIndex),
                                                            renderer)
                    : LegendUtilities.GetDefaultLegendInfo(this,
                                              itemIndex,
                                              Parameter.ElementNames[itemIndex],
                                              renderer);
        }

        /// <summary>
        /// Draws legend
        /// </summary>
        /// <param name="renderer"></param>
        /// <param name="itemIndex"></param>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="labelWidth"></param>
        /// <param name="dataWidth"></param>
        /// <param name="height"></param>
        public override void DrawLegend(IGraphicRenderer renderer,
                                        int itemIndex,
                                        int left,
                                        int top,
                                        int labelWidth,
                                        int dataWidth,
                                        int height)
        {
            // The branch order matches GetLegendInfo, so the drawn legend and its layout info are
            // chosen by the same rules.
            if (ReferenceEquals(Parameter,
                                Measurement.DisplayData.Parameters.BoatWaterSpeedRatio) ||
                ReferenceEquals(Parameter,
                                Measurement.DisplayData.Parameters.StationaryBoatWaterSpeedRatio))
            {
                // The bar legend gets a fixed color, independent of the color override.
                LegendUtilities.DrawBarChartLegend(Parameter.ElementNames[itemIndex],
                                   0xFF00FF00,
                                   renderer,
                                   left,
                                   top,
                                   labelWidth,
                                   dataWidth,
                                   height);
            }
            else if (ReferenceEquals(Parameter,
                                     Measurement.DisplayData.Parameters.StationaryPercentDischarge))
            {
                // The limits 5 and 10 match the bar drawing and the legend info for percent
                // discharge.
                LegendUtilities.DrawBarChartLegendWithLimits(Parameter.ElementNames[itemIndex],
                                                      0xFF00FF00,
                                                      renderer,
                                                      left,
                                                      top,
                                                      labelWidth,
                                                      dataWidth,
                                                      height,
                                                      5,
                                                      10);
            }
            else if ( ReferenceEquals(Parameter,
                                Measurement.DisplayData.Parameters.WaterProfilingTypeNumber
                                ) && itemIndex > 0 && itemIndex <= WaterProfilingTypeParameterLegendValues.Length)
            {
                // Profile type items are text entries and get color 0 instead of an element color.
                LegendUtilities.DrawLineLegend(GetProfileTypeLegendItemText(itemIndex),
                                               0,
                                               renderer,
                                               left,
                                               top,
                                               labelWidth,
                                               dataWidth,
                                               height);
            }
            else
            {
                // Uses the same override rule as the polylines, so the legend sample matches the
                // drawn line.
                LegendUtilities.DrawLineLegend(Parameter.ElementNames[itemIndex],
                                   _colorOverride ?? Parameter.ElementColors[itemIndex],
                                   renderer,
                                   left,
                                   top,
                                   labelWidth,
                                   dataWidth,
                                   height);
            }
        }

        /// <summary>
        /// Gets profile type legend item text
        /// </summary>
        /// <param name="itemIndex"></param>
        /// <returns></returns>
        private static string GetProfileTypeLegendItemText(int itemIndex)
        {
            // itemIndex is shifted by one because item 0 is the element name row; item 1 maps to
            // ProfileType.IC and item 5 to PCBB.
            var profileType = WaterProfilingTypeParameterLegendValues[itemIndex - 1];
            // The text is the enum's numeric value, formatted with invariant culture so digits do
            // not depend on the user's locale, then " = " and the translated name.
            return 
                ((int)profileType).ToString(NumberFormatInfo.InvariantInfo) + " = " + profileType.Translate();
        }

        /// <summary>
        /// Draws stationary measurement average velocity parameter item
        /// </summary>
        /// <param name="renderer"></param>
        /// <param name="context"></param>
        /// <param name="data"></param>
        private void StationaryDrawMeanVelocity(
            IGraphicRenderer renderer,
            VerticalAxisConfiguration context,
            List<XyData>[] data)
        {
            // A single converter serves the base line, the shafts and the arrow heads, so all
            // share one pixel mapping.
            var coordinateConverter = new CoordinateConverter(renderer, context);

            // Element 0 holds the track values and element 1 the velocities; both lists come from
            // the same filtered samples, so index i refers to the same sample in each.
            var trackVector = data[0];
            var velocityVector = data[1];

            // With no velocity points neither the base line nor any arrows are drawn.
            if (velocityVector.Any())
            {
                // horizontal line
                var startOfLine = coordinateConverter.Convert(
                        velocityVector.First().X,
                        0);

                // The base line at value 0 spans from the first to the last velocity point in data
                // order.
                var endOfline = coordinateConverter.Convert(
                        velocityVector.Last().X,
                        0);

                // The base line is drawn in black and is 2 pixels wide.
                renderer.DrawLine(
                    0xFF000000,
                    2,
                    false,
                    startOfLine.X,
                    startOfLine.Y,
                    endOfline.X,
                    endOfline.Y);
            }

            // arrows at each velocity mean value
            for (var ix = 0; ix < 2; ix++)
            {
                // The outer loop makes two passes over the same points, one per element color:
                // pass 0 draws slanted arrows and pass 1 vertical ones.
                for (var i = 0; i < velocityVector.Count; i++)
                {
                    // The value is converted out of the display unit before it is compared with
                    // 0.00001, so the threshold does not depend on the unit chosen for display.
                    if (Math.Abs(
                        Measurements.WaterSpeed.ConvertFromDisplayUnit(velocityVector[i].Y)) < 0.00001)
                    {
                        // no need to draw velocity of 0, skip
                        continue;
                    }

                    // Every arrow starts on the zero line at the sample's horizontal position.
                    var lineStart = coordinateConverter.Convert(
                        velocityVector[i].X,
                        0);

                    // The offset stays 0 in pass 1, so that arrow runs straight up or down to the
                    // velocity value.
                    var offset = 0f;
                    if (ix == 0)
                    {
                        // In pass 0 the tip is shifted sideways by the track value's pixel
                        // distance from the zero line, measured on the vertical scale.
                        offset = coordinateConverter.ConvertY(trackVector[i].Y) - lineStart.Y;
                    }

                    // The tip's height is always the velocity value; only its horizontal position
                    // depends on the pass.
                    var lineEnd = new PointF(lineStart.X + offset, coordinateConverter.ConvertY(velocityVector[i].Y));

                    // Draws the arrow shaft, 2 pixels wide, in the color of the current pass.
                    renderer.DrawLine(
                        Parameter.ElementColors[ix],
                        2,
                        false,
                        lineStart.X,
                        lineStart.Y,
                        lineEnd.X,
                        lineEnd.Y);

                    // add arrow lines

                    var size = ChartTheme.FontSize / 2;
                    // The shaft direction is measured in pixel space, so the arrow head follows
                    // the drawn shaft whatever the axis scales are.
                    var angle = Math.Atan2(
                        lineEnd.Y - lineStart.Y,
                        lineEnd.X - lineStart.X);

                    // The two barbs leave the tip at 150 degrees either side of the shaft
                    // direction; for a shaft pointing right both barbs point back to the left, 30
                    // degrees above and below the shaft.
                    var arrowLineEnd1 = new PointF(
                        lineEnd.X + size * (float)Math.Cos(angle + Math.PI * 5 / 6),
                        lineEnd.Y + size * (float)Math.Sin(angle + Math.PI * 5 / 6));

                    // Mirror of the first barb, with the angle subtracted instead of added.
                    var arrowLineEnd2 = new PointF(
                        lineEnd.X + size * (float)Math.Cos(angle - Math.PI * 5 / 6),
                        lineEnd.Y + size * (float)Math.Sin(angle - Math.PI * 5 / 6));

                    // Barbs are half the chart font size long, so the arrow head grows with the
                    // text size.
                    renderer.DrawLine(
                        Parameter.ElementColors[ix],
                        2,
                        false,
                        lineEnd.X,
                        lineEnd.Y,
                        arrowLineEnd1.X,
                        arrowLineEnd1.Y);

                    // The second barb uses the same color and width as the shaft, completing the
                    // arrow head.
                    renderer.DrawLine(
                        Parameter.ElementColors[ix],
                        2,
                        false,
                        lineEnd.X,
                        lineEnd.Y,
                        arrowLineEnd2.X,
                        arrowLineEnd2.Y);
                }
            }
        }

        /// <summary>
        /// Explicit color override (e.g. for instantaneous charts)
        /// </summary>
        private readonly uint? _colorOverride;

        /// <summary>
        /// Whether to use track distance for horizontal axis or sample numbers (true for track distance)
        /// </summary>
        private readonly bool _isHorizontalAxisTrackDistance;

        /// <summary>
        /// Whether the parameter is a beam range parameter, drawn in segments split by disabled beams
        /// </summary>
        private readonly bool _includesBottomTrackBeamRangeParameter;
    }
}
