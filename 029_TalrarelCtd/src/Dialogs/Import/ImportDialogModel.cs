/*
 * Imports CTD data files into the local database: it checks which of the chosen files already
 * exist, then writes a processed copy of each one into storage. The chosen paths can be single raw
 * or processed files, or zip archives that hold such files. SetFiles must be called first; it
 * builds the file list and starts a background scan that gives each file a merge status.
 * RunImporter then walks the same paths on a second background worker. It applies the chosen
 * project and merge settings, saves each file, and records it in the database. The two workers
 * share the original path array, the Files list and several status properties that bound views
 * watch through PropertyChanged.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using Talrarel.Ctd.Data;
using Talrarel.Ctd.Projects;
using Talrarel.Ctd.Dialogs.Projects;
using Talrarel.Ctd.CtdFiles;
using System.ComponentModel;
using Talrarel.Ctd.CommonControls.Progress;
using Talrarel.Globals.Localization;
using ICSharpCode.SharpZipLib.Zip;
using System.Linq;
using Talrarel.Globals;

namespace Talrarel.Ctd.Dialogs.Import
{
    /// <summary>
    /// View model for the import dialog. Each status, progress and setting property raises
    /// PropertyChanged only when its value really changes, and the dialog's settings are checked
    /// again through CheckInputFields.
    /// </summary>
    public class ImportDialogModel : INotifyPropertyChanged, Talrarel.Framework.UI.IControlModel
    {
        /// <summary>Handed in by the container; the view base classes ask for it.</summary>
        [Unity.Dependency]
        public Talrarel.Framework.Ioc.IResolver Resolver { get; set; }

        private readonly CtdFileManager _ctdFileManager;
        private readonly ProjectManager _projectManager;

        /// <summary>
        /// The paths exactly as passed to SetFiles, zip archives included. Both background passes
        /// read them again, because Files keeps only the file names.
        /// </summary>
        private string[] _originalFilePaths;

        private ImportProjectSetting _importProjectSetting;
        private ImportMergeSetting _importMergeSetting;

        private ProcessingStatus _processingStatus;
        private string _importErrorMessage = "";
        private int _importProgress;

        /// <summary>
        /// Starts as Running, so the view shows a scan in progress from the moment the model
        /// exists, before SetFiles has started the scan.
        /// </summary>
        private ProcessingStatus _mergeScanProcessingStatus = ProcessingStatus.Running;
        private ProjectModel _selectedExistingProject;
        private string _newProjectName;
        private bool _isDataOk;

        /// <summary>
        /// Set from the UI thread and polled by the merge scan between files and between zip
        /// entries; once set, the scan returns early.
        /// </summary>
        private bool _stopFileScanning;
        private int _mergeScanProgress;

        /// <summary>
        /// The ExistingProjects list is read once here. Projects created later are not added to it
        /// while this model lives.
        /// </summary>
        public ImportDialogModel(
            DatabaseConnector databaseConnector,
            CtdFileManager ctdFileManager,
            ProjectManager projectManager)
        {
            DatabaseConnector = databaseConnector;
            _ctdFileManager = ctdFileManager;
            _projectManager = projectManager;

            using (var dbContext = DatabaseConnector.GetCtdDatabaseModel())
            {
                // Sorted by name for display, and wrapped in ProjectModel so the database context
                // can be disposed right away.
                ExistingProjects =
                    dbContext.Projects
                        .OrderBy(p => p.Name)
                        .Select(p => new ProjectModel(p))
                        .ToList();
            }
        }

        /// <summary>
        /// Builds Files from the raw and processed files among the given paths, looking inside zip
        /// archives, and then starts the merge scan. Throws IOException if two entries share a base
        /// name.
        /// </summary>
        public void SetFiles(string[] files)
        {
            // Only one call is allowed, because the merge scan and the import both read
            // _originalFilePaths.
            if (_originalFilePaths != null)
                throw new InvalidOperationException("Files already set.");

            _originalFilePaths = files;

            var filesList = new List<string>();

            foreach (var filePath in _originalFilePaths)
            {
                // Only the entries of an archive are listed, never the archive itself; entries
                // that are directories or have no name are skipped.
                if (filePath.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
                {
                    using (var zipStream = new ZipInputStream(File.OpenRead(filePath)))
                    {
                        ZipEntry entry;
                        while ((entry = zipStream.GetNextEntry()) != null)
                        {
                            if (entry.IsFile && !string.IsNullOrEmpty(entry.Name))
                            {
                                AddFileToList(filesList, entry.Name);
                            }
                        }
                    }
                }
                else
                {
                    AddFileToList(filesList, filePath);
                }
            }

            // The names are already lower case at this point, so this is a plain ordinal-style
            // sort of the name list.
            filesList.Sort();

            // Each FileModel gets this model so it can call FileIsSelectedChanged when its
            // checkbox changes.
            Files = filesList.Select(f => new FileModel(this, f)).ToList();

            NotifyPropertyChanged("Files");

            // The scan opens archives and database lookups on a worker thread. Status changes are
            // sent back to the UI thread through UpdateFileMergeStatus.
            var bgAnalyzeFiles = new BackgroundWorker();
            bgAnalyzeFiles.DoWork += ScanFilesForMergeInformation;
            bgAnalyzeFiles.RunWorkerCompleted += (sender, e) =>
            {
                if (e.Error != null)
                {
                    MergeScanProcessingStatus = ProcessingStatus.Error;
                }
                else
                {
                    // NotStarted is also the result when StopFileScanning ended the scan early,
                    // because an early return is not an error.
                    MergeScanProcessingStatus = ProcessingStatus.NotStarted;
                    CheckInputFields();
                }
            };
            bgAnalyzeFiles.RunWorkerAsync();
        }

        /// <summary>
        /// Reduces a path or zip entry name to its lower-case file name and adds it only if it has
        /// one of the four known CTD extensions. Other files are dropped without notice.
        /// </summary>
        private static void AddFileToList(List<string> filesList, string fileName)
        {
            fileName = Path.GetFileName(fileName).ToLowerInvariant();

            if (IsRawOrProcessedFile(fileName))
            {
                var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);

                // Compares base names, so a raw and a processed file of the same name (for example
                // "x" with both extensions) count as duplicates and make SetFiles throw.
                if (filesList.Any(f => Path.GetFileNameWithoutExtension(f) == fileNameWithoutExtension))
                    throw new IOException("Duplicate file entries detected.");

                filesList.Add(fileName);
            }
        }

        public void StopFileScanning()
        {
            _stopFileScanning = true;
        }

        /// <summary>
        /// DoWork handler for the merge scan. For each importable file it asks the database whether
        /// the base name is known. If it is not, the file is New. If it is, the file's raw data is
        /// compared with the raw data of the stored processed file, giving Existing or
        /// ExistingWithDifferentRaw.
        /// </summary>
        private void ScanFilesForMergeInformation(object sender, DoWorkEventArgs e)
        {
            using (var dbContext = DatabaseConnector.GetCtdDatabaseModel())
            {
                foreach (var filePath in _originalFilePaths)
                {
                    // Checked before every path here and before every zip entry below, so a stop
                    // request takes effect after the current file at the latest.
                    if (_stopFileScanning)
                        return;

                    if (filePath.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
                    {
                        using (var zipStream = new ZipInputStream(File.OpenRead(filePath)))
                        {
                            ZipEntry entry;
                            while ((entry = zipStream.GetNextEntry()) != null)
                            {
                                if (_stopFileScanning)
                                    return;

                                if (entry.IsFile && !string.IsNullOrEmpty(entry.Name))
                                {
                                    if (IsRawOrProcessedFile(entry.Name))
                                    {
                                        var fileName = Path.GetFileNameWithoutExtension(entry.Name);

                                        // Unknown names need no data comparison, so the entry is
                                        // not read in that case.
                                        if (!dbContext.CtdFiles.Any(f => f.FileName == fileName))
                                        {
                                            UpdateFileMergeStatus(fileName, FileMergeStatus.New);
                                        }
                                        else
                                        {
                                            // Reads the entry into a buffer of the size its zip
                                            // header declares.
                                            var buffer = new byte[entry.Size];
                                            zipStream.Read(buffer, 0, (int)entry.Size);

                                            byte[] sourceFileData;
                                            // A raw entry is already raw data. A processed entry
                                            // holds raw data inside it, and GetRawFileData pulls
                                            // it out of the buffer.
                                            if (entry.Name.EndsWith(CtdFileManager.CtdRawFileExtension, StringComparison.OrdinalIgnoreCase)
                                                || entry.Name.EndsWith(CtdFileManager.CtdRawFileExtensionOld, StringComparison.OrdinalIgnoreCase))
                                            {
                                                sourceFileData = buffer;
                                            }
                                            else
                                            {
                                                sourceFileData = CtdDiskFileInfo.GetRawFileData(buffer);
                                            }

                                            var destinationPath = _ctdFileManager.GetProcessedFileStoragePath(fileName);
                                            // The stored copy is always the processed file, so its
                                            // raw data is extracted the same way before the
                                            // comparison.
                                            var destinationFileData = CtdDiskFileInfo.GetRawFileData(destinationPath);

                                            var areTheSame = AreByteArraysTheSame(sourceFileData, destinationFileData);

                                            UpdateFileMergeStatus(fileName, areTheSame ? FileMergeStatus.Existing : FileMergeStatus.ExistingWithDifferentRaw);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (IsRawOrProcessedFile(filePath))
                        {
                            var fileName = Path.GetFileNameWithoutExtension(filePath);

                            if (!dbContext.CtdFiles.Any(f => f.FileName == fileName))
                            {
                                UpdateFileMergeStatus(fileName, FileMergeStatus.New);
                            }
                            else
                            {
                                // For loose files GetRawFileData reads from the path, whether the
                                // file is raw or processed.
                                var sourceFileData = CtdDiskFileInfo.GetRawFileData(filePath);

                                var destinationPath = _ctdFileManager.GetProcessedFileStoragePath(fileName);
                                var destinationFileData = CtdDiskFileInfo.GetRawFileData(destinationPath);

                                var areTheSame = AreByteArraysTheSame(sourceFileData, destinationFileData);

                                UpdateFileMergeStatus(fileName, areTheSame ? FileMergeStatus.Existing : FileMergeStatus.ExistingWithDifferentRaw);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marshals the status change to the UI thread with a blocking Invoke, because Files items
        /// are bound to the view. Without a running WPF Application it does nothing, and names not
        /// found in Files are ignored.
        /// </summary>
        private void UpdateFileMergeStatus(string fileName, FileMergeStatus fileMergeStatus)
        {
            if (Application.Current != null && Application.Current.Dispatcher != null)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    var file = Files.FirstOrDefault(f => f.FileName == fileName);
                    if (file != null)
                    {
                        file.FileMergeStatus = fileMergeStatus;

                        // Percent of files whose status is no longer Undetermined; with 3 of 4
                        // files known this gives (int)(100.0 * 3 / 4) = 75. Files.Count is at
                        // least 1 here, because a matching file was just found.
                        MergeScanProgress = (int)(100.0 * Files.Count(f => f.FileMergeStatus != FileMergeStatus.Undetermined) / Files.Count);
                    }
                }));
            }
        }

        /// <summary>
        /// True for the current and the old raw and processed extensions, compared without regard
        /// to case.
        /// </summary>
        private static bool IsRawOrProcessedFile(string filePath)
        {
            return filePath.EndsWith(CtdFileManager.CtdRawFileExtension, StringComparison.OrdinalIgnoreCase)
                || filePath.EndsWith(CtdFileManager.CtdProcessedFileExtension, StringComparison.OrdinalIgnoreCase)
                || filePath.EndsWith(CtdFileManager.CtdRawFileExtensionOld, StringComparison.OrdinalIgnoreCase)
                || filePath.EndsWith(CtdFileManager.CtdProcessedFileExtensionOld, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Byte-by-byte equality; arrays of different length are unequal at once. Neither argument
        /// may be null.
        /// </summary>
        private static bool AreByteArraysTheSame(byte[] array1, byte[] array2)
        {
            if (array1.Length != array2.Length)
                return false;

            for (int i = 0; i < array1.Length; i++)
                if (array1[i] != array2[i])
                    return false;

            return true;
        }

        // ##################################################
        // ########### DATABASE CONNECTION
        // ##################################################

        public DatabaseConnector DatabaseConnector { get; private set; }

        #region Files

        public List<FileModel> Files { get; private set; }

        /// <summary>
        /// Three-state value for a "select all" checkbox: true when every file is selected, false
        /// when none is, null when some are. An empty list counts as all selected and returns true.
        /// </summary>
        public bool? AreAllChecked
        {
            get { return Files.All(f => f.IsSelectedForImport) ? true : Files.All(f => !f.IsSelectedForImport) ? false : (bool?)null; }
            set
            {
                // True selects all files; false and null both clear all of them. Each file is told
                // not to notify, so AreAllChecked is raised once below and not once per file.
                Files.ForEach(f => f.SetIsSelectedForImportInternal(value == true, notifyAboutChanged: false));

                NotifyPropertyChanged("AreAllChecked");
                CheckInputFields();
                // After a null from the checkbox the files are all cleared, so the notification is
                // raised again on the dispatcher. This makes the bound checkbox read back the real
                // value, false, after its own update has finished.
                if (value == null)
                {
                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            NotifyPropertyChanged("AreAllChecked");
                            CheckInputFields();
                        }));
                }
            }
        }

        /// <summary>
        /// Called by FileModel when one file's selection changes, so the aggregate checkbox and
        /// IsDataOk stay in step.
        /// </summary>
        internal void FileIsSelectedChanged()
        {
            NotifyPropertyChanged("AreAllChecked");
            CheckInputFields();
        }

        #endregion
        #region ImportProjectSetting

        public ImportProjectSetting ImportProjectSetting
        {
            get { return _importProjectSetting; }
            set
            {
                // A real change triggers CheckInputFields, because the valid inputs depend on
                // which project option is chosen.
                if (_importProjectSetting != value)
                {
                    _importProjectSetting = value;
                    NotifyPropertyChanged("ImportProjectSetting");
                    CheckInputFields();
                }
            }
        }

        #endregion
        #region ImportMergeSetting

        public ImportMergeSetting ImportMergeSetting
        {
            get { return _importMergeSetting; }
            set
            {
                // The merge setting is not part of the checks in CheckInputFields, but they are
                // run again anyway.
                if (_importMergeSetting != value)
                {
                    _importMergeSetting = value;
                    NotifyPropertyChanged("ImportMergeSetting");
                    CheckInputFields();
                }
            }
        }

        #endregion
        #region Projects

        public List<ProjectModel> ExistingProjects { get; private set; }

        public ProjectModel SelectedExistingProject
        {
            get { return _selectedExistingProject; }
            set
            {
                if (_selectedExistingProject != value)
                {
                    _selectedExistingProject = value;
                    NotifyPropertyChanged("SelectedExistingProject");
                    // Choosing an existing project clears the new name. Setting the name to null
                    // does not clear the project again, so the two setters do not call each other
                    // in a loop.
                    if (_selectedExistingProject != null)
                        NewProjectName = null;

                    CheckInputFields();
                }
            }
        }

        public string NewProjectName
        {
            get { return _newProjectName; }
            set
            {
                if (_newProjectName != value)
                {
                    _newProjectName = value;
                    NotifyPropertyChanged("NewProjectName");
                    // A non-empty new name clears the chosen existing project, which keeps the two
                    // choices mutually exclusive.
                    if (!string.IsNullOrEmpty(_newProjectName))
                        SelectedExistingProject = null;

                    CheckInputFields();
                }
            }
        }

        #endregion

        public bool IsDataOk
        {
            get { return _isDataOk; }
        }

        /// <summary>
        /// Works out IsDataOk. No file may be left entirely unselected, and the project option must
        /// be complete: importing project info always passes, an existing project needs a
        /// selection, and a new project needs a non-empty name that no project in the database
        /// already has.
        /// </summary>
        private void CheckInputFields()
        {
            bool inputsOk;

            // Only the "none selected" state fails; the mixed state (null) passes this check.
            if (AreAllChecked == false)
            {
                inputsOk = false;
            }
            else if (ImportProjectSetting == ImportProjectSetting.ImportProjectInformation)
            {
                inputsOk = true;
            }
            else if (ImportProjectSetting == ImportProjectSetting.AssignToExistingProject && _selectedExistingProject != null)
            {
                inputsOk = true;
            }
            else if (ImportProjectSetting == ImportProjectSetting.AssignToNewProject)
            {
                if (string.IsNullOrEmpty(_newProjectName))
                {
                    inputsOk = false;
                }
                else
                {
                    using (var dbContext = DatabaseConnector.GetCtdDatabaseModel())
                    {
                        // Runs a database query on each call, so typing a name checks it against
                        // the projects as they are stored now.
                        inputsOk = !dbContext.Projects.Any(p => p.Name == _newProjectName);
                    }
                }
            }
            else
            {
                inputsOk = false;
            }

            // IsDataOk has no setter; it changes only here and raises its notification only when
            // the result flips.
            if (_isDataOk != inputsOk)
            {
                _isDataOk = inputsOk;
                NotifyPropertyChanged("IsDataOk");
            }
        }

        public ProcessingStatus ProcessingStatus
        {
            get { return _processingStatus; }
            set
            {
                if (_processingStatus != value)
                {
                    _processingStatus = value;
                    NotifyPropertyChanged("ProcessingStatus");
                }
            }
        }

        public string ImportErrorMessage
        {
            get { return _importErrorMessage; }
            set
            {
                if (_importErrorMessage != value)
                {
                    _importErrorMessage = value;
                    NotifyPropertyChanged("ImportErrorMessage");
                }
            }
        }

        public int ImportProgress
        {
            get { return _importProgress; }
            private set
            {
                if (_importProgress != value)
                {
                    _importProgress = value;
                    NotifyPropertyChanged("ImportProgress");
                }
            }
        }

        public int MergeScanProgress
        {
            get { return _mergeScanProgress; }
            private set
            {
                if (_mergeScanProgress != value)
                {
                    _mergeScanProgress = value;
                    NotifyPropertyChanged("MergeScanProgress");
                }
            }
        }

        public ProcessingStatus MergeScanProcessingStatus
        {
            get { return _mergeScanProcessingStatus; }
            set
            {
                if (_mergeScanProcessingStatus != value)
                {
                    _mergeScanProcessingStatus = value;
                    NotifyPropertyChanged("MergeScanProcessingStatus");
                }
            }
        }

        /// <summary>
        /// Only sets a flag. The import worker sees it before the next path or zip entry and stops
        /// there, and the files already imported stay imported.
        /// </summary>
        public void CancelImport()
        {
            ProcessingStatus = ProcessingStatus.Canceling;
        }

        // ##################################################
        // ########### IMPORT PROCESS
        // ##################################################

        public void RunImporter()
        {
            // The import runs on its own worker. Progress events are raised on the thread that
            // started it, so ImportProgress can be set straight from them.
            var bgImport = new BackgroundWorker();
            bgImport.WorkerReportsProgress = true;
            bgImport.DoWork += BackgroundImportDoWork;
            bgImport.ProgressChanged += BackgroundImportReportProgress;
            bgImport.RunWorkerCompleted += BackgroundImportWorkerCompleted;

            ImportProgress = 0;
            ProcessingStatus = ProcessingStatus.Running;
            bgImport.RunWorkerAsync();
        }

        /// <summary>
        /// An unexpected exception shows its message, and an IOException message passed through
        /// e.Result shows the same way; either case ends in Error. Empty projects are removed after
        /// every outcome, including cancellation and failure.
        /// </summary>
        private void BackgroundImportWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                ImportErrorMessage = e.Error.Message;
                ProcessingStatus = ProcessingStatus.Error;
            }
            else if (e.Result != null)
            {
                ImportErrorMessage = (string)e.Result;
                ProcessingStatus = ProcessingStatus.Error;
            }
            else
                ProcessingStatus = ProcessingStatus.Success;

            _projectManager.RemoveAllEmptyProjects();
        }

        void BackgroundImportReportProgress(object sender, ProgressChangedEventArgs e)
        {
            ImportProgress = e.ProgressPercentage;
        }

        /// <summary>
        /// DoWork handler for the import. Any IOException, cancellation included, becomes the
        /// worker's result string. Other exceptions reach RunWorkerCompleted as e.Error.
        /// </summary>
        private void BackgroundImportDoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            e.Result = null;

            try
            {
                var fileCounter = 0;
                using (var dbContext = DatabaseConnector.GetCtdDatabaseModel())
                {
                    foreach (var filePath in _originalFilePaths)
                    {
                        // Cancellation is raised as an IOException carrying the localized message,
                        // so it leaves the loop through the same catch as file errors.
                        if (ProcessingStatus == ProcessingStatus.Canceling)
                            throw new IOException(Lang.Dialogs_Import_Message_CanceledByUserAndFilesPartiallyImported);

                        if (filePath.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
                        {
                            using (var zipStream = new ZipInputStream(File.OpenRead(filePath)))
                            {
                                ZipEntry entry;
                                while ((entry = zipStream.GetNextEntry()) != null)
                                {
                                    if (ProcessingStatus == ProcessingStatus.Canceling)
                                        throw new IOException(Lang.Dialogs_Import_Message_CanceledByUserAndFilesPartiallyImported);

                                    if (entry.IsFile && !string.IsNullOrEmpty(entry.Name))
                                    {
                                        if (IsRawOrProcessedFile(entry.Name))
                                        {
                                            // Progress is reported before each file counts, so
                                            // with 4 files the values are 0, 25, 50 and 75.
                                            // Skipped files still move the counter.
                                            worker.ReportProgress((int)(100.0 * fileCounter / Files.Count));
                                            fileCounter++;

                                            var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(entry.Name);

                                            // Skip already existing files if that's the desired action:
                                            var existingCtdFile = dbContext.CtdFiles.FirstOrDefault(f => f.FileName == fileNameWithoutExtension);
                                            // A file whose base name is known is either skipped or
                                            // has its old database record removed before the new
                                            // one is written. The removal comes before the serial
                                            // number check and the save.
                                            if (existingCtdFile != null)
                                            {
                                                if (ImportMergeSetting == ImportMergeSetting.KeepExistingVersion)
                                                    continue;
                                                else
                                                    _ctdFileManager.RemoveFileRecordFromDatabase(existingCtdFile.Id);
                                            }

                                            var buffer = new byte[entry.Size];
                                            zipStream.Read(buffer, 0, (int)entry.Size);

                                            // GetTempFileName creates an empty file under its own
                                            // name; it is deleted in the finally block together
                                            // with the copy written with an extension.
                                            var tempFileNameWithoutExtension = Path.GetTempFileName();
                                            // The entry's extension is appended in lower case, and
                                            // an old raw extension is replaced by the current one,
                                            // so CtdDiskFileInfo opens the copy as a
                                            // current-format file.
                                            var tempGc2FileName = tempFileNameWithoutExtension + Path.GetExtension(entry.Name).ToLowerInvariant().Replace(CtdFileManager.CtdRawFileExtensionOld, CtdFileManager.CtdRawFileExtension);
                                            try
                                            {
                                                File.WriteAllBytes(tempGc2FileName, buffer);

                                                var ctdFile = new CtdDiskFileInfo(tempGc2FileName);

                                                // The file name must carry the same device name as
                                                // the serial number stored in the file; otherwise
                                                // the import stops with an IOException for this
                                                // file.
                                                if (ctdFile.DeviceSerialNumber.ToUpperInvariant() != CtdFileManager.GetDeviceNameFromFileName(fileNameWithoutExtension))
                                                    throw new IOException("File name does not match device serial number: " + fileNameWithoutExtension);

                                                ApplyProjectSettings(ctdFile);

                                                // Each import stores a processed file under the
                                                // name's storage path, whether the source was raw or
                                                // processed, and only then is the database record
                                                // added.
                                                ctdFile.SaveProcessedFileAs(_ctdFileManager.GetProcessedFileStoragePath(fileNameWithoutExtension));

                                                _ctdFileManager.AddFileRecordToDatabase(fileNameWithoutExtension);
                                            }
                                            finally
                                            {
                                                // Cleanup runs on success and on failure;
                                                // TryDeleteFile is used so that a failed delete does
                                                // not hide the import outcome.
                                                CommonUtilities.TryDeleteFile(tempFileNameWithoutExtension);
                                                CommonUtilities.TryDeleteFile(tempGc2FileName);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The same steps as for zip entries, except that the file is read in
                            // place, with no temporary copy.
                            if (IsRawOrProcessedFile(filePath))
                            {
                                worker.ReportProgress((int)(100.0 * fileCounter / Files.Count));
                                fileCounter++;

                                var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filePath);

                                // Skip already existing files if that's the desired action:
                                var existingCtdFile =
                                    dbContext.CtdFiles.FirstOrDefault(
                                        f => f.FileName == fileNameWithoutExtension);
                                if (existingCtdFile != null)
                                {
                                    if (ImportMergeSetting == ImportMergeSetting.KeepExistingVersion)
                                        continue;
                                    else
                                        _ctdFileManager.RemoveFileRecordFromDatabase(existingCtdFile.Id);
                                }
                                
                                var ctdFile = new CtdDiskFileInfo(filePath);

                                if (ctdFile.DeviceSerialNumber.ToUpperInvariant() != CtdFileManager.GetDeviceNameFromFileName(fileNameWithoutExtension))
                                    throw new IOException("File name does not match device serial number: " + fileNameWithoutExtension);
                                
                                ApplyProjectSettings(ctdFile);

                                ctdFile.SaveProcessedFileAs(_ctdFileManager.GetProcessedFileStoragePath(fileNameWithoutExtension));

                                _ctdFileManager.AddFileRecordToDatabase(fileNameWithoutExtension);
                            }
                        }
                    }
                }
            }
            catch (IOException ex)
            {
                // The message reaches RunWorkerCompleted as e.Result, which marks the import as
                // Error. Files processed before the failure remain in storage and the database.
                e.Result = ex.Message;
            }
        }

        /// <summary>
        /// Replaces the project list of the file with the single chosen project. The existing or
        /// new option needs its matching property to be set, which CheckInputFields requires before
        /// IsDataOk becomes true.
        /// </summary>
        private void ApplyProjectSettings(CtdDiskFileInfo ctdFile)
        {
            // With ImportProjectSetting.ImportProjectInformation the project list in the file is left as it was.
            if (ImportProjectSetting == ImportProjectSetting.AssignToExistingProject)
                ctdFile.SetNewProjectsList(new[] { SelectedExistingProject.Name });

            if (ImportProjectSetting == ImportProjectSetting.AssignToNewProject)
                ctdFile.SetNewProjectsList(new[] { NewProjectName });
        }
        
        // ##################################################
        // ########### PROPERTY CHANGES
        // ##################################################

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged on the calling thread. Setters called from the worker threads go
        /// through the dispatcher or through BackgroundWorker events first.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
