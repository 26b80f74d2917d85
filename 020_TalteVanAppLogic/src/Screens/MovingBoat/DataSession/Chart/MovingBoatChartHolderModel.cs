/*
 * Builds, rebuilds and saves the chart behind one moving-boat chart view: a line, color map or
 * profile chart whose left and right vertical axes each show one parameter. The constructor checks
 * the parameters against the chart type and lets a saved PropertyBag replace them. It then calls
 * RecreateChartModel and applies the saved legend and axis scales to the new ChartModel.
 * ChangeAxisParameter later swaps a parameter and rebuilds the ChartModel, which carries the old
 * legend over and disposes the old model. SerializeConfiguration writes the keys the constructor
 * reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.MeasurementDisplayData;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.Parameters;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.UI.Charting;
using TalteVan.Framework.UI.Charting.Control;
using TalteVan.Framework.UI.Charting.Control.FrameElements;
using TalteVan.Framework.UI.Charting.Drawing;
using TalteVan.Framework.UI.Charting.Frame;
using TalteVan.Framework.UI.Charting.Layers;
using TalteVan.Framework.UI.Charting.Tools;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Localization;
using TalteVan.Units;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.Chart
{
    /// <summary>
    /// Owns exactly one ChartModel at a time; every rebuild swaps in a new instance, so callers
    /// should read ChartModel again after an axis change rather than keep a reference.
    /// </summary>
    public sealed class MovingBoatChartHolderModel : ModelBase, IDisposable
    {
        #region Fields

        private MovingBoatParameter _leftAxisParameter;
        private int _leftAxisParameterElementIndex;
        private MovingBoatParameter _rightAxisParameter;
        private int _rightAxisParameterElementIndex;
        /// <summary>
        /// Fixed at construction; collapses the bottom axis label on every rebuilt chart.
        /// </summary>
        private readonly bool _hideBottomLabel;
        private bool _isHorizontalAxisTrackDistance;
        /// <summary>
        /// Recomputed on each rebuild and handed to the QC warnings and selected-sample frame
        /// elements.
        /// </summary>
        private readonly bool _collapseRightAxisIfNoData;
        private ChartModel _chartModel;
        /// <summary>
        /// Backing counter that the current chart's property changes increment; see
        /// ChartModelLegendContentVersion.
        /// </summary>
        private int _chartModelLegendContentVersion;
        /// <summary>
        /// Makes Dispose run only once.
        /// </summary>
        private bool _isDisposed;

        #endregion

        #region Constructor

        /// <summary>
        /// The order matters: parameters are set, validated, then overridden from the saved
        /// configuration, and only then is the chart built, because the axes and layers are derived
        /// from the final parameters.
        /// </summary>
        public MovingBoatChartHolderModel(
            ChartsDisplayData chartsDisplayData,
            MovingBoatSampleType? sampleType,
            MovingBoatChartType chartType,
            MovingBoatParameter leftAxisParameter,
            int leftAxisParameterElementIndex,
            MovingBoatParameter rightAxisParameter,
            int rightAxisParameterElementIndex,
            PropertyBag savedConfiguration = null,
            bool hideBottomLabel = false,
            bool disableTrackDistanceHorizontalAxisOption = false,
            bool collapseRightAxisIfNoData = true)
        {
            ChartsDisplayData = chartsDisplayData;
            Measurement = ChartsDisplayData.DisplayData.Measurement;
            ChartType = chartType;
            SampleType = sampleType;
            LeftAxisParameter = leftAxisParameter;
            LeftAxisParameterElementIndex = leftAxisParameterElementIndex;
            _hideBottomLabel = hideBottomLabel;
            DisableTrackDistanceHorizontalAxisOption = disableTrackDistanceHorizontalAxisOption;
            _collapseRightAxisIfNoData = collapseRightAxisIfNoData;

            // Only line charts keep a right-axis parameter; for color map and profile charts
            // RightAxisParameter stays null, which the checks below accept.
            if (chartType == MovingBoatChartType.Line)
            {
                RightAxisParameter = rightAxisParameter;
                RightAxisParameterElementIndex = rightAxisParameterElementIndex;
            }

            if (ChartType == MovingBoatChartType.Line)
            {
                // A null parameter falls back to the expected type through ??, so an empty axis
                // always passes; only a present parameter of the wrong type throws.
                if ((LeftAxisParameter?.ParameterType ?? MovingBoatParameterType.TimeSeries) != MovingBoatParameterType.TimeSeries ||
                    (RightAxisParameter?.ParameterType ?? MovingBoatParameterType.TimeSeries) != MovingBoatParameterType.TimeSeries)
                {
                    throw new ArgumentException("Invalid fields for chart type");
                }
            }

            if (ChartType == MovingBoatChartType.ColorMap)
            {
                if ((LeftAxisParameter?.ParameterType ?? MovingBoatParameterType.Profile) != MovingBoatParameterType.Profile ||
                    (RightAxisParameter?.ParameterType ?? MovingBoatParameterType.Profile) != MovingBoatParameterType.Profile)
                {
                    throw new ArgumentException("Invalid fields for chart type");
                }
            }

            if (ChartType == MovingBoatChartType.Profile)
            {
                if ((LeftAxisParameter?.ParameterType ?? MovingBoatParameterType.Profile) != MovingBoatParameterType.Profile ||
                    (RightAxisParameter?.ParameterType ?? MovingBoatParameterType.Profile) != MovingBoatParameterType.Profile)
                {
                    throw new ArgumentException("Invalid fields for chart type");
                }
            }

            // Stays null unless the saved configuration holds both a minimum and a maximum for the
            // color map.
            Range savedColorMapManualRange = null;
            if (savedConfiguration != null)
            {
                // Saved names have the form ParameterType + "." + InvariantName and are matched
                // case-insensitively; if no parameter matches, the constructor argument is kept.
                var leftParameterName = savedConfiguration.GetString("LeftAxisParameter", null);
                if (leftParameterName != null)
                {
                    LeftAxisParameter = ChartsDisplayData.DisplayData.Parameters.FirstOrDefault(
                        p => (p.ParameterType + "." + p.InvariantName).Equals(
                            leftParameterName,
                            StringComparison.CurrentCultureIgnoreCase)) ?? LeftAxisParameter;
                }

                // The element index is read even when the saved name found no match, so it can end
                // up paired with the fallback parameter.
                LeftAxisParameterElementIndex = savedConfiguration.GetInt("LeftAxisParameterElementIndex", LeftAxisParameterElementIndex);
                // NaN is the missing-value default, so a configuration that holds only one bound
                // yields no manual range at all.
                var colorMapManualRangeMin = savedConfiguration.GetDouble("ColorMapManualRangeMin", double.NaN);
                var colorMapManualRangeMax = savedConfiguration.GetDouble("ColorMapManualRangeMax", double.NaN);
                if (!double.IsNaN(colorMapManualRangeMin) && !double.IsNaN(colorMapManualRangeMax))
                {
                    savedColorMapManualRange = new Range(colorMapManualRangeMin, colorMapManualRangeMax);
                }
            }

            // Unlike the left axis, a missing right-axis name clears the right axis and resets its
            // index to 0, because SerializeConfiguration omits the key when no right parameter was
            // set.
            if (savedConfiguration != null && ChartType == MovingBoatChartType.Line)
            {
                var rightParameterName = savedConfiguration.GetString("RightAxisParameter", null);
                if (rightParameterName == null)
                {
                    RightAxisParameter = null;
                    RightAxisParameterElementIndex = 0;
                }
                else
                {
                    RightAxisParameter = ChartsDisplayData.DisplayData.Parameters.FirstOrDefault(
                        p => (p.ParameterType + "." + p.InvariantName).Equals(
                            rightParameterName,
                            StringComparison.CurrentCultureIgnoreCase)) ?? RightAxisParameter;
                    RightAxisParameterElementIndex = savedConfiguration.GetInt("RightAxisParameterElementIndex", RightAxisParameterElementIndex);
                }
            }

            // The saved color map range is passed in stored units; RecreateChartModel converts it
            // to display units before applying it.
            RecreateChartModel(savedColorMapManualRange);

            // Exceptions that PlatformUtilities.IsCommonException accepts are swallowed here, so
            // settings applied before a bad saved value remain and the rest keep their defaults.
            try
            {
                if (savedConfiguration == null)
                {
                    // With no saved configuration, a legend is added only for non-profile charts
                    // on screens that are not small.
                    if (ChartType != MovingBoatChartType.Profile && !PlatformUtilities.IsSmallScreen)
                    {
                        ChartModel.AddFrameElement(new Legend(ChartModel));
                    }
                }
                else
                {
                    // A saved configuration defaults the legend to visible for every chart type
                    // except profile, whatever the screen size; when it is off, no legend element
                    // is added at all.
                    var isLegendVisible = savedConfiguration.GetBool("IsLegendVisible", ChartType != MovingBoatChartType.Profile);
                    if (isLegendVisible)
                    {
                        ChartModel.AddFrameElement(new Legend(ChartModel)
                        {
                            HorizontalAlignment = savedConfiguration.GetEnum("LegendHorizontalAlignment", HorizontalAlignment.Right),
                            VerticalAlignment = savedConfiguration.GetEnum("LegendVerticalAlignment", VerticalAlignment.Top)
                        });
                    }

                    // Each range is read only when its axis was saved as manually scaled, and
                    // falls back to the chart's current range. Left and right are checked only
                    // when that axis has a parameter, matching the keys SerializeConfiguration
                    // writes.
                    if (AppLogicSettings.PreserveManualChartScalesWhenSwitchingBetweenTransects)
                    {
                        ChartModel.IsHorizontalAxisAutoScaled = savedConfiguration.GetBool("IsHorizontalAxisAutoScaled", true);
                        if (!ChartModel.IsHorizontalAxisAutoScaled)
                        {
                            ChartModel.HorizontalRange = savedConfiguration.GetSerializable("HorizontalRange", Range.Deserialize, ChartModel.HorizontalRange);
                        }

                        if (LeftAxisParameter != null)
                        {
                            ChartModel.IsLeftAxisAutoScaled = savedConfiguration.GetBool("IsLeftAxisAutoScaled", true);
                            if (!ChartModel.IsLeftAxisAutoScaled)
                            {
                                ChartModel.LeftAxisRange = savedConfiguration.GetSerializable("LeftAxisRange", Range.Deserialize, ChartModel.LeftAxisRange);
                            }
                        }

                        if (RightAxisParameter != null)
                        {
                            ChartModel.IsRightAxisAutoScaled = savedConfiguration.GetBool("IsRightAxisAutoScaled", true);
                            if (!ChartModel.IsRightAxisAutoScaled)
                            {
                                ChartModel.RightAxisRange = savedConfiguration.GetSerializable("RightAxisRange", Range.Deserialize, ChartModel.RightAxisRange);
                            }
                        }
                    }
                }
            }
            catch (Exception ex) when (PlatformUtilities.IsCommonException(ex))
            {
            }
        }

        #endregion

        #region Properties

        public MovingBoatAdcpMeasurementModel Measurement { get; }
        public ChartsDisplayData ChartsDisplayData { get; }
        public MovingBoatChartType ChartType { get; }
        public MovingBoatSampleType? SampleType { get; }
        public bool DisableTrackDistanceHorizontalAxisOption { get; }

        public MovingBoatParameter LeftAxisParameter
        {
            get => _leftAxisParameter;
            private set => SetProperty(ref _leftAxisParameter, value);
        }

        public int LeftAxisParameterElementIndex
        {
            get => _leftAxisParameterElementIndex;
            private set => SetProperty(ref _leftAxisParameterElementIndex, value);
        }

        public MovingBoatParameter RightAxisParameter
        {
            get => _rightAxisParameter;
            private set => SetProperty(ref _rightAxisParameter, value);
        }

        public int RightAxisParameterElementIndex
        {
            get => _rightAxisParameterElementIndex;
            private set => SetProperty(ref _rightAxisParameterElementIndex, value);
        }

        /// <summary>
        /// Replaced by RecreateChartModel after the previous instance is disposed.
        /// </summary>
        public ChartModel ChartModel
        {
            get => _chartModel;
            private set => SetProperty(ref _chartModel, value);
        }

        /// <summary>
        /// Incremented whenever the current chart reports a change to FrameElementsContentVersion
        /// or ColorMapManualRange, giving views one property to watch for legend redraws across
        /// chart swaps.
        /// </summary>
        public int ChartModelLegendContentVersion
        {
            get => _chartModelLegendContentVersion;
            private set => SetProperty(ref _chartModelLegendContentVersion, value);
        }

        public bool IsHorizontalAxisTrackDistance
        {
            get => _isHorizontalAxisTrackDistance;
            private set => SetProperty(ref _isHorizontalAxisTrackDistance, value);
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when the current ChartModel reports a HorizontalRange change; the subscription
        /// moves to each new chart on rebuild.
        /// </summary>
        public event EventHandler HorizontalRangeChanged;

        #endregion

        #region Methods

        /// <summary>
        /// A right-axis choice equal to the left parameter becomes null, which clears the right
        /// axis. A left choice equal to the current right parameter clears the right one instead.
        /// The right element index is not reset in either case. The rebuild carries over the legend
        /// but not the manual color map range.
        /// </summary>
        public void ChangeAxisParameter(VerticalAxisSide axis, MovingBoatParameter parameter, int parameterElementIndex)
        {
            if (axis == VerticalAxisSide.Right && parameter != null && parameter == LeftAxisParameter)
            {
                parameter = null;
            }

            if (axis == VerticalAxisSide.Left)
            {
                LeftAxisParameter = parameter;
                LeftAxisParameterElementIndex = parameterElementIndex;
                if (LeftAxisParameter == RightAxisParameter)
                {
                    RightAxisParameter = null;
                }
            }
            else
            {
                RightAxisParameter = parameter;
                RightAxisParameterElementIndex = parameterElementIndex;
            }

            RecreateChartModel();
        }

        /// <summary>
        /// Derives the horizontal axis mode and direction, builds the axis configuration and
        /// layers, adds frame elements, and then swaps the result into ChartModel.
        /// </summary>
        private void RecreateChartModel(Range colorMapManualRangeOverrideOnCreate = null)
        {
            // Profile charts never use track distance; other charts follow the display setting
            // unless this holder disabled the option.
            IsHorizontalAxisTrackDistance =
                (ChartType != MovingBoatChartType.Profile) &&
                (ChartsDisplayData.UseTrackDistanceForHorizontalAxis && !DisableTrackDistanceHorizontalAxisOption);

            // Stationary summaries force a track-distance axis for non-profile charts, even when
            // DisableTrackDistanceHorizontalAxisOption is set.
            if (ChartType != MovingBoatChartType.Profile &&
                ChartsDisplayData.DisplayData.Measurement.IsStationarySummary)
            {
                IsHorizontalAxisTrackDistance = true;
            }

            // The start edge and the station order each flip the axis. For example, a right-bank
            // start gives true, and if station 0 lies beyond station 1 the check below flips it
            // back to false.
            var reverseHorizontalAxis = ChartType != MovingBoatChartType.Profile &&
                Measurement.TransectSetup.EdgeConfiguration.StartEdge == EdgeType.RightBank;

            if (ChartType != MovingBoatChartType.Profile &&
                ChartsDisplayData.DisplayData.Measurement.IsStationarySummary &&
                Measurement.StationarySession.Stations.Count >= 2 &&
                Measurement.StationarySession.Stations[0].Station.Location >
                    Measurement.StationarySession.Stations[1].Station.Location)
            {
                // Reverse track distance axis for loops that go right first; only applies to station summaries
                reverseHorizontalAxis = !reverseHorizontalAxis;
            }

            // Matched by reference against the charting-only percent-discharge parameter; when it
            // is on the left, the minimum grid spacing of every axis becomes -1 and the horizontal
            // axis's second visibility argument is collapsed.
            var isPercentDischargeAsProfileParameter = ChartsDisplayData.DisplayData.Measurement.IsStationarySummary &&
                ReferenceEquals(_leftAxisParameter, ChartsDisplayData.DisplayData.Parameters.StationaryPercentDischargeAsProfileParameterForChartingOnly);
            var enableLeftByLeftEdgeStation = isPercentDischargeAsProfileParameter;
            var forcePrimaryVerticalAxisWhenSearching = isPercentDischargeAsProfileParameter;
            // For non-profile charts the horizontal axis is labeled Location, track distance or
            // sample number, and its last argument is -1, NaN or 1 respectively as chosen below.
            // Profile charts instead put the left parameter's measurement on the horizontal axis,
            // unreversed, while both vertical axes come from GetAxisConfiguration.
            var chartConfiguration = new ChartConfiguration(
                ChartType != MovingBoatChartType.Profile
                    ? new AxisConfiguration(
                        IsHorizontalAxisTrackDistance
                            ? (ChartsDisplayData.DisplayData.Measurement.IsStationarySummary ? Lang.Common_Location : Lang.Parameters_Summary_TrackDistance)
                            : Lang.Common_SampleNumber,
                        true,
                        _hideBottomLabel ? Visibility.Collapsed : Visibility.Visible,
                        forcePrimaryVerticalAxisWhenSearching ? Visibility.Collapsed : Visibility.Visible,
                        IsHorizontalAxisTrackDistance ? ChartsDisplayData.DisplayData.Parameters.TrackDistance.Measurement : null,
                        reverseHorizontalAxis,
                        enableLeftByLeftEdgeStation ? -1 : IsHorizontalAxisTrackDistance ? double.NaN : 1)
                    : new AxisConfiguration(LeftAxisParameter?.Measurement?.Name ?? string.Empty,
                        true,
                        Visibility.Visible,
                        Visibility.Visible,
                        LeftAxisParameter?.Measurement,
                        false),
                GetAxisConfiguration(LeftAxisParameter, false, enableLeftByLeftEdgeStation ? -1 : double.NaN, isPercentDischargeAsProfileParameter),
                GetAxisConfiguration(RightAxisParameter, _collapseRightAxisIfNoData, enableLeftByLeftEdgeStation ? -1 : double.NaN, false),
                false);

            // Created with a zero size and 0–100 ranges for all three axes.
            var result = new ChartModel(
                chartConfiguration,
                IntSize.Zero,
                new Range(0, 100),
                new Range(0, 100),
                new Range(0, 100));

            // The range arrives in stored units; with a left measurement present it is converted
            // to display units, otherwise it is applied unchanged.
            if (colorMapManualRangeOverrideOnCreate != null)
            {
                var unitsMeasurement = LeftAxisParameter?.Measurement;
                if (unitsMeasurement != null)
                {
                    colorMapManualRangeOverrideOnCreate = new Range(
                        unitsMeasurement.ConvertToDisplayUnit(colorMapManualRangeOverrideOnCreate.Min),
                        unitsMeasurement.ConvertToDisplayUnit(colorMapManualRangeOverrideOnCreate.Max));
                }

                result.ColorMapManualRange = colorMapManualRangeOverrideOnCreate;
            }

            // Normally the left layer is added before the right one. When the left parameter has
            // one element and the right has several, the left layer is added last so GetLayer can
            // pick its default color away from the colors the right layer already uses.
            if (!(LeftAxisParameter?.ElementCount == 1 && RightAxisParameter?.ElementCount > 1))
            {
                if (LeftAxisParameter != null)
                {
                    result.AddLayer(GetLayer(result, Measurement, VerticalAxisSide.Left, LeftAxisParameter, LeftAxisParameterElementIndex, result.Layers));
                }
            }

            if (RightAxisParameter != null)
            {
                result.AddLayer(GetLayer(result, Measurement, VerticalAxisSide.Right, RightAxisParameter, RightAxisParameterElementIndex, result.Layers));
            }

            if (LeftAxisParameter?.ElementCount == 1 && RightAxisParameter?.ElementCount > 1)
            {
                if (LeftAxisParameter != null)
                {
                    result.AddLayer(GetLayer(result, Measurement, VerticalAxisSide.Left, LeftAxisParameter, LeftAxisParameterElementIndex, result.Layers));
                }
            }

            // On a rebuild the previous chart's legend visibility and alignment are copied. During
            // construction ChartModel is still null, so nothing is copied and the constructor adds
            // the legend itself.
            var legend = ChartModel?.GetLegend();
            if (legend != null)
            {
                result.AddFrameElement(new Legend(result)
                {
                    IsVisible = legend.IsVisible,
                    HorizontalAlignment = legend.HorizontalAlignment,
                    VerticalAlignment = legend.VerticalAlignment
                });
            }

            // QC warnings appear only when the display data asks for them and never on profile
            // charts.
            if (ChartsDisplayData.DisplayQCWarnings && ChartType != MovingBoatChartType.Profile)
            {
                result.AddFrameElement(new MovingBoatQCWarningsFrameElement(result, Measurement, SampleType, _isHorizontalAxisTrackDistance));
            }

            // The selected-sample indicator is left out for real-time measurements and profile
            // charts.
            if (ChartType != MovingBoatChartType.Profile && !Measurement.IsRealTime)
            {
                result.AddFrameElement(new MovingBoatSelectedSampleIndicator(result, Measurement, SampleType, _isHorizontalAxisTrackDistance));
            }

            // Both the frame-element content version and the manual color map range feed the same
            // counter, because both change legend content.
            result.PropertyChanged += (sender, e) =>
            {
                if (GlobalUtilities.IsNullOrValue(e.PropertyName, nameof(result.FrameElementsContentVersion)))
                {
                    ChartModelLegendContentVersion++;
                }
                if (GlobalUtilities.IsNullOrValue(e.PropertyName, nameof(result.ColorMapManualRange)))
                {
                    ChartModelLegendContentVersion++;
                }
                if (GlobalUtilities.IsNullOrValue(e.PropertyName, nameof(result.HorizontalRange)))
                {
                    HorizontalRangeChanged?.Invoke(this, new EventArgs());
                }
            };

            // The old model is disposed only after the new one is fully built, and ChartModel is
            // set last.
            ChartModel?.Dispose();
            ChartModel = result;
        }

        /// <summary>
        /// Percent discharge uses no unit measurement. Color map and profile charts always show
        /// Depth, whatever the parameter. Line charts use the parameter's own measurement and name.
        /// The axis is reversed exactly when its units are Depth. Without a parameter, both
        /// visibility arguments are Collapsed when isCollapsedIfNoData is true and Hidden
        /// otherwise.
        /// </summary>
        private AxisConfiguration GetAxisConfiguration(MovingBoatParameter parameter, bool isCollapsedIfNoData, double minGridLineSpacing, bool isPercentDischargeParameter)
        {
            var unitsMeasurement = !isPercentDischargeParameter
                ? (ChartType != MovingBoatChartType.Line ? Measurements.Depth : parameter?.Measurement)
                : null;

            return new AxisConfiguration(
                !isPercentDischargeParameter ? (ChartType != MovingBoatChartType.Line ? Lang.Measurements_Depth : parameter?.Name ?? string.Empty) : Lang.Stationary_PercentDischarge_ColorChart,
                true,
                parameter != null ? Visibility.Visible : isCollapsedIfNoData ? Visibility.Collapsed : Visibility.Hidden,
                parameter != null ? Visibility.Visible : isCollapsedIfNoData ? Visibility.Collapsed : Visibility.Hidden,
                unitsMeasurement,
                (unitsMeasurement == Measurements.Depth),
                minGridLineSpacing);
        }

        /// <summary>
        /// Only the color map layer uses elementIndex; profile layers get null in that position,
        /// and unknown chart types throw.
        /// </summary>
        private LayerBase GetLayer(ChartModel chartModel, MovingBoatAdcpMeasurementModel measurement, VerticalAxisSide verticalAxis, MovingBoatParameter parameter, int elementIndex, IEnumerable<LayerBase> existingLayers)
        {
            switch (ChartType)
            {
                case MovingBoatChartType.Line:
                    uint? defaultColor = null;
                    // Gathers every element color already used by line layers on this chart.
                    var colorsOfCreatedCharts = existingLayers.OfType<MovingBoatLineChartLayer>().SelectMany(l => l.Parameter.ElementColors).ToArray();
                    // A default color is chosen only for a single-element parameter when other
                    // line layers exist. It is the first entry of the reversed default palette
                    // that is not already in use. If the palette is exhausted, or no other line
                    // layer exists, defaultColor stays null.
                    if (parameter.ElementCount == 1 && colorsOfCreatedCharts.Any())
                    {
                        var defaultColors = Colors.DefaultMultiLineColors.Reverse().Except(colorsOfCreatedCharts).ToArray();
                        if (defaultColors.Any())
                        {
                            defaultColor = defaultColors.First();
                        }
                    }

                    return new MovingBoatLineChartLayer(chartModel, ChartsDisplayData.DisplayData, SampleType, parameter, verticalAxis, defaultColor, IsHorizontalAxisTrackDistance);

                case MovingBoatChartType.ColorMap:
                    return new MovingBoatColorMapChartLayer(chartModel, ChartsDisplayData.DisplayData, SampleType, parameter, elementIndex, verticalAxis, IsHorizontalAxisTrackDistance);

                case MovingBoatChartType.Profile:
                    return new MovingBoatProfileChartLayer(chartModel, ChartsDisplayData.DisplayData, SampleType, parameter, null, verticalAxis);

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Writes the keys the constructor reads. Left and right entries are written only for axes
        /// that have a parameter, and the horizontal scale is always written.
        /// </summary>
        public PropertyBag SerializeConfiguration()
        {
            var result = new PropertyBag();
            result.SetBool("IsHorizontalAxisAutoScaled", ChartModel.IsHorizontalAxisAutoScaled);
            result.SetSerializable("HorizontalRange", ChartModel.HorizontalRange);

            if (_leftAxisParameter != null)
            {
                result.SetString("LeftAxisParameter", _leftAxisParameter.ParameterType + "." + _leftAxisParameter.InvariantName);
                result.SetInt("LeftAxisParameterElementIndex", _leftAxisParameterElementIndex);
                result.SetBool("IsLeftAxisAutoScaled", ChartModel.IsLeftAxisAutoScaled);
                result.SetSerializable("LeftAxisRange", ChartModel.LeftAxisRange);
            }

            if (_rightAxisParameter != null)
            {
                result.SetString("RightAxisParameter", _rightAxisParameter.ParameterType + "." + _rightAxisParameter.InvariantName);
                result.SetInt("RightAxisParameterElementIndex", _rightAxisParameterElementIndex);
                result.SetBool("IsRightAxisAutoScaled", ChartModel.IsRightAxisAutoScaled);
                result.SetSerializable("RightAxisRange", ChartModel.RightAxisRange);
            }

            // A missing legend is stored as not visible, so reloading adds no legend rather than
            // the chart-type default.
            var legend = ChartModel.GetLegend();
            if (legend == null)
            {
                result.SetBool("IsLegendVisible", false);
            }
            else
            {
                result.SetBool("IsLegendVisible", legend.IsVisible);
                result.SetEnum("LegendHorizontalAlignment", legend.HorizontalAlignment);
                result.SetEnum("LegendVerticalAlignment", legend.VerticalAlignment);
            }

            // When the first layer is a color map layer with units, the range is converted back to
            // stored units, which the constructor later converts to display units through the left
            // parameter's measurement. Otherwise the displayed values are stored as they are.
            if (ChartModel.ColorMapManualRange != null)
            {
                result.SetDouble("ColorMapManualRangeMin", ChartModel.Layers.FirstOrDefault() is IColorMapLayer firstLayer1 ? firstLayer1.UnitsMeasurement?.ConvertFromDisplayUnit(ChartModel.ColorMapManualRange.Min) ?? ChartModel.ColorMapManualRange.Min : ChartModel.ColorMapManualRange.Min);
                result.SetDouble("ColorMapManualRangeMax", ChartModel.Layers.FirstOrDefault() is IColorMapLayer firstLayer2 ? firstLayer2.UnitsMeasurement?.ConvertFromDisplayUnit(ChartModel.ColorMapManualRange.Max) ?? ChartModel.ColorMapManualRange.Max : ChartModel.ColorMapManualRange.Max);
            }

            return result;
        }

        /// <summary>
        /// A second call returns at once; the first disposes the ChartModel that is current at that
        /// time.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;

            ChartModel.Dispose();
        }

        #endregion
    }
}
