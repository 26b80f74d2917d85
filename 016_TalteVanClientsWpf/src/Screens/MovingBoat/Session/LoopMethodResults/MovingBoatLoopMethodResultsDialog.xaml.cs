/*
 * Shows loop-method results for a moving-boat data session in a dialog whose model is built from
 * that session. For real-time sessions the model's LoopCorrectionRecommended flag is cleared at
 * construction. While the dialog is open, it listens to the model's property changes so that
 * choosing another loop file rebuilds the statistical parameters and warnings. The Close handler
 * removes that subscription before closing. The buttons either apply the moving-bed correction
 * through the model or record a transect measurement, advance the real-time step and close.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Globals;
using TalteVan.Clients.Wpf.Controls.SmartDialog;

using TalteVan.AppLogic.Screens.MovingBoat.DataSession.Chart;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.CommandProcessor;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.LoopMethodResults;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.Session.LoopMethodResults
{
    /// <summary>
    /// Interaction logic for MovingBoatLoopMethodResultsDialog.xaml
    /// </summary>
    public partial class MovingBoatLoopMethodResultsDialog : SmartDialogWithModel<MovingBoatLoopMethodResultsModel>
    {
        public MovingBoatLoopMethodResultsDialog(MovingBoatDataSessionModel dataSession, bool realTimeSession)
        {
            InitializeComponent();
            ViewModel = new MovingBoatLoopMethodResultsModel(dataSession);

            if (realTimeSession == true)
            {
                // This is set after the model is built, so it overrides whatever value the model's
                // constructor gave it.
                ViewModel.LoopCorrectionRecommended = false;
            }

            this.ViewModel.PropertyChanged += ViewModelPropertyChanged;
        }

        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            if (null == this.ViewModel)
            {
                return;
            }
            // The rebuild runs only when the reported property name passes the check against
            // SelectedLoopFileIndex, so other model changes leave the statistics as they are.
            if (GlobalUtilities.IsNullOrValue(eventArgs.PropertyName, nameof(this.ViewModel.SelectedLoopFileIndex)))
            {
                this.ViewModel.CreateLoopMethodStatisticalParametersAndWarnings();
            }
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            // This removes the handler added in the constructor before closing, so the model no
            // longer calls back into this dialog.
            this.ViewModel.PropertyChanged -= ViewModelPropertyChanged;

            this.Close();
        }

        private void ApplyCorrection(object sender, RoutedEventArgs e)
        {
            this.ViewModel?.UpdateMovingBedCorrectionParameters();
        }

        private void ContinueToStartEdge(object sender, RoutedEventArgs e)
        {
            // Adds a transect measurement and advances the real-time step, then closes through
            // the handler above so the subscription is removed.
            this.ViewModel.DataSession.AddRealTimeAdcpMeasurement(AdcpMeasurementType.Transect);
            MovingBoatAdcpMeasurementCommandProcessor.ProcessGoToNextRealtimeStepCommand(this.ViewModel.DataSession);
            Close(sender, e);
        }
    }
}
