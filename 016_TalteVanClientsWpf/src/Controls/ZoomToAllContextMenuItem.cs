using TalteVan.AppLogic.Screens.MovingBoat.DataSession.ShipTrack;
using TalteVan.Framework.UI.Charting.Control;
using TalteVan.Localization;
using System.Windows;
using System.Windows.Controls;

namespace TalteVan.Clients.Wpf.Controls
{
    /// <summary>
    /// Context menu item that resets all chart axes to auto scaling.
    /// </summary>
    public class ZoomToAllContextMenuItem : MenuItem
    {
        /// <summary>
        /// Gets a context menu item that zooms the chart to show all data.
        /// </summary>
        /// <returns>Menu item.</returns>
        public static MenuItem GetZoomToAllContextMenuItem()
        {
            //create the result control
            var result = new MenuItem { Header = Lang.Charting_ZoomToAll };

            //hookup event
            result.Click += (sender, args) =>
            {
                // DataContext must be either a MovingBoatShipTrackModel, whose ChartModel is used,
                // or a ChartModel. A null DataContext does nothing, and any other type fails the
                // cast.
                var shipTrackModel = result.DataContext as MovingBoatShipTrackModel;
                var chart = shipTrackModel?.ChartModel ?? (ChartModel)result.DataContext;

                if (chart == null)
                    return;

                // All axes return to auto scaling, so the full data range is shown.
                chart.SetAllAxesAutoScaled(true);
            };

            return result;
        }
    }
}
