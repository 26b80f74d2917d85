/*
 * Draws a channel cross-section chart and fits its visible region to the configured channel shape
 * each time the DataContext changes. The constructor sets up ticks and labels on both axes, then
 * on a new DataContext takes the DeviceConfiguration, either directly or from a
 * ClonedDataForDrawing. It mirrors the horizontal axis when needed, builds a bounding DataRect for
 * the channel type, and applies it to both the viewport restriction and the plotter. Mouse
 * selection navigation exists only once SetParentEditorControl has supplied the editor, and only
 * for Irregular, IrregularPipe and Equation types. The chart's context menu is trimmed once, on
 * first load.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.Charts.Axes;
using Microsoft.Research.DynamicDataDisplay.Navigation;
using Talrarel.BusinessLogic.Devices;
using TalteVan.UI.Controls.D3Charting.Ticks;
using TalteVan.UI.Controls.D3Charting.ChartPlotterNavigation;


namespace Talrarel.UI.Views.SystemConfiguration.Editors.ChannelShape
{
    /// <summary>
    /// Interaction logic for ChannelShapeChart.xaml
    /// </summary>
    public sealed partial class ChannelShapeChart : DockPanel
    {
        /// <summary>
        /// Stays null until SetParentEditorControl runs, and while it is null AdjustMouseNavigation
        /// adds nothing.
        /// </summary>
        ChannelShapeEditor _channelShapeEditor;
        /// <summary>
        /// Loaded can fire more than once, for example when the control is re-attached, so this
        /// flag keeps the menu from being trimmed repeatedly.
        /// </summary>
        bool _chartMenuUpdated;


        public ChannelShapeChart()
        {
            InitializeComponent();

            _chart.Loaded += (sender, e) => UpdateCharMenu();

            // The editor is not known yet, so this call only strips the plotter's own
            // MouseNavigation children and then returns.
            AdjustMouseNavigation();

            ((VerticalAxis)_chart.MainVerticalAxis).AxisControl.TicksProvider = new SensibleMajorTicksProvider();
            ((HorizontalAxis)_chart.MainHorizontalAxis).AxisControl.TicksProvider = new SensibleMajorTicksProvider();
            ((VerticalAxis)_chart.MainVerticalAxis).LabelProvider.SetCustomFormatter(TickFormatter);
            ((HorizontalAxis)_chart.MainHorizontalAxis).LabelProvider.SetCustomFormatter(TickFormatter);

            // The designer has no real configuration, so the shape-fitting handler is attached
            // only at run time.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                DataContextChanged += (sender, e) =>
                {
                    DeviceConfiguration d;
                    var cloned = e.NewValue as ClonedDataForDrawing;
                    if (cloned != null)
                        d = cloned.DeviceConfiguration;
                    else
                        d = e.NewValue as DeviceConfiguration;

                    if (d == null)
                        return;

                    if (d.ChannelShapeConfiguration.ChannelType == ChannelType.Irregular ||
                        d.ChannelShapeConfiguration.ChannelType == ChannelType.IrregularPipe)
                    {
                        // Both conversions negate, so mapping values to the axis and back
                        // round-trips, and the horizontal axis reads mirrored for surveys taken
                        // from the right edge of water.
                        if (d.ChannelShapeConfiguration.SurveyOrigin == SurveyOrigin.RightEdgeOfWater)
                        {
                            ((HorizontalAxis)Chart.MainHorizontalAxis).ConvertFromDouble = value => -value;
                            ((HorizontalAxis)Chart.MainHorizontalAxis).ConvertToDouble = value => -value;
                        }
                        else
                        {
                            ((HorizontalAxis)Chart.MainHorizontalAxis).ConvertFromDouble = value => value;
                            ((HorizontalAxis)Chart.MainHorizontalAxis).ConvertToDouble = value => value;
                        }
                    }
                    else
                    {
                        ((HorizontalAxis)Chart.MainHorizontalAxis).ConvertFromDouble = value => value;
                        ((HorizontalAxis)Chart.MainHorizontalAxis).ConvertToDouble = value => value;
                    }

                    // Runs before the new visible area is applied, so the aspect-ratio rule
                    // matches the new channel type.
                    AdjustFixedRatioSetting();

                    // Fallback used when no case sets a rect, for example an irregular shape whose
                    // points are all NaN.
                    var dataRect = new DataRect(0, 0, 1, 1);
                    switch (d.ChannelShapeConfiguration.ChannelType)
                    {
                        case ChannelType.RoundPipe:
                            // The rect is centred on x = 0; a diameter of 2 gives x from -1 to 1
                            // and y from 0 to 2.
                            dataRect = new DataRect(-d.ChannelShapeConfiguration.ChannelPipeDiameter / 2, 0, d.ChannelShapeConfiguration.ChannelPipeDiameter, d.ChannelShapeConfiguration.ChannelPipeDiameter);
                            break;
                        case ChannelType.EllipsePipe:
                            dataRect = new DataRect(-d.ChannelShapeConfiguration.ChannelPipeWidth / 2, 0, d.ChannelShapeConfiguration.ChannelPipeWidth, d.ChannelShapeConfiguration.ChannelPipeHeight);
                            break;
                        case ChannelType.TrapezoidOpen:
                        case ChannelType.TrapezoidClosed:
                            // Uses the wider of top and bottom; top 4 and bottom 2 give x from -2
                            // to 2, with the channel depth as height.
                            var width = Math.Max(d.ChannelShapeConfiguration.ChannelTopWidth, d.ChannelShapeConfiguration.ChannelBottomWidth);
                            dataRect = new DataRect(-width / 2, 0, width, d.ChannelShapeConfiguration.ChannelDepth);
                            break;
                        case ChannelType.Irregular:
                        case ChannelType.IrregularPipe:
                            // NaN coordinates are skipped, and the bounds cover every valid Y
                            // against every valid Z; for IrregularPipe the Z2 values are included
                            // as well.
                            var yValues = d.ChannelShapeConfiguration.ChannelCustomShape.Where(p => !double.IsNaN(p.Y)).Select(p => p.Y);
                            if (yValues.Any())
                            {
                                var zValues = d.ChannelShapeConfiguration.ChannelCustomShape.Where(p => !double.IsNaN(p.Z)).Select(p => p.Z);
                                if (d.ChannelShapeConfiguration.ChannelType == ChannelType.IrregularPipe)
                                    zValues = zValues.Concat(d.ChannelShapeConfiguration.ChannelCustomShape.Where(p => !double.IsNaN(p.Z2)).Select(p => p.Z2));
                                if (zValues.Any())
                                    dataRect = new DataRect(new Point(yValues.Min(), zValues.Min()), new Point(yValues.Max(), zValues.Max()));
                            }
                            break;
                        case ChannelType.Equation:
                            if (d.ChannelShapeConfiguration.AreaEquations.Any())
                            {
                                var minStage = d.ChannelShapeConfiguration.AreaEquations.Min(ae => ae.MinStage);
                                var maxStage = d.ChannelShapeConfiguration.AreaEquations.Max(ae => ae.MaxStage);
                                var minValue = double.MaxValue;
                                var maxValue = double.MinValue;
                                // Samples the stage range in steps of 0.01, clamping the last step
                                // to exactly maxStage; min 0 and max 0.025 sample 0, 0.01, 0.02
                                // and 0.025. If maxStage is below minStage, nothing is sampled.
                                for (var v = minStage; v <= maxStage; v = v < maxStage && v + 0.01 > maxStage ? maxStage : v + 0.01)
                                {
                                    foreach (var areaEquation in d.ChannelShapeConfiguration.AreaEquations)
                                    {
                                        var nextValue = areaEquation.CalculateArea(v);
                                        // NaN and infinite areas are ignored so that they cannot
                                        // widen the bounds.
                                        if (!double.IsNaN(nextValue) && !double.IsInfinity(nextValue))
                                        {
                                            if (minValue > nextValue)
                                                minValue = nextValue;
                                            if (maxValue < nextValue)
                                                maxValue = nextValue;
                                        }
                                    }
                                }
                                // If no valid area was found, the sentinels stay at MaxValue and
                                // MinValue, the difference exceeds 0.01, and Y falls back to the
                                // default rect's 0..1. X is the stage in length units and Y is the
                                // area in area units.
                                if (Math.Abs(minValue - maxValue) > 0.01)
                                    dataRect = new DataRect(new Point(PresentationConstants.LengthUnit.ConvertFromBaseUnit(minStage), minValue < double.MaxValue ? PresentationConstants.AreaUnit.ConvertFromBaseUnit(minValue) : dataRect.YMin), new Point(PresentationConstants.LengthUnit.ConvertFromBaseUnit(maxStage), maxValue > double.MinValue ? PresentationConstants.AreaUnit.ConvertFromBaseUnit(maxValue) : dataRect.YMax));
                                else
                                    dataRect = new DataRect(-5, 0, 10, 5);  //  The area may be 0, so use this as a default.
                            }
                            break;
                        case ChannelType.None:
                            dataRect = new DataRect(-5, 0, 10, 5);  //  The area may be 0, so use this as a default.
                            break;
                    }
                    // The equation rect is already in display units and is used as it is, with no
                    // instrument point, margin or mirroring.
                    if (d.ChannelShapeConfiguration.ChannelType == ChannelType.Equation)
                    {
                        _fixedViewportRestriction.SuggestedVisible = dataRect;
                        _chart.Visible = dataRect;
                        return;
                    }


                    var iPos = d.ChannelShapeConfiguration.ChannelInstrumentPosition;
                    // The instrument position is added to the rect only when both of its
                    // coordinates are numbers.
                    if (!double.IsNaN(iPos.Y) && !double.IsNaN(iPos.Z))
                        dataRect.Union(new Point(d.ChannelShapeConfiguration.ChannelInstrumentPosition.Y, d.ChannelShapeConfiguration.ChannelInstrumentPosition.Z));
                    
                    // Adds a 10% margin around the centre so the outline does not touch the plot
                    // edges.
                    dataRect = dataRect.ZoomOutFromCenter(1.1);

                    // Matches the axis negation set above, so the visible area lines up with the
                    // mirrored axis.
                    double flipX = (d.ChannelShapeConfiguration.ChannelType == ChannelType.Irregular || d.ChannelShapeConfiguration.ChannelType == ChannelType.IrregularPipe) && d.ChannelShapeConfiguration.SurveyOrigin == SurveyOrigin.RightEdgeOfWater ? -1 : 1;
                    // Converts the rect's corners from base units to display length units before
                    // it is applied.
                    var areaForGraphUnits = new DataRect(new Point(flipX * PresentationConstants.LengthUnit.ConvertFromBaseUnit(dataRect.XMin), PresentationConstants.LengthUnit.ConvertFromBaseUnit(dataRect.YMin)), new Point(flipX * PresentationConstants.LengthUnit.ConvertFromBaseUnit(dataRect.XMax), PresentationConstants.LengthUnit.ConvertFromBaseUnit(dataRect.YMax)));
                    if (!double.IsNaN(areaForGraphUnits.Width) && !double.IsNaN(areaForGraphUnits.Height))
                    {
                        // Gives a minimum size of 0.01 so a flat or single-point shape does not
                        // produce an empty viewport.
                        if (areaForGraphUnits.Width < 0.01)
                            areaForGraphUnits.Width = 0.01;
                        if (areaForGraphUnits.Height < 0.01)
                            areaForGraphUnits.Height = 0.01;

                        _fixedViewportRestriction.SuggestedVisible = areaForGraphUnits;
                        _chart.Visible = areaForGraphUnits;
                    }
                };
            }
        }


        /// <summary>
        /// Both axes use the length format, including the area axis of equation charts, and the
        /// current culture sets the decimal separator.
        /// </summary>
        private static string TickFormatter(LabelTickInfo<double> info)
        {
            return info.Tick.ToString(PresentationConstants.LengthUnitStringFormat, CultureInfo.CurrentCulture);
        }


        /// <summary>
        /// Keeps the first three static items and then drops the first one; five items become the
        /// original items 1 and 2.
        /// </summary>
        private void UpdateCharMenu()
        {
            if (_chartMenuUpdated)
                return;
            _chartMenuUpdated = true;
            while (_chart.DefaultContextMenu.StaticMenuItems.Count > 3)
                _chart.DefaultContextMenu.StaticMenuItems.RemoveAt(_chart.DefaultContextMenu.StaticMenuItems.Count - 1);
            if (_chart.DefaultContextMenu.StaticMenuItems.Count > 0)
                _chart.DefaultContextMenu.StaticMenuItems.RemoveAt(0);
        }


        /// <summary>
        /// Exposes the plotter so the parent editor can add plots and graphs.
        /// </summary>
        public ChartPlotter Chart
        {
            get { return _chart; }
        }


        /// <summary>
        /// Each call subscribes one more PropertyChanged handler, so this is meant to be called
        /// once per editor.
        /// </summary>
        public void SetParentEditorControl(ChannelShapeEditor channelShapeEditor)
        {
            _channelShapeEditor = channelShapeEditor;

            _channelShapeEditor.ViewModel.PropertyChanged += (sender, e) =>
            {
                // Only a change of channel type affects which navigation applies.
                if (e.PropertyName == "ChannelType")
                    AdjustMouseNavigation();
            };
            AdjustMouseNavigation();
        }


        private void AdjustMouseNavigation()
        {
            // Removing first means repeated calls never stack more than one navigation object.
            _chart.Children.RemoveAll(typeof(MouseNavigation));
            if (_channelShapeEditor == null)
                return;
            if (_channelShapeEditor.ViewModel.ChannelType != ChannelType.Irregular && _channelShapeEditor.ViewModel.ChannelType != ChannelType.IrregularPipe &&
                _channelShapeEditor.ViewModel.ChannelType != ChannelType.Equation)
                return;
            var mouseNavigation = new CustomChartsMouseNavigation(true);
            // Areas the user selects are passed to the editor, which handles them.
            mouseNavigation.SelectionApplied += _channelShapeEditor.ChartSelectionApplied;
            _chart.Children.Add(mouseNavigation);
        }


        private void AdjustFixedRatioSetting()
        {
            DeviceConfiguration d;
            // Unwraps the DataContext the same way as the DataContextChanged handler.
            var cloned = DataContext as ClonedDataForDrawing;
            if (cloned != null)
                d = cloned.DeviceConfiguration;
            else
                d = DataContext as DeviceConfiguration;

            if (d == null)
                return;


            // Geometric shapes keep a fixed aspect ratio so the cross-section is not distorted;
            // equation charts plot stage against area, so their axes scale independently.
            _fixedViewportRestriction.FixedRatio = d.ChannelShapeConfiguration.ChannelType != ChannelType.Equation;
        }
    }
}
