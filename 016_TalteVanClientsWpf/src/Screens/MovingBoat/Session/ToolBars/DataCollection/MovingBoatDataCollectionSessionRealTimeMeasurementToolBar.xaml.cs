/*
 * Code-behind for the toolbar shown while a real-time measurement runs, where each button forwards
 * to the main window. Go and Cancel act on the active measurement. The two switch buttons start a
 * loop or SMBA measurement with replaceCurrentMeasurement set, so the new one takes the place of
 * the running one instead of being added next to it.
 */
using TalteVan.Clients.Wpf.Mvvm;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using TalteVan.Framework.Data.SessionStorage;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.Session.ToolBars.DataCollection
{
    /// <summary>
    /// Interaction logic for MovingBoatDataCollectionSessionRealTimeMeasurementToolBar.xaml
    /// </summary>
    public partial class MovingBoatDataCollectionSessionRealTimeMeasurementToolBar
        : UserControlBase<MovingBoatDataSessionModel>
    {
        public MovingBoatDataCollectionSessionRealTimeMeasurementToolBar()
        {
            InitializeComponent();
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sender")]
        private void ProcessGoCommand(object sender, RoutedEventArgs e)
        {
            // The main window owns the measurement state; this handler only passes the click on.
            WpfContext.MainWindow.ProcessGoCommand();
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sender")]
        private void CancelMeasurement(object sender, RoutedEventArgs e)
        {
            WpfContext.MainWindow.ProcessCancelMeasurement();
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sender")]
        private void SwitchToLoopMeasurement(object sender, RoutedEventArgs e)
        {
            WpfContext.MainWindow.AddRealTimeAdcpMeasurement(AdcpMeasurementType.Loop, replaceCurrentMeasurement: true);
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sender")]
        private void SwitchToSmbaMeasurement(object sender, RoutedEventArgs e)
        {
            WpfContext.MainWindow.AddRealTimeAdcpMeasurement(AdcpMeasurementType.Smba, replaceCurrentMeasurement: true);
        }
    }
}
