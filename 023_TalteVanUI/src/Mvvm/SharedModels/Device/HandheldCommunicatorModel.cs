/*
 * Wraps a handheld communicator for the UI. It mirrors the device status into a bindable property
 * on the dispatcher thread and runs device commands on a background thread, one at a time, using a
 * busy flag that is checked and set on the UI thread. Single commands go through
 * ProcessCommandAsync. Directory listing, download and upload go through
 * ProcessComplexCommandInternal, which loops over chunk commands, retries each one up to three
 * times and checks a cancellation flag before each chunk. Any change of the busy flag clears a
 * pending cancellation request, so a request made while idle is dropped when the next task starts.
 */
using TalteVan.Framework.Communication.Handheld;
using TalteVan.Framework.Communication.Handheld.Commands;
using TalteVan.Framework.Communication.Handheld.Commands.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TalteVan.UI.Mvvm.SharedModels.Device
{
    public sealed class HandheldCommunicatorModel : ModelBase, IDisposable
    {
        private readonly HandheldCommunicator _handheldCommunicator;
        /// <summary>
        /// Read and written only after Dispatcher.VerifyAccess, so the check and the set that stop
        /// overlapping commands happen on one thread.
        /// </summary>
        private bool _isBusyProcessingCommand;
        /// <summary>
        /// Set by RequestTaskCancellation and read by the chunk loops before each chunk, which then
        /// throw TaskCanceledException.
        /// </summary>
        private bool _cancelTaskRequested;
        private bool _isDisposed;

        private DeviceStatus _deviceStatus = DeviceStatus.None;
        public DeviceStatus DeviceStatus
        {
            get { return _deviceStatus; }
            set { SetProperty(ref _deviceStatus, value); }
        }

        public HandheldCommunicatorModel(HandheldCommunicator handheldCommunicator)
        {
            // In design mode nothing is stored or subscribed to, and DeviceStatus stays None.
            if (UIConstants.IsInDesignMode)
                return;

            _handheldCommunicator = handheldCommunicator;
            // The handler re-reads the status and assigns it through the dispatcher, so the change
            // notification is raised on the UI thread whatever thread raises the event.
            _handheldCommunicator.DeviceStatusChanged += (s, e) => AppContext.Dispatcher.Invoke(() => DeviceStatus = _handheldCommunicator.DeviceStatus);
            // The event fires only on a change, so the status the communicator already has is
            // taken here.
            _deviceStatus = _handheldCommunicator.DeviceStatus;
        }

        #region General

        /// <summary>
        /// Returns interWin device connection info as of when this class instance was constructed
        /// </summary>
        public InfoCommandResult GetConnectionTimeDeviceInfo()
        {
            return _handheldCommunicator.DeviceInfo;
        }

        public bool IsBusyProcessingCommand
        {
            get { return _isBusyProcessingCommand; }
            private set
            {
                // SetProperty reports whether the value changed, so the cancellation request is
                // cleared both when a task starts (false to true) and when it ends (true to
                // false).
                bool changed = SetProperty(ref _isBusyProcessingCommand, value);
                if (changed)
                    _cancelTaskRequested = false;
            }
        }

        public void RequestTaskCancellation()
        {
            _cancelTaskRequested = true;
        }


        /// <summary>
        /// Processes a command on a background thread with a timeout
        /// </summary>
        /// <returns>True, if command was successful, false otherwise</returns>
        public async Task<bool> ProcessCommandAsync(CommandBase command)
        {
            // VerifyAccess throws off the dispatcher thread, which keeps the following check and
            // set on one thread.
            AppContext.Dispatcher.VerifyAccess(); // access 'IsBusyProcessingCommand' on UI thread
            if (IsBusyProcessingCommand)
                throw new InvalidOperationException("Busy processing another command");

            IsBusyProcessingCommand = true;
            try
            {
                // The await resumes on the calling UI context, so the finally block resets the
                // busy flag there even if ProcessCommand throws.
                return await Task.Run(() =>
                {
                    _handheldCommunicator.ProcessCommand(command);
                    return command.CompletedSuccessfully;
                });
            }
            finally
            {
                IsBusyProcessingCommand = false;
            }
        }

        /// <summary>
        /// Processes a complex command on a background thread with a timeout. A complex command is one which can be decomposed
        /// into multiple simpler commands
        /// </summary>
        private async Task ProcessComplexCommandInternal(Action complexCommand)
        {
            // Adapts an Action to the generic overload with a dummy null result, so both overloads
            // share the same busy and cancellation handling.
            await ProcessComplexCommandInternal<object>(() =>
            {
                complexCommand();
                return null;
            });
        }

        /// <summary>
        /// Processes a complex command on a background thread with a timeout. A complex command is one which can be decomposed
        /// into multiple simpler commands
        /// </summary>
        private async Task<T> ProcessComplexCommandInternal<T>(Func<T> complexCommand)
        {
            AppContext.Dispatcher.VerifyAccess(); // access 'IsBusyProcessingCommand' on UI thread
            if (IsBusyProcessingCommand)
                throw new InvalidOperationException("Busy processing another command");

            IsBusyProcessingCommand = true;
            try
            {
                // Exceptions thrown inside the work, such as TaskCanceledException or IOException,
                // reach the caller through this await after the finally block has cleared the busy
                // flag.
                return await Task.Run(complexCommand);
            }
            finally
            {
                IsBusyProcessingCommand = false;
            }
        }

        /// <summary>
        /// Initiates a dir command on a background thread to recursively enumerate a folder's items
        /// </summary>
        public async Task<DeviceFolderItemInfo[]> Dir(string path, ProgressReportCallback<ICollection<DeviceFolderItemInfo>> progressCallback = null)
        {
            // The cast selects the Func overload, so the listing is returned instead of being
            // treated as an Action.
            return await ProcessComplexCommandInternal((Func<DeviceFolderItemInfo[]>)(() =>
            {
                progressCallback.ReportProgress(0, null, Enumerable.Empty<DeviceFolderItemInfo>().ToList());

                var items = new List<DeviceFolderItemInfo>();
                int startIndex = 0;
                DirCommand command;
                do
                {
                    if (_cancelTaskRequested)
                        throw new TaskCanceledException();

                    command = new DirCommand(path, startIndex, 10);
                    if (!ProcessCommandWithRetryInternal(command))
                        throw new IOException(command.Error);

                    items.AddRange(command.ResultFiles);
                    // Example: with 25 files and responses of 10, 10 and 5, startIndex becomes 10,
                    // 20 and 25, progress reads 40, 80 and 100, and the loop stops at 25. With a
                    // total of 0, one command runs, progress reports 100 and the loop exits.
                    startIndex += (int)command.ResultNumberFilesReturned;
                    progressCallback.ReportProgress(
                        command.ResultTotalFilesInFolder == 0 ? 100d : (100d * startIndex) / (command.ResultTotalFilesInFolder),
                        UserInterfaceTaskManager.FormatProcessedItemsOfTotalText(startIndex, (int)command.ResultTotalFilesInFolder),
                        command.ResultFiles);
                }
                while (startIndex < command.ResultTotalFilesInFolder);

                Thread.Sleep(200); // give time for progress bar to finish
                return items.ToArray();
            }));
        }

        /// <summary>
        /// The same command object is reprocessed on each attempt. Success is judged by
        /// CompletedSuccessfully after each call, so a caller that gets false reads Error from the
        /// last attempt.
        /// </summary>
        private bool ProcessCommandWithRetryInternal(CommandBase command)
        {
            const int maxAttempts = 3;
            for (int attempt = 0; attempt < maxAttempts; attempt++)
            {
                _handheldCommunicator.ProcessCommand(command);
                if (command.CompletedSuccessfully)
                    return true; // successful, bail out
            }
            return false;
        }
        #endregion

        #region Device Operations
        /// <summary>
        /// Downloads file from device in chunks
        /// </summary>
        public async Task<byte[]> GetFile(string filePath, ProgressReportCallback<int> progressCallback = null)
        {
            return await ProcessComplexCommandInternal(() =>
            {
                progressCallback.ReportProgress(0, null, 0);

                var stream = new MemoryStream();
                int startIndex = 0;
                GetCommand command;
                do
                {
                    if (_cancelTaskRequested)
                        throw new TaskCanceledException();

                    command = new GetCommand(filePath, startIndex);
                    if (!ProcessCommandWithRetryInternal(command))
                        throw new IOException(command.Error);

                    // Only ResultSectionLength bytes of ResultData are copied, and startIndex
                    // advances by the same amount to give the offset of the next request.
                    stream.Write(command.ResultData, 0, command.ResultSectionLength);
                    startIndex += command.ResultSectionLength;
                    // Example: a 1000-byte file returned as 400, 400 and 200 bytes reports 40, 80
                    // and 100. A zero-size file sends one command, reports 100 and returns an
                    // empty array.
                    progressCallback.ReportProgress(
                        command.ResultFileSize == 0 ? 100d : (100d * startIndex) / command.ResultFileSize,
                        null,
                        startIndex);
                }
                while (startIndex < command.ResultFileSize);

                progressCallback.ReportProgress(100, null, startIndex);
                return stream.ToArray();
            });
        }

        /// <summary>
        /// Uploads file to device in chunks of at most 11750 bytes, reduced according to the file path length
        /// </summary>
        public async Task PutFile(string filePath, byte[] fileData, ProgressReportCallback progressCallback = null)
        {
            await ProcessComplexCommandInternal(() =>
            {
                progressCallback.ReportProgress(0, null);

                int startIndex = 0;

                const int chunkSize = 11750;
                int filePathLength = filePath.Length;
                // Example: a 20-character path gives 11750 - 20 * 7 = 11610 bytes per chunk.
                int chunkSizeReduced = chunkSize - filePathLength * 7;

                // With empty fileData the loop never runs, no command is sent, and progress goes
                // straight from 0 to 100.
                while (startIndex < fileData.Length)
                {
                    // if cancellation requested, then bail out
                    if (_cancelTaskRequested)
                        throw new TaskCanceledException();

                    // Example: 25000 bytes with chunks of 11610 are sent as 11610, 11610 and 1780
                    // bytes, the last one limited by the remaining length.
                    int requestSize = Math.Min(chunkSizeReduced, fileData.Length - startIndex);
                    byte[] dataChunk = fileData.Skip(startIndex).Take(requestSize).ToArray();
                    var command = new PutCommand(filePath, (int)startIndex, fileData.Length, dataChunk);
                    if (!ProcessCommandWithRetryInternal(command))
                        throw new IOException(command.Error);

                    startIndex += requestSize;
                    progressCallback.ReportProgress(
                        (100d * startIndex) / fileData.Length,
                        null);

                    // Only the response to the final chunk must report ResultDone; earlier
                    // responses are not checked.
                    if (startIndex >= fileData.Length && !command.ResultDone)
                        throw new IOException("Unexpected response");
                }
                progressCallback.ReportProgress(100, null);
            });
        }
        #endregion
        public void Dispose()
        {
            // A second call returns here, so the communicator is disposed only once.
            if (_isDisposed) return;
            _isDisposed = true;

            _handheldCommunicator.Dispose();
        }
    }
}
