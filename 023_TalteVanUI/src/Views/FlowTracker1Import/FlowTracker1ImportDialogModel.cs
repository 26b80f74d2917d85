/*
 * View model for FlowTracker1 import. It holds the engine choice, the overwrite option, the UTC
 * offset and a log of messages. ProcessFolder walks a folder tree on a thread pool task, calling
 * ProcessFile for each .wad file. Errors that GlobalUtilities.IsCommonException accepts are logged
 * and the walk goes on; any other error is rethrown. Log updates and the final IsRunning reset are
 * marshalled to the UI dispatcher. Dispose only raises a flag that the walk polls between items.
 */
using TalteVan.UI.Mvvm;
using TalteVan.Globals;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using TalteVan.Localization;

namespace TalteVan.UI.Views.FlowTracker1Import
{
    public partial class FlowTracker1ImportDialogModel : ModelBase, IDisposable
    {
        #region Fields

        private bool _isRunning;
        private bool _useFlowTracker2Engine;
        private bool _useFlowTracker1Engine;
        private bool _overwriteExistingFiles;
        private double _utcOffsetHours;
        /// <summary>
        /// Snapshot of the machine's own offset, kept separate from UtcOffsetHours, which can be
        /// changed through its setter.
        /// </summary>
        private double _utcOffsetHoursForComputer;
        private bool _isDisposed;

        #endregion

        #region Constructor

        public FlowTracker1ImportDialogModel()
        {
            _useFlowTracker2Engine = false;
            _useFlowTracker1Engine = false;
            _overwriteExistingFiles = false;
            var zone = System.TimeZone.CurrentTimeZone;
            var currentTime = DateTime.Now;
            // The offset is taken for the current moment, so it includes any daylight saving in
            // effect now. TotalHours keeps fractions: a zone at UTC+5:30 gives 5.5.
            _utcOffsetHours = zone.GetUtcOffset(currentTime).TotalHours;
            _utcOffsetHoursForComputer = _utcOffsetHours;
            this.IsRunning = true;
            this.Log = new ObservableCollection<string>();
        }

        #endregion

        #region Public Methods

        public double UtcOffsetHours
        {
            get
            {
                return _utcOffsetHours;
            }
            set
            {
                SetProperty(ref _utcOffsetHours, value);
            }
        }

        public bool UseFlowTracker2Engine
        {
            get
            {
                return _useFlowTracker2Engine;
            }
            set
            {
                SetProperty(ref _useFlowTracker2Engine, value);
            }
        }

        public bool UseFlowTracker1Engine
        {
            get
            {
                return _useFlowTracker1Engine;
            }
            set
            {
                SetProperty(ref _useFlowTracker1Engine, value);
            }
        }

        public bool OverwriteExistingFiles
        {
            get
            {
                return _overwriteExistingFiles;
            }
            set
            {
                SetProperty(ref _overwriteExistingFiles, value);
            }
        }

        public void ProcessFolder(string folder)
        {
            this.IsRunning = true;
            // The task is not awaited, so ProcessFolder returns at once while the scan continues
            // in the background.
            Task.Run(() =>
            {
                try
                {
                    this.ProcessFolderWorker(folder);
                }
                catch (Exception ex)
                {
                    // Make sure exception is indeed an exception that we should be worried about
                    if (!GlobalUtilities.IsCommonException(ex))
                        throw;
                    AddLogEntry(folder + ": " + ex.Message);
                }
                finally
                {
                    // Runs on both success and failure, and is marshalled because IsRunning raises
                    // property change notifications.
                    AppContext.Dispatcher.Invoke(() => this.IsRunning = false);
                }
            });
        }

        /// <summary>
        /// Depth-first walk: all matching files in this folder come first, then each subfolder is
        /// walked recursively. A failure on one file or subfolder is logged with its path and the
        /// walk moves on.
        /// </summary>
        public void ProcessFolderWorker(string folder)
        {
            // A failure listing this folder propagates to the caller. For a subfolder, that caller
            // is the recursive call's catch block, which logs it under the subfolder's path.
            foreach (string path in Directory.GetFiles(folder, "*.wad"))
            {
                if (_isDisposed)
                {
                    break;
                }
                try
                {
                    ProcessFile(path);
                }
                catch (Exception ex)
                {
                    if (!GlobalUtilities.IsCommonException(ex))
                        throw;
                    AddLogEntry(path + ": " + ex.Message);
                }
            }

            foreach (string subFolder1 in Directory.GetDirectories(folder))
            {
                if (_isDisposed)
                {
                    break;
                }
                try
                {
                    ProcessFolderWorker(subFolder1);
                }
                catch (Exception ex)
                {
                    if (!GlobalUtilities.IsCommonException(ex))
                        throw;
                    AddLogEntry(subFolder1 + ": " + ex.Message);
                }
            }
            return;
        }

        private void AddLogEntry(string message)
        {
            // Invoke blocks the worker until the insert is done on the UI thread. Inserting at
            // index 0 keeps the newest entry first.
            AppContext.Dispatcher.Invoke(() => this.Log.Insert(0, message));
        }

        public ObservableCollection<string> Log
        {
            get;
            private set;
        } 

        public bool IsRunning
        {
            get
            {
                return _isRunning;
            }
            set
            {
                SetProperty(ref _isRunning, value);
            }
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            // Dispose can be called more than once, and it does nothing beyond setting the flag.
            if (_isDisposed)
                return;

            _isDisposed = true;
        }

        #endregion
    }
}
