/*
 * Shows SMBA method results for a moving-boat data session in a dialog whose model is built from
 * that session. The constructor fills the moving-bed velocity chart's context menu and, for
 * real-time sessions, clears the correction recommendation. The button handlers apply the
 * correction through the model, close the dialog, or add a real-time measurement and advance the
 * session to its next step before closing.
 */
using System.Windows;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.CommandProcessor;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.SmbaMethodResults;
using TalteVan.Clients.Wpf.Controls;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Framework.Data.SessionStorage;
using Button = System.Windows.Controls.Button;
using ContextMenu = System.Windows.Controls.ContextMenu;
using Separator = System.Windows.Controls.Separator;
using Window = System.Windows.Window;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.Session.SmbaMethodResults
{
    /// <summary>
    /// Interaction logic for MovingBoatSmbaMethodResultsDialog.xaml
    /// </summary>
    public partial class MovingBoatSmbaMethodResultsDialog : SmartDialogWithModel<MovingBoatSmbaMethodResultsModel>
    {
        public MovingBoatSmbaMethodResultsDialog(MovingBoatDataSessionModel dataSession,
            bool realTimeSession)
        {
            InitializeComponent();

            //Create the model
            ViewModel = new MovingBoatSmbaMethodResultsModel(dataSession);

            // The chart menu gets a zoom-to-all item, a separator and a legend item, in that
            // order.
            _movingBedVelocityChartContextMenu.Items.Add(ZoomToAllContextMenuItem.GetZoomToAllContextMenuItem());
            _movingBedVelocityChartContextMenu.Items.Add(new Separator());
            _movingBedVelocityChartContextMenu.Items.Add(
                ChartContextMenuLegendItem.NewChartContextMenuLegendItem());

            // Set after the model is built, so the recommendation ends up false for real-time
            // sessions whatever the model computed.
            if (realTimeSession) ViewModel.SmbaCorrectionRecommended = false;
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ApplyCorrection(object sender, RoutedEventArgs e)
        {
            // Does nothing when no model is set; the dialog stays open after the correction is
            // applied.
            ViewModel?.UpdateMovingBedCorrectionParameters();
        }

        /// <summary>
        /// The two buttons differ only in the measurement type added (another SMBA station or the
        /// transect) before the session moves to the next real-time step. Both close the dialog afterwards.
        /// </summary>
        private void GoToNextStation(object sender, RoutedEventArgs e)
        {
            ViewModel.DataSession.AddRealTimeAdcpMeasurement(AdcpMeasurementType.Smba);
            MovingBoatAdcpMeasurementCommandProcessor.ProcessGoToNextRealtimeStepCommand(ViewModel.DataSession);
            Close();
        }

        private void ContinueToStartEdge(object sender, RoutedEventArgs e)
        {
            ViewModel.DataSession.AddRealTimeAdcpMeasurement(AdcpMeasurementType.Transect);
            MovingBoatAdcpMeasurementCommandProcessor.ProcessGoToNextRealtimeStepCommand(ViewModel.DataSession);
            Close();
        }
        
    }
}
