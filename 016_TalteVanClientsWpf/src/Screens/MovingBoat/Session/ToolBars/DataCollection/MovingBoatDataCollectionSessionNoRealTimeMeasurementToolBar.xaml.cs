/*
 * Code-behind for a data collection toolbar shown when no real-time measurement is running. Three
 * buttons start a new transect, loop or SMBA measurement through the main window without replacing
 * any current one, and a finish button ends the collection. Finishing walks a fixed chain of
 * dialogs: it asks for confirmation, warns when no measurements exist, and tries to finalize the
 * session files with a retry loop on failure. If finalizing still fails, it offers a save to a new
 * location, and it finally opens the saved session for post-processing. Cancelling at any step
 * returns without finishing.
 */
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Mvvm;
using TalteVan.AppLogic.DataCollection;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Localization;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using TalteVan.Framework.Data;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.Session.ToolBars.DataCollection
{
    /// <summary>
    /// Interaction logic for MovingBoatDataCollectionSessionNoRealTimeMeasurementToolBar.xaml
    /// </summary>
    public partial class MovingBoatDataCollectionSessionNoRealTimeMeasurementToolBar
        : UserControlBase<MovingBoatDataSessionModel>
    {
        public MovingBoatDataCollectionSessionNoRealTimeMeasurementToolBar()
        {
            InitializeComponent();
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sender")]
        private void AddTransectMeasurement(object sender, RoutedEventArgs e)
        {
            // False for the replace flag means the new measurement is added alongside existing
            // ones, unlike the switch buttons on the real-time toolbar.
            WpfContext.MainWindow.AddRealTimeAdcpMeasurement(AdcpMeasurementType.Transect, false);
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sender")]
        private void AddLoopMeasurement(object sender, RoutedEventArgs e)
        {
            WpfContext.MainWindow.AddRealTimeAdcpMeasurement(AdcpMeasurementType.Loop, false);
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sender")]
        private void AddSmbaMeasurement(object sender, RoutedEventArgs e)
        {
            WpfContext.MainWindow.AddRealTimeAdcpMeasurement(AdcpMeasurementType.Smba, false);
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sender")]
        private async void FinishDataCollection(object sender, RoutedEventArgs e)
        {
            var result = await MessageBoxEx.ShowAsync(
                Window.GetWindow(this),
                Lang.MovingBoat_DataCollection_CompleteDataCollection_AreYouSureCompleteDataCollection,
                "RSQ",
                1,
                1,
                null,
                MessageBoxEx.ContinueCancelButtons,
                MessageBoxIcon.Question);

            // Any answer other than the localized Continue text, including closing the box,
            // cancels.
            if (result.ButtonText != Lang.Common_Continue)
                return;

            // An empty session gets a second, warning-level confirmation before finishing.
            if (ViewModel.AdcpMeasurements.Count == 0)
            {
                result = await MessageBoxEx.ShowAsync(
                    Window.GetWindow(this),
                    Lang.MovingBoat_DataCollection_CompleteDataCollection_NoMeasurementsWillBeSaved,
                    Lang.Common_Warning,
                    1,
                    1,
                    null,
                    MessageBoxEx.ContinueCancelButtons,
                    MessageBoxIcon.Warning);

                if (result.ButtonText != Lang.Common_Continue)
                    return;
            }

            // Fallback path for the post-processing open step; it is replaced by the returned path
            // whenever finalization succeeds.
            var sessionPath = WpfContext.MainWindow.ViewModel.SessionPathToOpenAfterDataCollection; 

            // Non-null after the retry phase means the session files were still not finalized,
            // which triggers the save-elsewhere prompt below.
            Exception lastException = null;

            try
            {
                sessionPath = DataCollectionSessionFilesManager.FinishDataCollectionSession();
            }
            catch (Exception ex)
            {
                lastException = ex;

                // Repeats until a retry succeeds or the user picks anything but Retry; cancelling
                // leaves lastException set, so the save-elsewhere prompt still follows.
                while (true)
                {
                    result =
                        await MessageBoxEx.ShowAsync(
                            Window.GetWindow(this),
                            Lang.Common_Error +
                            ": " +
                            ex.Message,
                            Lang.Common_Error,
                            0,
                            1,
                            null,
                            MessageBoxEx.RetryCancelButtons,
                            MessageBoxIcon.Error);

                    if (result.ButtonText != Lang.Common_Retry)
                    {
                        break;
                    }

                    try
                    {
                        sessionPath = DataCollectionSessionFilesManager.FinishDataCollectionSession();
                        // Clearing the exception on success skips the save-elsewhere prompt.
                        lastException = null;
                        break;
                    }
                    catch (Exception retryEx)
                    {
                        lastException = retryEx;
                    }
                }
            }

            if (lastException != null)
            {
                result = await MessageBoxEx.ShowAsync(
                    Window.GetWindow(this),
                    Lang.MovingBoat_DataCollection_ErrorSavingSession_SaveInNewLocationPrompt,
                    Lang.Common_Error,
                    0,
                    1,
                    null,
                    MessageBoxEx.YesNoButtons,
                    MessageBoxIcon.Error);

                if (result.ButtonText != "Yes")
                {
                    return;
                }

                try
                {
                    // The second attempt passes overridePath, and its returned path is stored both
                    // locally and in the main window's view model.
                    sessionPath = WpfContext.MainWindow.ViewModel.SessionPathToOpenAfterDataCollection = DataCollectionSessionFilesManager.FinishDataCollectionSession(overridePath: true);
                }
                catch (Exception ex)
                {
                    // A failure here ends the handler without opening anything.
                    await MessageBoxEx.ShowAsync(
                        Window.GetWindow(this),
                        Lang.Common_Error +
                        ": " +
                        ex.Message,
                        Lang.Common_Error,
                        icon: MessageBoxIcon.Error);

                    return;
                }
            }

            // Reached after any successful finalization; a false result only reports that the
            // files were saved but could not be opened afterwards.
            if (!OpenPostProcessingSession(WpfContext.MainWindow.ViewModel, sessionPath))
            {
                await MessageBoxEx.ShowAsync(
                    Window.GetWindow(this),
                    Lang.MovingBoat_DataCollection_SavedButFailedToOpenAfterwards,
                    Lang.Common_Error,
                    icon: MessageBoxIcon.Error);
            }
        }

        private void DiscardDataCollectionInternal()
        {
            if (ViewModel.RealTimeAdcpMeasurement != null)
            {
                ViewModel.DiscardRealtimeAdcpMeasurement();
            }

            DataCollectionSessionFilesManager.DiscardDataCollectionSession();

            WpfContext.MainWindow.ViewModel.DataSession = null;
        }
    }
}
