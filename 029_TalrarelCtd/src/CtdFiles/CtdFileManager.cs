/*
 * Keeps a folder of processed cast files and the database table of file records in agreement. A
 * background thread calls RefreshDatabase every five seconds. It adds records for files that have
 * none and deletes records whose file is gone. User edits go through UpdateFile, which rewrites
 * the file and then copies its fields to the record. Each file read, rewrite and deletion done
 * here takes _fileLock, so the scanner and the edits take turns on a file. Every change ends in
 * NotifyCtdFileUpdated, which posts the event to the synchronization context captured at
 * construction when it is called outside that context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Talrarel.Ctd.Data;
using Talrarel.Ctd.Messaging;
using Talrarel.Ctd.Projects;
using Talrarel.Framework.Ioc;

namespace Talrarel.Ctd.CtdFiles
{
    /// <summary>
    /// Keeps the processed cast files in the working files folder and their database records in
    /// step: adds and removes records, writes the user's edits into the files, and rescans the
    /// folder in the background. CtdFileUpdated is raised on the thread that created the manager.
    /// </summary>
    public sealed class CtdFileManager
    {
        /// <summary>
        /// Raw files come from the device and are converted to processed files. Only the processed
        /// extension is used for files in the working folder and in the scanner's search.
        /// </summary>
        public const string CtdRawFileExtension = ".ctd";
        public const string CtdProcessedFileExtension = ".ctdp";
        public const string CtdRawFileExtensionOld = ".gc2";
        public const string CtdProcessedFileExtensionOld = ".gc2p";

        /// <summary>
        /// Pause between scan passes. It starts after each pass finishes, so passes never overlap.
        /// </summary>
        private const int RefreshScanIntervalMilliseconds = 5000;

        private readonly DatabaseConnector _databaseConnector;
        private readonly Logger _logger;
        private readonly string _workingFilesFolder;
        private readonly ProjectManager _projectManager;
        /// <summary>
        /// Captured on the constructing thread. It is null when that thread has no synchronization
        /// context, and events are then raised on whatever thread made the change.
        /// </summary>
        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        /// <summary>
        /// Serializes reading, rewriting and deleting of processed files between this manager's
        /// callers and its scanner thread.
        /// </summary>
        private readonly object _fileLock = new object();
        /// <summary>
        /// Volatile so the scanner thread sees the write made by StopWork instead of a cached old
        /// value.
        /// </summary>
        private volatile bool _stopWork;
        private Thread _scannerThread;

        public CtdFileManager(IResolver resolver, DatabaseConnector databaseConnector, Logger logger, string workingFilesFolder)
        {
            _databaseConnector = databaseConnector;
            _logger = logger;
            _workingFilesFolder = workingFilesFolder;
            // Resolved once here and later used to find or create the projects named inside a
            // file.
            _projectManager = resolver.Resolve<ProjectManager>();
        }

        public event EventHandler<CtdFileUpdatedEventArgs> CtdFileUpdated;

        /// <summary>
        /// Set after each completed pass, so it turns true once the first RefreshDatabase call has
        /// returned.
        /// </summary>
        public bool InitialDatabaseScanCompleted { get; private set; }

        public bool IsWorking
        {
            // False before StartDatabaseRefreshScanner is called, and false again once the thread
            // has left its loop after StopWork.
            get { return _scannerThread != null && _scannerThread.IsAlive; }
        }

        #region File names

        public string GetProcessedFileStoragePath(string fileNameWithoutExtension)
        {
            // Records keep names without extension. For example, "cc1_1" becomes cc1_1.ctdp inside
            // the working folder.
            return Path.Combine(_workingFilesFolder, fileNameWithoutExtension + CtdProcessedFileExtension);
        }

        /// <summary>
        /// File names are the device serial number, an underscore and the cast time
        /// (e.g. "cc1234_20240102103000"); the serial number is returned in upper case.
        /// </summary>
        public static string GetDeviceNameFromFileName(string fileNameWithoutExtension)
        {
            // LastIndexOf keeps underscores that are inside the serial number: "ab_cd_123" gives
            // "AB_CD". A name with no underscore is returned whole in upper case.
            int index = fileNameWithoutExtension.LastIndexOf('_');
            return (index < 0 ? fileNameWithoutExtension : fileNameWithoutExtension.Substring(0, index)).ToUpperInvariant();
        }

        #endregion

        #region Database refresh scanner

        /// <summary>
        /// Scans the working files folder now and then every few seconds on a worker thread,
        /// adding records for new files and removing records whose file is gone.
        /// </summary>
        public void StartDatabaseRefreshScanner()
        {
            // Reset first so that a scanner started again after StopWork does not exit at once.
            _stopWork = false;
            // Runs as a background thread, so it does not keep the process alive at exit. It loops
            // until _stopWork is set.
            _scannerThread = new Thread(() =>
                {
                    while (!_stopWork)
                    {
                        RefreshDatabase();
                        InitialDatabaseScanCompleted = true;
                        // Waits out the interval in 100 ms naps (5000 / 100 = 50 of them),
                        // checking the flag after each, so StopWork takes effect within about 100
                        // ms instead of up to five seconds.
                        for (int i = 0; i < RefreshScanIntervalMilliseconds / 100 && !_stopWork; i++)
                            Thread.Sleep(100);
                    }
                }) { IsBackground = true, Name = "Database refresh scanner" };
            _scannerThread.Start();
        }

        public void StopWork()
        {
            // Only sets the flag. The scanner finishes its current record step or nap before
            // leaving, and nothing here waits for it.
            _stopWork = true;
        }

        private void RefreshDatabase()
        {
            // Creates the folder on first use so GetFiles does not fail. It does nothing when the
            // folder already exists.
            Directory.CreateDirectory(_workingFilesFolder);
            // Names without extension, matched exactly and case-sensitively against
            // CtdFile.FileName below.
            var filesOnDisk = Directory.GetFiles(_workingFilesFolder, "*" + CtdProcessedFileExtension)
                                       .Select(Path.GetFileNameWithoutExtension).ToList();
            List<CtdFile> records;
            // Records are read once into memory and the model is disposed before any change, so
            // each add or remove below opens its own model.
            using (var model = _databaseConnector.GetCtdDatabaseModel())
                records = model.CtdFiles.ToList();

            // Example: files a and b are on disk and records a and c exist. The record for c is
            // removed here, and b gets a record in the next loop.
            foreach (var record in records.Where(r => !filesOnDisk.Contains(r.FileName)))
            {
                // Checked before each record so that a stop request ends the pass between single
                // changes.
                if (_stopWork) return;
                RemoveFileRecordFromDatabase(record.Id);
            }
            foreach (var fileName in filesOnDisk.Where(f => !records.Any(r => r.FileName == f)))
            {
                if (_stopWork) return;
                // Unreadable or malformed files are logged and skipped. They still have no record,
                // so every later pass tries them again.
                try
                {
                    AddFileRecordToDatabase(fileName);
                }
                catch (IOException ex)
                {
                    _logger.LogError(fileName + ": " + ex.Message);
                }
                catch (InvalidDataException ex)
                {
                    _logger.LogError(fileName + ": " + ex.Message);
                }
            }
        }

        #endregion

        #region Records

        /// <summary>
        /// Adds the record of a processed file already in the working files folder, with its
        /// device and the projects the file names.
        /// </summary>
        public Guid AddFileRecordToDatabase(string fileNameWithoutExtension)
        {
            CtdDiskFileInfo info;
            // Read under the lock so that UpdateFile or ImportDownloadedFile cannot be writing the
            // same file at that moment.
            lock (_fileLock)
                info = new CtdDiskFileInfo(GetProcessedFileStoragePath(fileNameWithoutExtension));

            var ctdFile = new CtdFile { Id = Guid.NewGuid(), FileName = fileNameWithoutExtension };
            using (var model = _databaseConnector.GetCtdDatabaseModel())
            {
                // Serial numbers are compared in upper case, as GetDeviceNameFromFileName produces
                // them. An unknown serial gets a new device with IsListed false.
                string serialNumber = info.DeviceSerialNumber.ToUpperInvariant();
                var device = model.Devices.FirstOrDefault(d => d.SerialNumber == serialNumber);
                if (device == null)
                {
                    device = new CtdDevice { Id = Guid.NewGuid(), SerialNumber = serialNumber, IsListed = false };
                    model.InsertDevice(device);
                }
                ctdFile.DeviceId = device.Id;
                ctdFile.CastTime = info.CastTime;
                SetRecordFields(ctdFile, info);
                model.InsertCtdFile(ctdFile);

                // Projects are resolved through the same model, and their links are saved by the
                // one SubmitChanges below together with the file and device.
                foreach (var projectName in info.ProjectNames)
                    model.InsertProjectCtdFile(_projectManager.GetExistingOrAddNewProject(model, projectName).Id, ctdFile.Id);
                model.SubmitChanges();
            }
            // Raised only after SubmitChanges, so handlers that read the database see the new
            // record.
            NotifyCtdFileUpdated(ctdFile.Id);
            return ctdFile.Id;
        }

        public void RemoveFileRecordFromDatabase(Guid ctdFileId)
        {
            using (var model = _databaseConnector.GetCtdDatabaseModel())
            {
                // Only the record is removed and the file stays on disk. If the file still exists,
                // the scanner adds a record for it again on its next pass.
                model.DeleteCtdFile(ctdFileId);
                model.SubmitChanges();
            }
            NotifyCtdFileUpdated(ctdFileId);
        }

        /// <summary>Removes the file from the database and deletes it from the working files folder.</summary>
        public void PurgeFile(Guid ctdFileId)
        {
            string fileName;
            using (var model = _databaseConnector.GetCtdDatabaseModel())
                fileName = model.CtdFiles.Where(f => f.Id == ctdFileId).Select(f => f.FileName).FirstOrDefault();
            // An unknown id is ignored, with no error and no event.
            if (fileName == null)
                return;
            lock (_fileLock)
            {
                // The file is deleted before the record, because a record removed while its file
                // remained would be added back by the scanner. If deletion fails, the IOException
                // leaves the record in place.
                if (!Globals.CommonUtilities.TryDeleteFile(GetProcessedFileStoragePath(fileName)))
                    throw new IOException("Cannot delete file " + fileName);
            }
            RemoveFileRecordFromDatabase(ctdFileId);
        }

        /// <summary>Purges every file marked as deleted; throws IOException when canceled.</summary>
        public void PurgeDeletedFiles(Action<int> reportProgress, Func<bool> isCanceled)
        {
            List<Guid> ids;
            using (var model = _databaseConnector.GetCtdDatabaseModel())
                ids = model.CtdFiles.Where(f => f.IsMarkedAsDeleted).Select(f => f.Id).ToList();
            // Ids are taken once up front. With four files, progress reports 25, 50, 75 and 100;
            // an empty list reports nothing.
            for (int i = 0; i < ids.Count; i++)
            {
                // Files purged before cancellation stay purged, and the rest keep their deleted
                // mark.
                if (isCanceled())
                    throw new IOException(Globals.Localization.Lang.Dialogs_Projects_CanceledByUser);
                PurgeFile(ids[i]);
                reportProgress((int)(100.0 * (i + 1) / ids.Count));
            }
        }

        private static void SetRecordFields(CtdFile ctdFile, CtdDiskFileInfo info)
        {
            // The record stores the enum's numeric value.
            ctdFile.CastType = (int)info.CastType;
            ctdFile.IsMarkedAsDeleted = info.IsMarkedAsDeleted;
            // NaN start and end coordinates are stored as null, while the user coordinates are
            // copied as they are.
            ctdFile.StartLatitude = NullIfNaN(info.StartLatitude);
            ctdFile.StartLongitude = NullIfNaN(info.StartLongitude);
            ctdFile.EndLatitude = NullIfNaN(info.EndLatitude);
            ctdFile.EndLongitude = NullIfNaN(info.EndLongitude);
            ctdFile.UserLatitude = info.UserLatitude;
            ctdFile.UserLongitude = info.UserLongitude;
            ctdFile.UserAltitude = info.UserAltitude;
        }

        private static double? NullIfNaN(double value)
        {
            return double.IsNaN(value) ? (double?)null : value;
        }

        #endregion

        #region User edits

        public void AddFileToProject(Guid ctdFileId, Guid projectId, CtdDatabaseModel context)
        {
            // The name is read before the file is touched. An unknown project id makes First
            // throw, and nothing changes.
            string projectName = GetProjectName(projectId);
            // The file is rewritten first, and UpdateFile raises the event. The link row is then
            // added through the caller's model, so the event is raised twice for this id.
            UpdateFile(ctdFileId, info => info.SetNewProjectsList(info.ProjectNames.Concat(new[] { projectName }).ToList()));
            context.InsertProjectCtdFile(projectId, ctdFileId);
            context.SubmitChanges();
            NotifyCtdFileUpdated(ctdFileId);
        }

        public void RemoveFileFromProject(Guid ctdFileId, Guid projectId, CtdDatabaseModel context)
        {
            string projectName = GetProjectName(projectId);
            // Drops every entry equal to the name, compared case-sensitively.
            UpdateFile(ctdFileId, info => info.SetNewProjectsList(info.ProjectNames.Where(n => n != projectName).ToList()));
            context.DeleteProjectCtdFile(projectId, ctdFileId);
            context.SubmitChanges();
            NotifyCtdFileUpdated(ctdFileId);
        }

        /// <summary>Read from the tables as they are now: the project may be newer than the caller's model.</summary>
        private string GetProjectName(Guid projectId)
        {
            using (var model = _databaseConnector.GetCtdDatabaseModel())
                return model.Projects.Where(p => p.Id == projectId).Select(p => p.Name).First();
        }

        /// <summary>Sets the cast type: 1 cast, 2 spot sample, 3 invalid.</summary>
        public void UpdateFileCastType(Guid ctdFileId, int castType)
        {
            UpdateFile(ctdFileId, info => info.SetCastType(castType));
        }

        public void UpdateFileIsMarkedAsDeleted(Guid ctdFileId, bool isMarkedAsDeleted)
        {
            UpdateFile(ctdFileId, info => info.SetIsMarkedAsDeleted(isMarkedAsDeleted));
        }

        /// <summary>Sets the manual location of the cast; nulls remove it.</summary>
        public void UpdateFileUserSpecifiedLocation(Guid ctdFileId, double? longitude, double? latitude, float? altitude)
        {
            UpdateFile(ctdFileId, info => info.SetUserSpecifiedLocation(longitude, latitude, altitude));
        }

        /// <summary>Deletes (discards) or undeletes raw samples of a file; the cast is processed again.</summary>
        public void UpdateFileSamplesDiscarded(Guid ctdFileId, IEnumerable<int> sampleNumbers, bool isDiscarded)
        {
            UpdateFile(ctdFileId, info => info.SetSamplesDiscarded(sampleNumbers, isDiscarded));
        }

        private void UpdateFile(Guid ctdFileId, Action<CtdDiskFileInfo> update)
        {
            using (var model = _databaseConnector.GetCtdDatabaseModel())
            {
                // An id without a record returns quietly, leaving the file alone and raising no
                // event.
                var record = model.CtdFiles.FirstOrDefault(f => f.Id == ctdFileId);
                if (record == null)
                    return;
                lock (_fileLock)
                {
                    // The file is read, changed, saved over the same path and copied to the record
                    // in one locked step, so no other locked read here can see it half-written.
                    var info = new CtdDiskFileInfo(GetProcessedFileStoragePath(record.FileName));
                    update(info);
                    info.SaveProcessedFileAs(info.FilePath);
                    SetRecordFields(record, info);
                }
                // Submitted after the lock is released. If saving the file throws, this point is
                // not reached and the record stays unchanged.
                model.SubmitChanges();
            }
            NotifyCtdFileUpdated(ctdFileId);
        }

        #endregion

        /// <summary>
        /// Stores a raw file downloaded from a device as a processed file and adds its record,
        /// unless the file is already in the database.
        /// </summary>
        public void ImportDownloadedFile(string rawFilePath)
        {
            // Lower-cased so that records match however the device cased the name. For example,
            // CC1_5.ctd is stored as cc1_5.ctdp.
            string fileName = Path.GetFileNameWithoutExtension(rawFilePath).ToLowerInvariant();
            using (var model = _databaseConnector.GetCtdDatabaseModel())
            {
                // A file that already has a record is skipped, so a re-downloaded cast does not
                // overwrite the stored file or its edits.
                if (model.CtdFiles.Any(f => f.FileName == fileName))
                    return;
            }
            lock (_fileLock)
                new CtdDiskFileInfo(rawFilePath).SaveProcessedFileAs(GetProcessedFileStoragePath(fileName));
            AddFileRecordToDatabase(fileName);
        }

        private void NotifyCtdFileUpdated(Guid ctdFileId)
        {
            var e = new CtdFileUpdatedEventArgs(ctdFileId);
            // Raised directly when no context was captured or the code is already on it. Otherwise
            // the event is posted and arrives after this method has returned.
            if (_context == null || _context == SynchronizationContext.Current)
                Raise(e);
            else
                _context.Post(o => Raise(e), null);
        }

        private void Raise(CtdFileUpdatedEventArgs e)
        {
            // Copied to a local so that an unsubscribe on another thread between the check and the
            // call cannot leave a null delegate.
            var handler = CtdFileUpdated;
            if (handler != null)
                handler(this, e);
        }
    }

    /// <summary>
    /// Carries the id of the record that was added, changed or removed. After a removal, that id no
    /// longer exists in the database.
    /// </summary>
    public sealed class CtdFileUpdatedEventArgs : EventArgs
    {
        public CtdFileUpdatedEventArgs(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; private set; }
    }
}
