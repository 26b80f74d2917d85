/*
 * Builds a context menu item whose five sub items either hide the chart legend or show it in one
 * of the four corners. Each click handler finds the chart when it runs, from the parent item's
 * DataContext. That context may be a ship track model holding a ChartModel, or the ChartModel
 * itself. The four positioning handlers add a new Legend when the chart has none, then make it
 * visible and set its two alignments. The hide handler only switches off an existing legend and
 * never adds one.
 */
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.ShipTrack;
using TalteVan.Framework.UI.Charting.Control;
using TalteVan.Framework.UI.Charting.Control.FrameElements;
using TalteVan.Framework.UI.Charting.Drawing;
using TalteVan.Localization;
using System.Windows.Controls;

namespace TalteVan.Clients.Wpf.Controls
{
    /// <summary>
    /// Context menu item for choosing the chart legend position.
    /// </summary>
    public static class ChartContextMenuLegendItem
    {
        /// <summary>
        /// Gets a context menu item with sub items for hiding or positioning the legend.
        /// </summary>
        /// <returns>Menu item.</returns>
        public static MenuItem NewChartContextMenuLegendItem()
        {
            //create the result control
            var result = new MenuItem { Header = Lang.Charting_LegendPosition };

            // Reads the parent item's DataContext at call time, so the menu follows whatever
            // context it holds when clicked; a null DataContext casts to null and yields no chart.
            ChartModel GetChartModel()
            {
                var shipTrackModel = result.DataContext as MovingBoatShipTrackModel;
                return shipTrackModel?.ChartModel ?? (ChartModel)result.DataContext;
            }

            // Returns null both when no chart resolves and when the chart has no legend yet.
            Legend GetLegend()
            {
                var chart = GetChartModel();
                return chart?.GetLegend();
            }

            //hide off
            var hiddenItem = new MenuItem { Header = Lang.Charting_LegendPosition_Hidden };
            // Returns early without a chart; an absent legend stays absent, and only an existing
            // one is hidden through its FrameElementBase IsVisible flag.
            hiddenItem.Click += (sender, e) =>
            {
                var chart = GetChartModel();
                if (chart == null)
                    return;

                var legend = GetLegend();
                if (legend != null)
                    ((FrameElementBase)legend).IsVisible = false;
            };
            result.Items.Add(hiddenItem);

            //top/left
            var topLeftItem = new MenuItem { Header = Lang.Charting_LegendPosition_TopLeft };
            topLeftItem.Click += (sender, e) =>
            {
                var chart = GetChartModel();
                if (chart == null)
                    return;

                var legend = GetLegend();
                if (legend == null)
                {
                    // With no legend yet, one is built for this chart and added as a frame
                    // element, then fetched again through GetLegend so the rest of the handler
                    // works on the instance the chart reports.
                    chart.AddFrameElement(new Legend(chart));
                    legend = GetLegend();
                }

                ((FrameElementBase)legend).IsVisible = true;
                // Left with Top gives the top-left corner; the other three handlers repeat these
                // steps and differ only in these two alignment values.
                legend.HorizontalAlignment = HorizontalAlignment.Left;
                legend.VerticalAlignment = VerticalAlignment.Top;
            };
            result.Items.Add(topLeftItem);

            //top/right
            var topRightItem = new MenuItem { Header = Lang.Charting_LegendPosition_TopRight };
            topRightItem.Click += (sender, e) =>
            {
                var chart = GetChartModel();
                if (chart == null)
                    return;

                var legend = GetLegend();
                if (legend == null)
                {
                    chart.AddFrameElement(new Legend(chart));
                    legend = GetLegend();
                }

                ((FrameElementBase)legend).IsVisible = true;
                // Right with Top places the legend in the top-right corner.
                legend.HorizontalAlignment = HorizontalAlignment.Right;
                legend.VerticalAlignment = VerticalAlignment.Top;
            };
            result.Items.Add(topRightItem);

            //bottom/left
            var bottomLeftItem = new MenuItem { Header = Lang.Charting_LegendPosition_BottomLeft };
            bottomLeftItem.Click += (sender, e) =>
            {
                var chart = GetChartModel();
                if (chart == null)
                    return;

                var legend = GetLegend();
                if (legend == null)
                {
                    chart.AddFrameElement(new Legend(chart));
                    legend = GetLegend();
                }

                ((FrameElementBase)legend).IsVisible = true;
                // Left with Bottom places the legend in the bottom-left corner.
                legend.HorizontalAlignment = HorizontalAlignment.Left;
                legend.VerticalAlignment = VerticalAlignment.Bottom;
            };
            result.Items.Add(bottomLeftItem);

            //bottom/right
            var bottomRightItem = new MenuItem { Header = Lang.Charting_LegendPosition_BottomRight };
            bottomRightItem.Click += (sender, e) =>
            {
                var chart = GetChartModel();
                if (chart == null)
                    return;

                var legend = GetLegend();
                if (legend == null)
                {
                    chart.AddFrameElement(new Legend(chart));
                    legend = GetLegend();
                }

                ((FrameElementBase)legend).IsVisible = true;
                // Right with Bottom places the legend in the bottom-right corner.
                legend.HorizontalAlignment = HorizontalAlignment.Right;
                legend.VerticalAlignment = VerticalAlignment.Bottom;
            };
            result.Items.Add(bottomRightItem);

            // Sub items appear in the order they were added: hidden, top-left, top-right,
            // bottom-left, bottom-right.
            return result;
        }
    }
}
