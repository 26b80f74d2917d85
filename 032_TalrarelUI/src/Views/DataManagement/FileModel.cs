/*
 * Selection drives loading. Setting IsSelected to true starts a background task that reads the
 * samples and the needed fields, and its continuation, run on the UI thread, publishes the
 * results. Setting it to false cancels that task and clears the data at once. Each load has its
 * own CancellationTokenSource, and a result is kept only while that source is still the current
 * one, so a superseded load that finishes late is ignored. The folder is told of every selection
 * change.
 */
namespace Talrarel.UI.Views.DataManagement {
    using System;
    using Path = System.IO.Path;
    using IOException = System.IO.IOException;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using Components3;
    using Talrarel.BusinessLogic.Devices;
    using Talrarel.BusinessLogic.FileStorage;
    using Talrarel.Framework.UI;
    using Talrarel.Globals;

    /// <summary>
    /// One data file in the folder tree. Selecting it loads the file's samples and the values of
    /// the fields the table and charts need, in the background; unselecting drops them.
    /// </summary>
    public class FileModel : ModelBase
    {
        /// <summary>
        /// Passed as the buffer size when the file is opened for reading field values.
        /// </summary>
        private const uint ReadBufferSize = 0x200000;

        private bool _isSelected;
        private DeviceFileData _deviceFileData;
        /// <summary>
        /// One [sample, element] array per field index. An entry stays null for a field that was
        /// not read.
        /// </summary>
        private double[][,] _fieldValues;
        /// <summary>
        /// The source of the load in progress. It is replaced on each start and nulled on stop, and
        /// the continuation compares against it to know whether its result is still wanted.
        /// </summary>
        private CancellationTokenSource _loadCancel;

        public FileModel(FolderModel folder, FileInfo fileInfo)
        {
            Folder = folder;
            FileInfo = fileInfo;
        }

        public FolderModel Folder { get; private set; }

        public FileInfo FileInfo { get; private set; }

        public string Name
        {
            get { return Path.GetFileName(FileInfo.RelativePath); }
        }

        public string FilePath
        {
            // With no downloaded files folder set, combining with an empty string leaves the
            // relative path unchanged.
            get { return Path.Combine(AppSettings.DownloadedFilesFolder ?? "", FileInfo.RelativePath); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                {
                    return;
                }

                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
                if (_isSelected)
                {
                    StartLoading();
                }
                else
                {
                    StopLoading();
                }

                // The folder is notified after loading starts or stops. For a newly selected file,
                // DeviceFileData is still null at this point.
                Folder.FileSelectionChanged(this);
            }
        }

        /// <summary>
        /// The loaded samples of the file, or null while it is not selected or still loading.
        /// </summary>
        public DeviceFileData DeviceFileData
        {
            get { return _deviceFileData; }
            private set
            {
                if (_deviceFileData == value)
                {
                    return;
                }

                _deviceFileData = value;
                NotifyPropertyChanged("DeviceFileData");
            }
        }

        /// <summary>
        /// The value of a loaded field (base units), or NaN when the field was not loaded.
        /// </summary>
        public double GetFieldValue(int fieldIndex, int sampleIndex, int elementIndex)
        {
            // Copied to a local so the null and range checks and the read use the same array.
            var fieldValues = _fieldValues;
            if (fieldValues == null || fieldIndex < 0 || fieldIndex >= fieldValues.Length || fieldValues[fieldIndex] == null)
            {
                return double.NaN;
            }

            // sampleIndex and elementIndex are not checked and must lie within the loaded array.
            return fieldValues[fieldIndex][sampleIndex, elementIndex];
        }

        /// <summary>
        /// Loads the file again, so the fields needed now are read.
        /// </summary>
        public void UnselectReselectWithCurrentDataSettings()
        {
            // Going through the setter cancels and clears the current load, then starts a new one
            // with the fields needed now. The folder sees two selection changes.
            IsSelected = false;
            IsSelected = true;
        }

        private void StartLoading()
        {
            var cancel = new CancellationTokenSource();
            _loadCancel = cancel;
            // The path and needed fields are captured on the UI thread before the task starts, so
            // the task works on a fixed snapshot.
            var filePath = FilePath;
            var fieldsNeeded = Folder.DataManagementViewModel.GetCurrentNonSystemFieldsNeededForDisplay();
            Task.Factory.StartNew(() =>
            {
                var deviceFileData = new DeviceFileData(filePath, cancel);
                var fieldValues = ReadFieldValues(filePath, fieldsNeeded, deviceFileData.SampleNumber.Length, cancel);
                return Tuple.Create(deviceFileData, fieldValues);
            }, cancel.Token).ContinueWith(task =>
            {
                // A cancelled load, or one replaced by a newer StartLoading, drops its result
                // here.
                if (cancel.IsCancellationRequested || _loadCancel != cancel)
                {
                    return;
                }

                if (task.IsFaulted)
                {
                    // Unselecting cancels and clears this load. Exceptions the common handler does
                    // not take are rethrown on the UI thread.
                    IsSelected = false;
                    var exception = task.Exception.GetBaseException();
                    if (!GlobalUtilities.HandleCommonExceptionTypes(Application.Current.MainWindow, exception))
                    {
                        throw exception;
                    }
                    return;
                }

                // Field values are stored before DeviceFileData, because setting DeviceFileData
                // raises the change notification and listeners then read values through
                // GetFieldValue.
                _fieldValues = task.Result.Item2;
                DeviceFileData = task.Result.Item1;
            }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void StopLoading()
        {
            if (_loadCancel != null)
            {
                _loadCancel.Cancel();
                _loadCancel = null;
            }

            // Cleared at once, so right after unselecting, GetFieldValue returns NaN and
            // DeviceFileData is null.
            _fieldValues = null;
            DeviceFileData = null;
        }

        private static double[][,] ReadFieldValues(string filePath, bool[] fieldsNeeded, int sampleCount, CancellationTokenSource cancel)
        {
            var fieldValues = new double[fieldsNeeded.Length][,];
            // With no samples or no field needed, every entry stays null and the file is not
            // opened.
            if (sampleCount == 0 || Array.IndexOf(fieldsNeeded, true) < 0)
            {
                return fieldValues;
            }

            var session = new YdfDataSessionClass();
            // A file that cannot be opened faults the task with an IOException, which the
            // continuation passes to the common exception handler.
            if (!session.OpenDirectFile(filePath, ReadBufferSize, null))
            {
                throw new IOException(Globals.Localization.Lang.Common_ErrorReadingFile);
            }

            try
            {
                var flowTable = session.get_Tables("flowData");
                foreach (var field in DisplayFields.AllDisplayFieldsNoSystemFields)
                {
                    // Checked before each field, so a cancellation stops the read between fields
                    // and the continuation discards the outcome.
                    cancel.Token.ThrowIfCancellationRequested();
                    // Without a flowData table, every field stays null, so the file loads with its
                    // samples but all field values read as NaN.
                    if (flowTable == null || !fieldsNeeded[field.FieldIndex])
                    {
                        continue;
                    }

                    var sampleField = field.SampleField;
                    fieldValues[field.FieldIndex] = (double[,])DeviceFileData.GetTableFieldData<double>(
                        flowTable, sampleField.NativeName, 0, (uint)sampleCount, sampleField.ElementCount, sampleField.UnitsNativeName, double.NaN);
                }
            }
            finally
            {
                // The session is closed even when a cancellation or a read error throws.
                session.Close();
            }

            return fieldValues;
        }
    }
}
