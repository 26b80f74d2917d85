/*
 * Code-behind for the data collection toolbar's session-level buttons, which discard the whole
 * collection or delete the selected measurement. Discarding asks for confirmation only when
 * measurements exist. It then tears down in order: the active real-time measurement, the session
 * files, and finally the main window's reference to the session.
 */
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Screens.Shared.DataSessionProperties;
using TalteVan.Clients.Wpf.Mvvm;
using TalteVan.Framework.Data;
using TalteVan.Localization;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using TalteVan.AppLogic;
using TalteVan.AppLogic.DataCollection;
using TalteVan.Clients.Wpf.Screens.MovingBoat.DataEditing;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.Session.ToolBars.DataCollection
{
    /// <summary>
    /// Interaction logic for MovingBoatDataCollectionSessionToolBar.xaml
    /// </summary>
    public partial class MovingBoatDataCollectionSessionToolBar
        : UserControlBase<MovingBoatDataSessionModel>
    {
        public MovingBoatDataCollectionSessionToolBar()
        {
            InitializeComponent();
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sender")]
        private async void DiscardDataCollection(object sender, RoutedEventArgs e)
        {
            // An empty session is discarded without a prompt, since the all-data-lost warning
            // would not apply.
            if (ViewModel.AdcpMeasurements.Any())
            {
                var result = await MessageBoxEx.ShowAsync(
                    Window.GetWindow(this),
                    Lang.Common_AllDataWillBeLost,
                    Lang.Common_Warning,
                    1,
                    1,
                    null,
                    MessageBoxEx.ContinueCancelButtons,
                    MessageBoxIcon.Warning);

                if (result.ButtonText != Lang.Common_Continue)
                    return;
            }

            DiscardDataCollectionInternal();
        }

        private void DiscardDataCollectionInternal()
        {
            // The running measurement, if any, is discarded through the view model before the
            // session files are removed.
            if (ViewModel.RealTimeAdcpMeasurement != null)
            {
                ViewModel.DiscardRealtimeAdcpMeasurement();
            }

            DataCollectionSessionFilesManager.DiscardDataCollectionSession();

            // Clearing DataSession is the last step, after the files are gone, and detaches the
            // session from the main window.
            WpfContext.MainWindow.ViewModel.DataSession = null;
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sender")]
        private void DeleteSelectedMeasurement(object sender, RoutedEventArgs e)
        {
            // Deletion is delegated to the shared editing utilities, with this control's window as
            // owner.
            MovingBoatDataEditingUtilities.DeleteSelectedMeasurement(ViewModel, Window.GetWindow(this));
        }
    }
}
