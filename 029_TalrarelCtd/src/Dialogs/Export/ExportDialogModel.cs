/*
 * Holds the export choices for casts and turns the chosen selection into a list of file names.
 * Each name is paired with a CtdDiskFileInfo for its processed file, and CtdExporter runs on a
 * BackgroundWorker while status, progress and error text are published. The window reads the
 * choices through bindings, then calls RunExport with a path. CancelExport only sets Canceling,
 * which the exporter can see through the callback passed to ExportCasts. SummaryExportDialogModel
 * overrides Export to write one summary file instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Talrarel.Ctd.CommonControls.Progress;
using Talrarel.Ctd.CtdFiles;
using Talrarel.Ctd.CtdMeasurements;
using Talrarel.Ctd.Data;
using Talrarel.Ctd.Export;
using Talrarel.Ctd.Settings;
using Talrarel.Ctd.SharedModels.Files;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;
using Talrarel.Globals;

namespace Talrarel.Ctd.Dialogs.Export
{
    public static class FileSelectionForExportTranslator
    {
        public static string Translate(this FileSelectionForExport enumValue)
        {
            // The display text is the enum member's name passed through
            // ConvertPascalCaseToStringWithSpaces.
            return CommonUtilities.ConvertPascalCaseToStringWithSpaces(enumValue.ToString());
        }
    }

    /// <summary>
    /// Export of casts (and, in the summary export, of one line per cast): which files, in which
    /// format and packaging, with which measurements of which samples.
    /// </summary>
    public class ExportDialogModel : ControlModelBase
    {
        private readonly DatabaseConnector _databaseConnector;
        private readonly FileListModel _fileListModel;
        private readonly CtdFileManager _ctdFileManager;
        private ProcessingStatus _processingStatus;
        private int _exportProgress;
        private string _exportErrorMessage = "";

        public ExportDialogModel(IResolver resolver, DatabaseConnector databaseConnector, FileListModel fileListModel, CtdFileManager ctdFileManager)
            : base(resolver)
        {
            _databaseConnector = databaseConnector;
            _fileListModel = fileListModel;
            _ctdFileManager = ctdFileManager;

            // Only choices that would export something are offered. With one selected file among
            // five listed and a non-empty database, the items are SingleFile, UseCurrentFilter and
            // AllFiles.
            int selectedCount = fileListModel.Count(f => f.IsSelected);
            FileSelectionForExportComboItems = new List<FileSelectionForExport>();
            if (selectedCount == 1)
                FileSelectionForExportComboItems.Add(FileSelectionForExport.SingleFile);
            if (selectedCount > 1)
                FileSelectionForExportComboItems.Add(FileSelectionForExport.SelectedFiles);
            if (fileListModel.Count > 0)
                FileSelectionForExportComboItems.Add(FileSelectionForExport.UseCurrentFilter);
            using (var model = databaseConnector.GetCtdDatabaseModel())
                if (model.CtdFiles.Any())
                    FileSelectionForExportComboItems.Add(FileSelectionForExport.AllFiles);
            // If no choice was added, FirstOrDefault gives the enum's default value.
            FileSelectionForExport = FileSelectionForExportComboItems.FirstOrDefault();

            SampleListType = AppSettings.ChartsSampleListType;
            // Every measurement gets a FieldModel. Only CtdTimeMeasurement.Instance is created
            // with false as the second argument.
            Fields = CtdMeasurementBase.All.Select(m => new FieldModel(m, m != CtdTimeMeasurement.Instance)).ToList();
        }

        public List<FileSelectionForExport> FileSelectionForExportComboItems { get; private set; }
        public FileSelectionForExport FileSelectionForExport { get; set; }
        public ExportFormat ExportFormat { get; set; }
        public ExportPackaging ExportPackaging { get; set; }
        public SampleListType SampleListType { get; set; }
        public List<FieldModel> Fields { get; private set; }

        public ProcessingStatus ProcessingStatus
        {
            get { return _processingStatus; }
            set { if (_processingStatus != value) { _processingStatus = value; NotifyPropertyChanged("ProcessingStatus"); } }
        }

        public int ExportProgress
        {
            get { return _exportProgress; }
            private set { if (_exportProgress != value) { _exportProgress = value; NotifyPropertyChanged("ExportProgress"); } }
        }

        public string ExportErrorMessage
        {
            get { return _exportErrorMessage; }
            private set { if (_exportErrorMessage != value) { _exportErrorMessage = value; NotifyPropertyChanged("ExportErrorMessage"); } }
        }

        /// <summary>Names (without extension) of the files the chosen selection exports.</summary>
        protected List<string> GetFileNamesToExport()
        {
            // SingleFile and SelectedFiles both take the selected entries of the file list, and
            // UseCurrentFilter takes every entry the list holds. Any other value, AllFiles
            // included, reads the whole database ordered by cast time.
            switch (FileSelectionForExport)
            {
                case FileSelectionForExport.SingleFile:
                case FileSelectionForExport.SelectedFiles:
                    return _fileListModel.Where(f => f.IsSelected).Select(f => f.FileName).ToList();
                case FileSelectionForExport.UseCurrentFilter:
                    return _fileListModel.Select(f => f.FileName).ToList();
                default:
                    using (var model = _databaseConnector.GetCtdDatabaseModel())
                        return model.CtdFiles.OrderBy(f => f.CastTime).Select(f => f.FileName).ToList();
            }
        }

        protected List<KeyValuePair<string, CtdDiskFileInfo>> ReadFiles(IEnumerable<string> fileNames)
        {
            // ToList builds every CtdDiskFileInfo before the export starts, so all processed paths
            // are resolved up front.
            return fileNames.Select(n => new KeyValuePair<string, CtdDiskFileInfo>(n, new CtdDiskFileInfo(_ctdFileManager.GetProcessedFileStoragePath(n)))).ToList();
        }

        public void RunExport(string outputPath)
        {
            var worker = new BackgroundWorker { WorkerReportsProgress = true };
            worker.DoWork += (s, e) => Export(outputPath, worker.ReportProgress);
            worker.ProgressChanged += (s, e) => ExportProgress = e.ProgressPercentage;
            worker.RunWorkerCompleted += (s, e) =>
                {
                    if (e.Error != null)
                    {
                        // An OperationCanceledException is shown as the localized canceled text,
                        // and any other error shows its own message. Both end in Error.
                        ExportErrorMessage = e.Error is OperationCanceledException ? Globals.Localization.Lang.Dialogs_Projects_CanceledByUser : e.Error.Message;
                        ProcessingStatus = ProcessingStatus.Error;
                    }
                    else
                    {
                        ProcessingStatus = ProcessingStatus.Success;
                    }
                };
            // Progress is reset and the status set to Running before the worker starts, so the
            // panel shows the run at once and a second run starts again from 0.
            ExportProgress = 0;
            ProcessingStatus = ProcessingStatus.Running;
            worker.RunWorkerAsync();
        }

        public void CancelExport()
        {
            ProcessingStatus = ProcessingStatus.Canceling;
        }

        protected virtual void Export(string outputPath, Action<int> reportProgress)
        {
            var casts = ReadFiles(GetFileNamesToExport());
            // Only measurements whose FieldModel is selected are exported. The lambda lets the
            // exporter poll ProcessingStatus for a cancel while it runs.
            CtdExporter.ExportCasts(outputPath, casts, Fields.Where(f => f.IsSelected).Select(f => f.CtdMeasurement).ToList(), SampleListType,
                                    ExportFormat, ExportPackaging, () => ProcessingStatus == ProcessingStatus.Canceling, reportProgress);
        }
    }

    /// <summary>The summary export writes one line per cast into one file.</summary>
    public sealed class SummaryExportDialogModel : ExportDialogModel
    {
        public SummaryExportDialogModel(IResolver resolver, DatabaseConnector databaseConnector, FileListModel fileListModel, CtdFileManager ctdFileManager)
            : base(resolver, databaseConnector, fileListModel, ctdFileManager)
        {
        }

        protected override void Export(string outputPath, Action<int> reportProgress)
        {
            // Only the file names and ExportFormat are used here; packaging, sample list and
            // fields play no part. No cancel check is made, and progress jumps to 100 once the
            // writer is closed.
            using (var writer = new StreamWriter(outputPath))
                CtdExporter.ExportSummary(writer, ReadFiles(GetFileNamesToExport()), ExportFormat);
            reportProgress(100);
        }
    }
}
