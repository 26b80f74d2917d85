/*
 * Runs file downloads and recorder formatting over the device connection from button handlers.
 * Both operations run synchronously on the UI thread and call UiUtilities.DoEvents so that
 * progress updates and the Cancel button stay responsive. ReportProgressAndCheckAbort is the
 * status callback given to the connection. It turns per-file progress into an overall percentage
 * using the three byte-tracking fields, which Download must set before each DownloadFile call, and
 * it answers with IsCanceling. After downloads or a format finish, the UI switches to the system
 * configuration view and asks the connection to drop to 9600 baud.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talrarel.UI.Utilities;
using Talrarel.BusinessLogic.Devices;
using System.Windows;
using System.Windows.Input;
using Unity;
using Talrarel.Globals.Localization;

namespace Talrarel.UI.Views.DataDownload
{
    /// <summary>
    /// Interaction logic for DataDownloadView.xaml
    /// </summary>
    public sealed partial class DataDownloadView : ViewControlBase<DataDownloadViewModel>
    {
        /// <summary>
        /// Sum of BytesLeftToDownload for the whole batch, used as the denominator of overall
        /// progress; if it is 0, the double division gives NaN or infinity rather than throwing.
        /// </summary>
        private long _downloadingTotalBytes;
        /// <summary>
        /// Bytes from files already processed in this batch, counted whether the download succeeded
        /// or failed.
        /// </summary>
        private long _downloadingBytesDownloaded;
        /// <summary>
        /// File currently transferring, read by the progress callback to work out bytes done within
        /// that file.
        /// </summary>
        private DeviceFileInfo _downloadingCurrentFileInfo;

        public DataDownloadView()
        {
            InitializeComponent();
        }

        private void DownloadSelected(object sender, RoutedEventArgs e)
        {
            Download(ViewModel.Files.Where(f => f.IsSelected).ToList());
        }

        /// <summary>
        /// Downloads every listed file, whatever its selection state.
        /// </summary>
        private void DonloadAll(object sender, RoutedEventArgs e)
        {
            Download(ViewModel.Files.ToList());
        }

        /// <summary>
        /// A double-click behaves like Download Selected.
        /// </summary>
        private void DataGridDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Download(ViewModel.Files.Where(f => f.IsSelected).ToList());
        }

        private void FormatClicked(object sender, EventArgs e)
        {
            var mainWindow = ViewModel.Resolver.Resolve<MainWindow>();
            if (!mainWindow.CheckConnection()) return;

            // Formatting requires data collection to be stopped, and cancelling this prompt aborts
            // the format before any change is made.
            if (mainWindow.IsRunning())
            {
                if (MessageBoxResult.OK != MessageBox.Show(Window.GetWindow(this), Lang.SystemConfiguration_DataCollectionNeedsToBeStoppedBeforeContinuing, "TalteVan IQ: Intelligent Flow",
                                                           MessageBoxButton.OKCancel, MessageBoxImage.Question)) return;
                ViewModel.AppContext.StopDaq();
            }

            if (MessageBoxResult.OK != MessageBox.Show(Window.GetWindow(this), Lang.WarningMessage_FormatRecorder, Lang.Common_FormatRecorder,
                                                   MessageBoxButton.OKCancel, MessageBoxImage.Question)) return;

            ViewModel.IsCanceling = false;
            // The same callback lets the Cancel button abort the format through IsCanceling.
            OperationStatusHandler operationStatusHandler = new OperationStatusHandler(ReportProgressAndCheckAbort);

            // The nested finally blocks clear the busy message and then re-enable the ribbon, even
            // if FormatMemory throws.
            ViewModel.AppContext.IsRibbonDisabled = true;
            try
            {
                ViewModel.AppContext.SetBusy(Lang.BusyMessage_Formatting);
                try
                {
                    if (ViewModel.AppContext.Connection.FormatMemory(operationStatusHandler))
                    {
                        MessageBox.Show(Window.GetWindow(this), Lang.Common_Status_FinishedSuccessfully, Lang.Common_FormatRecorder,
                                                               MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        ViewModel.Resolver.Resolve<MainWindow>().OpenSystemConfigurationView();
                        // The connection description is refreshed only when the baud-rate change
                        // reports success.
                        if (ViewModel.AppContext.Connection.ChangeBaudRateTo9600())
                        {
                            ViewModel.AppContext.ChangeConnectionDescription();
                        }
                    }
                    else
                    {
                        MessageBox.Show(Window.GetWindow(this), operationStatusHandler.FirstReportedError, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
                finally
                {
                    ViewModel.AppContext.ClearBusy();
                }
            }
            finally
            {
                ViewModel.AppContext.IsRibbonDisabled = false;
            }
        }

        private void Download(List<FileModel> files)
        {
            var anyErrors = false;

            // Resets the cancel flag and progress so that a previous cancelled run does not stop
            // this one immediately.
            ViewModel.IsCanceling = false;
            ViewModel.OperationProgressPercentage = 0;
            ViewModel.IsBusy = true;
            ViewModel.AppContext.IsRibbonDisabled = true;
            try
            {
                ViewModel.DownloadingNumberOfFiles = files.Count;
                _downloadingTotalBytes = files.Sum(f => f.DeviceFileInfo.BytesLeftToDownload);
                _downloadingBytesDownloaded = 0;

                for (var i = 0; i < files.Count; i++)
                {
                    ViewModel.DownloadingCurrentFile = i + 1;
                    _downloadingCurrentFileInfo = files[i].DeviceFileInfo;
                    // Captured before the transfer so the batch tally adds the amount that was
                    // outstanding when this file started.
                    var originalBytesLeftToDownload = files[i].DeviceFileInfo.BytesLeftToDownload;
                    // Pumps pending UI messages so the updated file counter is painted before the
                    // blocking download.
                    UiUtilities.DoEvents();
                    OperationStatusHandler operationStatusHandler = new OperationStatusHandler(ReportProgressAndCheckAbort);
                    if (ViewModel.AppContext.Connection.DownloadFile(files[i].DeviceFileInfo, operationStatusHandler))
                    {
                        // Deselecting first updates HasSelection through the view model's
                        // ItemChanged handler before the row is removed.
                        files[i].IsSelected = false;
                        ViewModel.Files.Remove(files[i]);
                    }
                    else
                    {
                        // A failure caused by cancelling gets no error note and does not trigger
                        // the error message box.
                        if (!ViewModel.IsCanceling)
                        {
                            files[i].Notes = Lang.DataDownload_Error + " " + operationStatusHandler.FirstReportedError;
                            anyErrors = true;
                        }
                    }
                    // Counted even on failure so overall progress keeps moving forward across
                    // files.
                    _downloadingBytesDownloaded += originalBytesLeftToDownload;
                    UiUtilities.DoEvents();
                    // Cancellation is checked between files, so the remaining files in the batch
                    // are not attempted.
                    if (ViewModel.IsCanceling)
                    {
                        break;
                    }
                }
                // Set to 100 even when the loop stopped early on cancel.
                ViewModel.OperationProgressPercentage = 100;
            }
            finally
            {
                ViewModel.IsBusy = false;
                ViewModel.AppContext.IsRibbonDisabled = false;
            }
            UiUtilities.DoEvents();
            if (anyErrors)
            {
                MessageBox.Show(Window.GetWindow(this), Lang.DataDownload_Errorsoccured, "TalteVan IQ: Intelligent Flow",
                                                       MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            // An empty list means every file has been downloaded, which is also the case when the
            // list was already empty.
            if (ViewModel.Files.Count == 0)
            {
                MessageBox.Show(Window.GetWindow(this), Lang.DataDownload_Success, "TalteVan IQ: Intelligent Flow",
                                                       MessageBoxButton.OK, MessageBoxImage.Asterisk);
                ViewModel.Resolver.Resolve<MainWindow>().OpenSystemConfigurationView();
                if (ViewModel.AppContext.Connection.ChangeBaudRateTo9600())
                {
                    ViewModel.AppContext.ChangeConnectionDescription();
                }
            }
        }

        /// <summary>
        /// Progress is 100·(completed + (reported/100 − already/size)·size)/total. With total 1000,
        /// completed 400, size 500, already 100 and 60% reported, that is 100·(400 + (0.6 −
        /// 0.2)·500)/1000 = 60%. Subtracting the already-downloaded fraction leaves only the bytes
        /// moved in this session.
        /// </summary>
        private bool ReportProgressAndCheckAbort(OperationStatusHandler operationStatusHandler, OperationStatusHandlerReportType reportType)
        {
            try
            {
                switch (reportType)
                {
                    case OperationStatusHandlerReportType.ReportProgress:
                        long bytesAlreadyDownloaded = 0;
                        // The default size of 1 avoids dividing by zero when no file is active, as
                        // during a format.
                        long deviceFileInfoSize = 1;
                        if (_downloadingCurrentFileInfo != null)
                        {
                            bytesAlreadyDownloaded = _downloadingCurrentFileInfo.BytesAlreadyDownloaded;
                            deviceFileInfoSize = _downloadingCurrentFileInfo.Size;
                        }
                        ViewModel.OperationProgressPercentage = 100 * (_downloadingBytesDownloaded + (operationStatusHandler.ReportedProgressPercent / 100.0 - bytesAlreadyDownloaded / (double)deviceFileInfoSize) * deviceFileInfoSize) / _downloadingTotalBytes;
                        break;
                }
                // Returns the cancel flag for every report type; only ReportProgress updates the
                // percentage.
                return ViewModel.IsCanceling;
            }
            finally
            {
                // Runs on every callback so the Cancel click can be processed while the operation
                // blocks.
                UiUtilities.DoEvents();
            }
        }

        private void Cancel(object sender, RoutedEventArgs e)
        {
            // Read by the next progress callback and by the download loop between files.
            ViewModel.IsCanceling = true;
        }

        public override bool TryCloseView()
        {
            // Refuses to close while busy, and the base check runs only when not busy.
            return !ViewModel.IsBusy && base.TryCloseView();
        }
    }
}
