/*
 * Zips the processed storage file of every cast listed in the database into one archive at
 * OutputPath on a background worker. It publishes ProcessingStatus, Progress and ErrorMessage
 * through change notifications. OutputPath must be set before RunDataBackup, which resets
 * progress, marks the run Running and starts the worker. CancelDataBackup only switches the status
 * to Canceling. The worker loop notices this before the next file and aborts by throwing, which
 * the completion handler turns into the Error status.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Talrarel.Ctd.CommonControls.Progress;
using Talrarel.Ctd.CtdFiles;
using Talrarel.Ctd.Data;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;

namespace Talrarel.Ctd.Dialogs.DataBackup
{
    /// <summary>Copies every processed file of the database into one zip file.</summary>
    public sealed class DataBackupDialogModel : ControlModelBase
    {
        private readonly DatabaseConnector _databaseConnector;
        private readonly CtdFileManager _ctdFileManager;
        private ProcessingStatus _processingStatus;
        private int _progress;
        private string _errorMessage = "";

        public DataBackupDialogModel(IResolver resolver, DatabaseConnector databaseConnector, CtdFileManager ctdFileManager)
            : base(resolver)
        {
            _databaseConnector = databaseConnector;
            _ctdFileManager = ctdFileManager;
        }

        public string OutputPath { get; set; }

        public ProcessingStatus ProcessingStatus
        {
            get { return _processingStatus; }
            set { if (_processingStatus != value) { _processingStatus = value; NotifyPropertyChanged("ProcessingStatus"); } }
        }

        public int Progress
        {
            get { return _progress; }
            private set { if (_progress != value) { _progress = value; NotifyPropertyChanged("Progress"); } }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            private set { if (_errorMessage != value) { _errorMessage = value; NotifyPropertyChanged("ErrorMessage"); } }
        }

        public void RunDataBackup()
        {
            var worker = new BackgroundWorker { WorkerReportsProgress = true };
            worker.DoWork += (s, e) => BackupFiles(worker.ReportProgress);
            // When RunDataBackup is called on the UI thread, BackgroundWorker raises
            // ProgressChanged and RunWorkerCompleted on that thread, so these handlers update
            // bound properties there.
            worker.ProgressChanged += (s, e) => Progress = e.ProgressPercentage;
            worker.RunWorkerCompleted += (s, e) =>
                {
                    // Any exception from BackupFiles lands here, including the IOException thrown
                    // on cancel. The partly written zip at OutputPath is passed to TryDeleteFile
                    // and the exception's message is shown.
                    if (e.Error != null)
                    {
                        Globals.CommonUtilities.TryDeleteFile(OutputPath);
                        ErrorMessage = e.Error.Message;
                        ProcessingStatus = ProcessingStatus.Error;
                    }
                    else
                    {
                        ProcessingStatus = ProcessingStatus.Success;
                    }
                };
            Progress = 0;
            ProcessingStatus = ProcessingStatus.Running;
            worker.RunWorkerAsync();
        }

        public void CancelDataBackup()
        {
            ProcessingStatus = ProcessingStatus.Canceling;
        }

        /// <summary>Writes the zip file at OutputPath; throws IOException when canceled.</summary>
        public void BackupFiles(Action<int> reportProgress)
        {
            string[] fileNames;
            // The names are copied into an array and the database model is disposed before any
            // file is read, so the model is not held open while zipping.
            using (var model = _databaseConnector.GetCtdDatabaseModel())
                fileNames = model.CtdFiles.Select(f => f.FileName).ToArray();

            using (var zip = new ZipOutputStream(File.Create(OutputPath)))
            {
                for (int i = 0; i < fileNames.Length; i++)
                {
                    // The status is checked once per file, so a cancel takes effect only between
                    // entries. The using block still closes the zip stream before the exception
                    // reaches the worker.
                    if (ProcessingStatus == ProcessingStatus.Canceling)
                        throw new IOException(Globals.Localization.Lang.Dialogs_Projects_CanceledByUser);
                    string path = _ctdFileManager.GetProcessedFileStoragePath(fileNames[i]);
                    byte[] data = File.ReadAllBytes(path);
                    zip.PutNextEntry(new ZipEntry(Path.GetFileName(path)) { DateTime = File.GetLastWriteTime(path), Size = data.Length });
                    zip.Write(data, 0, data.Length);
                    zip.CloseEntry();
                    // With 3 files the reports are 33, 66 and 100 after truncation. With no files
                    // the loop never runs, Progress stays 0, and an empty archive is written and
                    // reported as Success.
                    reportProgress((int)(100.0 * (i + 1) / fileNames.Length));
                }
            }
        }
    }
}
