/*
 * Code-behind for the moving-boat chart view. It keeps the chart control's context menu in step
 * with the MovingBoatChartHolderModel set as DataContext, shows a value tooltip over color map
 * charts, and turns data double-clicks into sample selection. DataContextChanged moves the
 * PropertyChanged subscription from the old model to the new one and forces a full rebuild, which
 * picks a line, color map or profile menu by chart type. Double-clicks map the clicked X value to
 * a sample and set the measurement's SelectedSampleIndex.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CALDAREX.Windows;
using TalteVan.Clients.Wpf.Controls.Charting;
using TalteVan.Clients.Wpf.Mvvm;
using TalteVan.Globals;
using TalteVan.Framework.UI.Charting.Drawing;
using TalteVan.Framework.UI.Charting.Tools;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.Chart;
using TalteVan.Framework.UI.Charting.Frame;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.Session.Charting
{
    public partial class MovingBoatChart
    {
        public MovingBoatChart()
        {
            InitializeComponent();

            // Unsubscribing the old model stops it from rebuilding menus for a view that no longer
            // shows it.
            DataContextChanged += (sender, args) =>
            {
                // Events.
                if (args.OldValue is MovingBoatChartHolderModel oldModel) oldModel.PropertyChanged -= ViewModelPropertyChanged;
                if (args.NewValue is MovingBoatChartHolderModel newModel)
                {
                    // Events.
                    newModel.PropertyChanged += ViewModelPropertyChanged;

                    // Update.
                    ViewModelPropertyChanged(this, new PropertyChangedEventArgs(null));
                }
            };
        }

        /// <summary>
        /// Rebuilds the context menu when an axis parameter, element index or the horizontal axis changes, or when the
        /// name is null (all properties). Menus are snapshots, so skipping this leaves stale check
        /// marks. Chart types not listed get no menu.
        /// </summary>
        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Clear.
            if (ViewModel == null)
            {
                // Every menu constructor reads chart.ViewModel, so without a model the menu is
                // removed instead.
                _chartControl.ContextMenu = null;
                return;
            }

            // Invalidate.
            if (args.PropertyName.IsNullOrValue(nameof(ViewModel.LeftAxisParameter)) ||
                args.PropertyName.IsNullOrValue(nameof(ViewModel.LeftAxisParameterElementIndex)) ||
                args.PropertyName.IsNullOrValue(nameof(ViewModel.RightAxisParameter)) ||
                args.PropertyName.IsNullOrValue(nameof(ViewModel.RightAxisParameterElementIndex)) ||
                args.PropertyName.IsNullOrValue(nameof(ViewModel.IsHorizontalAxisTrackDistance)))
            {
                switch (ViewModel.ChartType)
                {
                    case MovingBoatChartType.Line:
                        _chartControl.ContextMenu = new LineChartContextMenu(this);
                        break;
                    case MovingBoatChartType.ColorMap:
                        _chartControl.ContextMenu = new ColorMapChartContextMenu(this);
                        break;
                    case MovingBoatChartType.Profile:
                        _chartControl.ContextMenu = new ProfileChartContextMenu(this);
                        break;
                    default:
                        _chartControl.ContextMenu = null;
                        break;
                }
            }
        }

        private void ChartMouseMove(object sender, MouseEventArgs e)
        {
            // Find chart layer.
            var layer = (sender as ChartControl)?.ViewModel?.Layers.FirstOrDefault(l => l is MovingBoatColorMapChartLayer) as MovingBoatColorMapChartLayer;
            if (layer == null)
            {
                _toolTip.IsOpen = false;
                return;
            }

            // Don't show tooltip for legend.
            var mousePosition = e.GetPosition(_chartControl);
            // The legend rectangle comes from its last drawing and is compared in chart-control
            // coordinates, with its edges counted as inside.
            var legendRectangle = ViewModel.ChartModel.GetLegend()?.GetLastDrawingRectangle();
            if (legendRectangle != null)
            {
                if (mousePosition.X >= legendRectangle.Left && mousePosition.X <= legendRectangle.Right &&
                    mousePosition.Y >= legendRectangle.Top && mousePosition.Y <= legendRectangle.Bottom)
                {
                    _toolTip.IsOpen = false;
                    return;
                }
            }

            // Determine bounds.
            var layout = _chartControl.ViewModel.FrameConfiguration.Layout;
            if (mousePosition.X < layout.DataLeft || mousePosition.X > layout.DataRight || mousePosition.Y < layout.DataTop || mousePosition.Y > layout.DataBottom)
            {
                _toolTip.IsOpen = false;
                return;
            }

            // Determine X/Y.
            var text = layer.GetToolTipValue(new FloatPoint((float)(mousePosition.X - layout.DataLeft), (float)(mousePosition.Y - layout.DataTop)), new VerticalAxisConfiguration(layer.VerticalAxis, new[]{layer}, _chartControl.ViewModel.FrameConfiguration));
            if (string.IsNullOrEmpty(text))
            {
                _toolTip.IsOpen = false;
                return;
            }

            // Set tool tip position.
            _toolTip.Content = text;
            _toolTip.PlacementTarget = _chartControl;
            _toolTip.Placement = PlacementMode.Relative;
            // The tooltip is offset by half the cursor size divided by UIScale so it sits beside
            // the pointer; a cursor width of 32 gives 16 at UIScale 1 and 8 at UIScale 2.
            _toolTip.HorizontalOffset = mousePosition.X + SystemParameters.CursorWidth / 2.0 / WpfSettings.UIScale;
            _toolTip.VerticalOffset = mousePosition.Y + SystemParameters.CursorHeight / 2.0 / WpfSettings.UIScale;
            _toolTip.IsOpen = true;
        }

        private void ChartOnDataDoubleClicked(object sender, ChartDataDoubleClickedEventArgs e)
        {
            // Check.
            if (ViewModel == null) return;
            if (ViewModel.ChartModel == null) return;

            // Move cursor to the closest sample.
            var measurement = ViewModel?.Measurement;
            if (measurement == null) return;

            // Ignore.
            if (ViewModel.ChartType == MovingBoatChartType.Profile) return;

            // Samples.
            System.Collections.Generic.IList<AppLogic.Screens.MovingBoat.DataSession.MovingBoatSampleModel> allSamples = measurement.Samples?.ToList();
            if (allSamples == null) return;

            // We need to filter by the sample type since the hitpoint might come from a different layer (like navigation or absolute speed).
            // We cannot filter out the hitpoints because we don't know which layer it's from.
            var samples = ViewModel.SampleType.HasValue ? allSamples.Where(s => s.SampleType == ViewModel.SampleType).ToArray() : allSamples;
            if (!samples.Any()) return;

            // idx
            if (!ViewModel.IsHorizontalAxisTrackDistance) // This version is faster, but not as accurate.
            {
                // Without track distance, X is taken as a sample number: 41.6 rounds to 42 and
                // selects the sample numbered 42, and a number with no sample selects nothing.
                var x = (int)Math.Round(e.X);
                if (x < samples.First().SampleNumber) return;
                if (x > samples.Last().SampleNumber) return;

                for (var i = 0; i < samples.Count; i++)
                {
                    if (x != samples[i].SampleNumber) continue;
                    // SelectedSampleIndex indexes the unfiltered list, so the filtered match is
                    // mapped back with IndexOf.
                    measurement.SelectedSampleIndex = allSamples.IndexOf(samples[i]);
                    break;
                }
            }
            else // This version is slower, but more accurate.
            {
                var x = e.X;
                for (var i = 0; i < samples.Count; i++)
                {
                    var td = samples[i].TrackDistance;
                    var td1 = i <= 0 ? double.NaN : samples[i - 1].TrackDistance;
                    var td2 = i >= samples.Count - 1 ? double.NaN : samples[i + 1].TrackDistance;
                    // Each sample owns the band between the midpoints to its neighbours, and the
                    // end samples extend by half the gap to their single neighbour; for example,
                    // distances 0, 10 and 30 give bands [-5, 5], [5, 20] and [20, 40].
                    var left = double.IsNaN(td1) ? td - (td2 - td) / 2d : (td + td1) / 2d;
                    var right = double.IsNaN(td2) ? td + (td - td1) / 2d : (td + td2) / 2d;
                    // The swap keeps the band ordered when track distance decreases from one
                    // sample to the next.
                    if (left > right) GlobalUtilities.Swap(ref left, ref right);
                    // The first matching band wins, so x = 5 in the example selects the first
                    // sample; with a single sample both bounds are NaN and nothing is selected.
                    if (!(x >= left && x <= right)) continue;
                    measurement.SelectedSampleIndex = allSamples.IndexOf(samples[i]);
                    // Only this branch also calls StationaryEditStation, and only for a stationary
                    // summary shown as a color map, after the selection is set.
                    if (measurement.IsStationarySummary && ViewModel.ChartType == MovingBoatChartType.ColorMap)
                    {
                        WpfContext.MainWindow.StationaryEditStation();
                    }
                    break;
                }
            }
        }

        private void ChartMouseLeave(object sender, MouseEventArgs e)
        {
            // ChartMouseMove runs only while the pointer is over the chart, so the tooltip is
            // closed here when the pointer leaves.
            _toolTip.IsOpen = false;
        }
    }
}
