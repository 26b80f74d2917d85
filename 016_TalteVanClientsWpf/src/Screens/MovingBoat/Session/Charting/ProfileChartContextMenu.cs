/*
 * Builds a snapshot right-click menu for a profile chart with zoom-to-all, a parameter picker, the
 * legend entry and copy-to-clipboard. The picker lists chart-enabled profile parameters, grouped
 * and sorted by group name and then by name, and marks the current left-axis parameter. Choosing
 * one sets it on the left axis with element index 0. There is no horizontal-axis option.
 */
using System.Linq;
using System.Windows.Controls;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.Session.Charting
{
    public class ProfileChartContextMenu : ContextMenu
    {
        public ProfileChartContextMenu(MovingBoatChart chart)
        {
            Items.Insert(0, Controls.ZoomToAllContextMenuItem.GetZoomToAllContextMenuItem());

            Items.Insert(1, new Separator());

            // Parameter.
            var parameterItem = new MenuItem { Header = Lang.Common_Parameter };
            Items.Add(parameterItem);

            foreach (var group in chart.ViewModel.Measurement.DisplayData.Parameters.GroupBy(p => p.Group.Name).OrderBy(g => g.Key).ToArray())
            {
                // The group is added to the picker only when at least one of its parameters passes
                // the filter.
                var groupItem = new MenuItem { Header = group.Key };

                // Add each item.
                foreach (var p in group.OrderBy(p => p.Name))
                {
                    var parameterCached = p; // In case chart configuration was changed.
                    // Parameters not flagged for charts are skipped, and diagnostic ones are
                    // listed only when ShowDiagnosticParameters is on.
                    if (!parameterCached.UseParameterInCharts ||
                        parameterCached.ParameterType != AppLogic.Screens.MovingBoat.DataSession.Parameters.MovingBoatParameterType.Profile ||
                        parameterCached.IsDiagnosticParameter && !AppLogic.AppLogicSettings.ShowDiagnosticParameters) continue;

                    // Multi-element profile parameters still get a single item here, which always
                    // chooses element 0.
                    var item = new MenuItem
                    {
                        Header = p.Name,
                        IsCheckable = false,
                        IsChecked = parameterCached == chart.ViewModel.LeftAxisParameter,
                    };
                    item.Click += (sender, e) => chart.ViewModel.ChangeAxisParameter(Framework.UI.Charting.Frame.VerticalAxisSide.Left, parameterCached, 0);
                    groupItem.Items.Add(item);
                }

                // Add.
                if (groupItem.Items.Count > 0) parameterItem.Items.Add(groupItem);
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
