/*
 * Code-behind for the post-processing toolbar. Save, save-as and close forward to the main window,
 * properties opens a dialog on the current session model, and delete uses the shared editing
 * utilities. Importing measurements from another session is the involved path, and it is refused
 * while a real-time measurement is active. Otherwise the user picks either one packed moving-boat
 * session file or, with Shift held, several .riv/.rivr files. The session is loaded on a worker
 * thread, the measurements to take are chosen, and they are copied into the current session under
 * a UI-blocking busy status. Any exception in the import is shown in a message box.
 */
using Microsoft.Win32;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Screens.MovingBoat.DataEditing;
using TalteVan.Clients.Wpf.Screens.Shared.DataSessionProperties;
using TalteVan.Clients.Wpf.Screens.Shared.ImportMeasurements;
using TalteVan.Clients.Wpf.Mvvm;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Localization;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using TalteVan.Framework.Data.SessionStorage;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.Session.ToolBars.PostProcessing
{
    /// <summary>
    /// Interaction logic for MovingBoatPostProcessingSessionToolBar.xaml
    /// </summary>
    public partial class MovingBoatPostProcessingSessionToolBar
        : UserControlBase<MovingBoatDataSessionModel>
    {
        public MovingBoatPostProcessingSessionToolBar()
        {
            InitializeComponent();
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sender")]
        private async void SessionSave(object sender, RoutedEventArgs e)
        {
            // The main window performs the save; this handler only awaits it.
            await WpfContext.MainWindow.SessionSave();
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sender")]
        private async void SessionSaveAs(object sender, RoutedEventArgs e)
        {
            await WpfContext.MainWindow.SessionSaveAs();
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sender")]
        private async void SessionClose(object sender, RoutedEventArgs e)
        {
            await WpfContext.MainWindow.SessionClose();
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sender")]
        private async void SessionProperties(object sender, RoutedEventArgs e)
        {
            var propertiesDialog = new DataSessionPropertiesDialog(ViewModel);

            await propertiesDialog.ShowAsync(Window.GetWindow(this));
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sender")]
        private async void ImportMeasurementsFromAnotherSession(object sender, RoutedEventArgs e)
        {
            // Import is refused with an error message while a real-time measurement is active, and
            // nothing else happens.
            if (ViewModel.RealTimeAdcpMeasurement != null)
            {
                await MessageBoxEx.ShowAsync(
                    Window.GetWindow(this),
                    Lang.Common_DataCollection_PleaseFinishActiveRealTimeMeasurement,
                    Lang.Common_Error,
                    icon: MessageBoxIcon.Error);

                return;
            }

            // Holding either Shift key when clicking switches to multi-file import of .riv and
            // .rivr files; otherwise a single packed session file is chosen, with the extension
            // taken from DataCollectionProcess.MovingBoat.
            var openOldRiverSurveyorFiles = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

            var dialog = new OpenFileDialog
            {
                Filter = (openOldRiverSurveyorFiles
                    ? "RS M9/S5  " + Lang.Common_Files + "|*.riv;*.rivr"
                    : DataCollectionProcess.MovingBoat.Translate() + "  " + Lang.Common_Files + "|*" + 
                      DataCollectionProcess.MovingBoat.GetPackedFileExtension()),
                Multiselect = openOldRiverSurveyorFiles
            };

            var result = dialog.ShowDialog(Window.GetWindow(this));

            // ShowDialog returns a nullable bool; both false and null mean the user cancelled.
            if (result != true)
                return;

            try
            {
                // Importing the open session from its own file is rejected by comparing full
                // paths; the IOException falls to the catch below and is shown as a normal error.
                if (!openOldRiverSurveyorFiles && Path.GetFullPath(dialog.FileName)
                    .Equals(Path.GetFullPath(ViewModel.RawSession.SessionPath)))
                {
                    throw new IOException(Lang.SharedEditing_ImportMeasurementsFromAnotherSession_CannotImportFromActiveSession);
                }

                MovingBoatDataSession session = null;

                if (openOldRiverSurveyorFiles)
                {
                    // Only the multi-file read shows the busy status; the finally below must
                    // mirror this condition so Start and Finish stay paired.
                    WpfContext.MainWindow.ViewModel.BusyStatus.StartUIBlockingOperation(Lang.Common_ReadingData);
                }

                try
                {
                    // Loading runs on a thread-pool thread so the UI stays responsive; session is
                    // assigned inside the lambda and read after the await.
                    await Task.Run(() =>
                    {
                        if (openOldRiverSurveyorFiles)
                        {
                            session = MovingBoatDataSession.CreateFromOldRiverSurveyorFiles(dialog.FileNames);
                        }
                        else
                        {
                            session = MovingBoatDataSession.OpenPostProcessingSession(dialog.FileName);
                        }
                    });
                }
                finally
                {
                    if (openOldRiverSurveyorFiles)
                    {
                        WpfContext.MainWindow.ViewModel.BusyStatus.FinishUIBlockingOperation();
                    }
                }

                var measurements = session.ListAdcpMeasurements();

                // Default selection is every measurement, which is what the Shift path imports
                // without asking.
                var selectedMeasurements = measurements
                    .Select(m => m.MeasurementId)
                    .ToArray();

                if (!openOldRiverSurveyorFiles)
                {
                    var importDialog = new ImportMeasurementsDialog(session);

                    var importResult = await importDialog.ShowAsync(Window.GetWindow(this));

                    // A null result means the import dialog was cancelled.
                    if (importResult == null)
                        return;

                    // The dialog returns display names, and each is mapped back to the ID of the
                    // first measurement with that name; a name with no match makes First throw,
                    // which the outer catch reports.
                    selectedMeasurements = importResult.SelectedMeasurements
                        .Select(n => measurements.First(m => m.DisplayName == n).MeasurementId)
                        .ToArray();
                }

                WpfContext.MainWindow.ViewModel.BusyStatus.StartUIBlockingOperation(Lang.Common_ReadingData);

                try
                {
                    // Copying runs on the UI thread inside the busy status, and the finally clears
                    // the status even when the copy throws.
                    ViewModel.CopyAdcpMeasurementsFromAnotherSession(session, selectedMeasurements);
                }
                finally
                {
                    WpfContext.MainWindow.ViewModel.BusyStatus.FinishUIBlockingOperation();
                }
            }
            catch (Exception ex)
            {
                await MessageBoxEx.ShowAsync(
                    Window.GetWindow(this),
                    Lang.Common_Error +
                    ": " +
                    ex.Message,
                    "RSQ",
                    icon: MessageBoxIcon.CustomOrNone);
            }
        }

        private void DeleteSelectedMeasurement(object sender, RoutedEventArgs e)
        {
            MovingBoatDataEditingUtilities.DeleteSelectedMeasurement(ViewModel, Window.GetWindow(this));
        }
    }
}
