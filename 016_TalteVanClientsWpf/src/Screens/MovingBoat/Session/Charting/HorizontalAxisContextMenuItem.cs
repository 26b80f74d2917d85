/*
 * Builds the horizontal-axis context-menu entry with two sub-items, sample number and track
 * distance. Each sub-item's click sets the flag on the chart holder's shared display data, and the
 * check marks show that flag as it stood when the menu was built.
 */
using System.Windows;
using System.Windows.Controls;
using TalteVan.AppLogic;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.Chart;
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.Session.Charting
{
    public static class HorizontalAxisContextMenuItem
    {
        public static MenuItem GetHorizontalAxisContextMenuItem(MovingBoatChartHolderModel chartHolder)
        {
            var m = new MenuItem { Header = Lang.Charting_HorizontalAxis };


            var sample = new MenuItem { Header = Lang.Common_SampleNumber, IsCheckable = false };
            // IsCheckable is false, so a click does not toggle this mark; only the flag read here
            // decides which item shows checked.
            sample.IsChecked = !chartHolder.ChartsDisplayData.UseTrackDistanceForHorizontalAxis;
            sample.Click += (sender, e) =>
            {
                chartHolder.ChartsDisplayData.UseTrackDistanceForHorizontalAxis = false;

            };
            m.Items.Add(sample);


            var td = new MenuItem { Header = Lang.Parameters_Summary_TrackDistance, IsCheckable = false };
            td.IsChecked = chartHolder.ChartsDisplayData.UseTrackDistanceForHorizontalAxis;
            td.Click += (sender, e) =>
            {

                chartHolder.ChartsDisplayData.UseTrackDistanceForHorizontalAxis = true;

            };
            m.Items.Add(td);

            return m;
        }
    }
}
