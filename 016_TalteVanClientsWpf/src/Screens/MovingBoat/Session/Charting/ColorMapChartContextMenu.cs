/*
 * Builds the right-click menu for a color map chart from the view model's state at construction,
 * so the menu is a snapshot. Zoom-to-all comes first. Unless the left axis shows the stationary
 * percent-discharge profile parameter, a parameter picker and a legend entry are added; the picker
 * is grouped by group name and sorted by name. Choosing a parameter, or one of its elements, calls
 * ChangeAxisParameter for the left axis. An optional horizontal-axis entry and copy-to-clipboard
 * follow.
 */
using System.Linq;
using System.Windows.Controls;
using TalteVan.Clients.Wpf.Controls;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.Parameters;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.Session.Charting
{
    public class ColorMapChartContextMenu : ContextMenu
    {
        public ColorMapChartContextMenu(MovingBoatChart chart)
        {
            Items.Insert(0, ZoomToAllContextMenuItem.GetZoomToAllContextMenuItem());

            // For the stationary percent-discharge profile, both the parameter picker and the
            // legend are hidden, since showLegend gates both blocks below.
            var showLegend = chart.ViewModel.LeftAxisParameter != chart.ViewModel.Measurement.DisplayData.Parameters.StationaryPercentDischargeAsProfileParameterForChartingOnly;
            if (showLegend)
            {
                // Items holds only zoom-to-all here, so index 1 puts the separator directly after
                // it.
                Items.Insert(1, new Separator());

                // Parameter.
                var parameterItem = new MenuItem { Header = Lang.Common_Parameter };
                Items.Add(parameterItem);

                foreach (var group in chart.ViewModel.Measurement.DisplayData.Parameters.GroupBy(p => p.Group.Name).OrderBy(g => g.Key).ToArray())
                {
                    // The group is added to the picker only if at least one of its parameters
                    // passes the filter below.
                    var groupItem = new MenuItem { Header = group.Key };

                    // Add each item.
                    foreach (var p in group.OrderBy(p => p.Name))
                    {
                        var parameterCached = p; // In case chart configuration was changed.
                        // Only chart-enabled profile parameters are listed, and diagnostic ones
                        // appear only when the application setting allows them.
                        if (!parameterCached.UseParameterInCharts ||
                            parameterCached.ParameterType != MovingBoatParameterType.Profile ||
                            parameterCached.IsDiagnosticParameter && !AppLogic.AppLogicSettings.ShowDiagnosticParameters) continue;

                        var item = new MenuItem { Header = p.Name };
                        if (parameterCached.ElementCount == 1)
                        {
                            // Clicking does not toggle the item; the check mark only shows the
                            // current left-axis parameter, and a new menu is built when that
                            // changes.
                            item.IsCheckable = false;
                            item.IsChecked = parameterCached == chart.ViewModel.LeftAxisParameter;
                            item.Click += (sender, e) => chart.ViewModel.ChangeAxisParameter(Framework.UI.Charting.Frame.VerticalAxisSide.Left, parameterCached, 0);
                        }
                        else
                        {
                            for (var i = 0; i < parameterCached.ElementCount; i++)
                            {
                                // The lambda needs its own copy, because the for-loop variable is
                                // shared and every click would otherwise pass ElementCount.
                                var elementIndexCached = i;
                                var subItem = new MenuItem
                                {
                                    Header = parameterCached.ElementNames[elementIndexCached],
                                    IsCheckable = false,
                                    IsChecked = parameterCached == chart.ViewModel.LeftAxisParameter && i == chart.ViewModel.LeftAxisParameterElementIndex,
                                };
                                subItem.Click += (sender, e) => chart.ViewModel.ChangeAxisParameter(Framework.UI.Charting.Frame.VerticalAxisSide.Left, parameterCached, elementIndexCached);
                                item.Items.Add(subItem);
                            }
                        }

                        groupItem.Items.Add(item);
                    }

                    // Add.
                    if (groupItem.Items.Count > 0) parameterItem.Items.Add(groupItem);
                }
            }

            // The track-distance axis choice is offered unless the view model disables it or the
            // measurement is a stationary summary.
            if (!chart.ViewModel.DisableTrackDistanceHorizontalAxisOption && !chart.ViewModel.ChartsDisplayData.DisplayData.Measurement.IsStationarySummary)
            {
                Items.Add(HorizontalAxisContextMenuItem.GetHorizontalAxisContextMenuItem(chart.ViewModel));
            }

            // Legend.
            if (showLegend)
            {
                Items.Add(new Separator());
                Items.Add(ChartContextMenuLegendItem.NewChartContextMenuLegendItem());
            }

            // Clipboard.
            Items.Add(new Separator());
            Items.Add(Controls.CopyToClipboardContextMenuItem.GetCopyToClipboardContextMenuItem(chart));
        }
    }
}
