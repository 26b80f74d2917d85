/*
 * Builds the right-click menu for a line chart as a snapshot taken at construction. Each vertical
 * axis side gets a submenu of chart-enabled time-series parameters, grouped by group name, and
 * check marks show that axis's current parameter. The right-axis submenu also offers None. The
 * axis pickers are skipped when the left axis shows the stationary true-velocity parameter, but
 * the legend and clipboard entries are always added.
 */
using System.Linq;
using System.Windows.Controls;
using TalteVan.Framework.UI.Charting.Frame;
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.Session.Charting
{
    public class LineChartContextMenu : ContextMenu
    {
        public LineChartContextMenu(MovingBoatChart chart)
        {
            Items.Insert(0, Controls.ZoomToAllContextMenuItem.GetZoomToAllContextMenuItem());

            // Stationary true-velocity charts get no axis pickers, only the remaining menu
            // entries.
            if (chart.ViewModel.LeftAxisParameter != chart.ViewModel.Measurement.DisplayData.Parameters.StationaryTrueVelocityForChartingOnly)
            {
                // Only zoom-to-all is in Items at this point, so the separator follows it.
                Items.Insert(1, new Separator());

                // Left and Right.
                foreach (var axis in GlobalUtilities.EnumGetValues<VerticalAxisSide>())
                {
                    var axisItem = new MenuItem { Header = axis.Translate() };
                    Items.Add(axisItem);

                    // None (for the right axis only).
                    if (axis == VerticalAxisSide.Right)
                    {
                        var item = new MenuItem { Header = Lang.Parameters_None, IsCheckable = false, IsChecked = chart.ViewModel.RightAxisParameter == null };
                        // Passes a null parameter for this axis; the None item is checked while
                        // RightAxisParameter is null.
                        item.Click += (sender, e) => chart.ViewModel.ChangeAxisParameter(axis, null, 0);
                        axisItem.Items.Add(item);

                        // Add space.
                        axisItem.Items.Add(new Separator());
                    }

                    // Add each parameter by it's group.
                    foreach (var group in chart.ViewModel.Measurement.DisplayData.Parameters.GroupBy(p => p.Group.Name).OrderBy(g => g.Key).ToArray())
                    {
                        var groupItem = new MenuItem { Header = group.Key };

                        // Add each item.
                        foreach (var p in group.OrderBy(p => p.Name))
                        {
                            var parameterCached = p; // In case chart configuration was changed.
                            // Only time-series parameters flagged for charts are listed, and
                            // diagnostic parameters also need the ShowDiagnosticParameters
                            // setting.
                            if (!parameterCached.UseParameterInCharts ||
                                parameterCached.ParameterType != TalteVan.AppLogic.Screens.MovingBoat.DataSession.Parameters.MovingBoatParameterType.TimeSeries ||
                                parameterCached.IsDiagnosticParameter && !AppLogic.AppLogicSettings.ShowDiagnosticParameters) continue;

                            var item = new MenuItem
                            {
                                Header = parameterCached.Name,
                                IsCheckable = false,
                                IsChecked = parameterCached == (axis == VerticalAxisSide.Left ? chart.ViewModel.LeftAxisParameter : chart.ViewModel.RightAxisParameter),
                            };
                            // Time-series parameters are always selected with element index 0, and
                            // axis is the per-iteration foreach variable, so each item targets its
                            // own side.
                            item.Click += (sender, e) => chart.ViewModel.ChangeAxisParameter(axis, parameterCached, 0);
                            groupItem.Items.Add(item);
                        }

                        // Add.
                        if (groupItem.Items.Count > 0) axisItem.Items.Add(groupItem);
                    }
                }
            }

            if (!chart.ViewModel.DisableTrackDistanceHorizontalAxisOption && !chart.ViewModel.ChartsDisplayData.DisplayData.Measurement.IsStationarySummary)
            {
                Items.Add(HorizontalAxisContextMenuItem.GetHorizontalAxisContextMenuItem(chart.ViewModel));
            }

            // Legend.
            Items.Add(new Separator());
            Items.Add(Controls.ChartContextMenuLegendItem.NewChartContextMenuLegendItem());

            // Clipboard.
            Items.Add(new Separator());
            Items.Add(Controls.CopyToClipboardContextMenuItem.GetCopyToClipboardContextMenuItem(chart));
        }
    }
}
