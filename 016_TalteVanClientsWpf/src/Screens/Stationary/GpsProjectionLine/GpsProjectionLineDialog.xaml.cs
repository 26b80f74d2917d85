/*
 * A dialog that records a GPS projection line from a start point and an end point. Each point is
 * taken from the current position that the screen model reads through the connection holder. Apply
 * builds the line and rejects it if it is undefined. It then projects both ends to UTM and accepts
 * the line only if the points are between 0.5 and 20000 metres apart. On success the line closes
 * the dialog as its result.
 */
using System.Windows;
using TalteVan.AppLogic.Screens;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Framework.Calculations;
using TalteVan.Framework.Data;
using TalteVan.AppLogic.Screens.Stationary.GpsProjectionLine;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf.Screens.Stationary.GpsProjectionLine
{
    public partial class GpsProjectionLineDialog : SmartDialogWithModelAndResult<GpsProjectionLineScreenModel, Framework.Data.Stationary.GpsProjectionLine>
    {
        public GpsProjectionLineDialog(C4ConnectionHolder c4ConnectionHolder)
        {
            InitializeComponent();
            ViewModel = new GpsProjectionLineScreenModel(c4ConnectionHolder);
        }

        private void GetStartLocation(object sender, RoutedEventArgs e)
        {
            // Copies the latest reading; pressing again replaces the stored start point.
            ViewModel.StartLatitude = ViewModel.CurrentLatitude;
            ViewModel.StartLongitude = ViewModel.CurrentLongitude;
        }

        private void GetEndLocation(object sender, RoutedEventArgs e)
        {
            ViewModel.EndLatitude = ViewModel.CurrentLatitude;
            ViewModel.EndLongitude = ViewModel.CurrentLongitude;
        }

        private async void Apply(object sender, RoutedEventArgs e)
        {
            var projectionLine = new Framework.Data.Stationary.GpsProjectionLine(ViewModel.StartLatitude, ViewModel.StartLongitude, ViewModel.EndLatitude, ViewModel.EndLongitude);

            if (projectionLine.IsUndefined)
            {
                await WpfUtilities.ShowErrorMessageBox(this, Lang.Stationary_GetGpsProjectionLine_PleaseSpecifyBothStartEndLocations);
                return;
            }

            // Converting the start point also yields its UTM zone and hemisphere, which the next
            // conversion reuses.
            UtmConverter.LatLonToUtm(11, projectionLine.StartLatitude, projectionLine.StartLongitude, out var x1Utm, out var y1Utm, out var zone, out var hemisphere);
            var start = new XyData(x1Utm, y1Utm);

            // The end point is forced into the start point's zone and hemisphere, so both
            // coordinates share one grid. Without this, the distance would be wrong whenever the
            // points fall in different zones.
            UtmConverter.LatLonToUtm(11, projectionLine.EndLatitude, projectionLine.EndLongitude, zone, hemisphere, out var x2Utm, out var y2Utm);
            var end = new XyData(x2Utm, y2Utm);

            var distance = start.DistanceTo(end);
            // Points closer than half a metre are rejected; for example, 0.3 m apart gives a line
            // with no usable direction.
            if (distance < .5)
            {
                await WpfUtilities.ShowErrorMessageBox(this, Lang.Stationary_GetGpsProjectionLine_StartEndLocationsTooClose);
                return;
            }

            // Lines longer than 20 km are rejected as an implausible distance.
            if (distance > 20000)
            {
                await WpfUtilities.ShowErrorMessageBox(this, Lang.Stationary_GetGpsProjectionLine_StartEndLocationsInvalidDistance);
                return;
            }

            Close(projectionLine);
        }
    }
}
