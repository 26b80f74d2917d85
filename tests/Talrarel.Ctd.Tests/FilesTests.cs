/*
 * Covers the file side of the program: importing raw and zipped casts, merge and name rules on
 * re-import, the refresh scan that brings database and working files into line, purging,
 * discarding samples, backups and project membership. Background work is started through the
 * dialog models or CtdFileManager and then polled with short sleeps until it leaves Running or
 * Canceling, or a time limit passes. Results are checked both in the database and in processed
 * files read back with CtdDiskFileInfo.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using Talrarel.Ctd.CommonControls.Progress;
using Talrarel.Ctd.CtdFiles;
using Talrarel.Ctd.Data;
using Talrarel.Ctd.Dialogs.DataBackup;
using Talrarel.Ctd.Dialogs.Import;
using Xunit;

namespace Talrarel.Ctd.Tests
{
    public class FilesTests
    {
        private static readonly DateTime Time1 = new DateTime(2024, 3, 7, 10, 0, 0, DateTimeKind.Utc);

        private static void WaitWhileRunning(Func<ProcessingStatus> status)
        {
            // Polls every 50 ms, at most 600 times, for about 30 seconds. On timeout it returns
            // without failing and leaves the caller's status assert to catch it.
            for (int i = 0; i < 600 && (status() == ProcessingStatus.Running || status() == ProcessingStatus.Canceling); i++)
                Thread.Sleep(50);
        }

        private static ImportDialogModel Import(CtdTestContext context, string[] files, Action<ImportDialogModel> settings)
        {
            var model = new ImportDialogModel(context.DatabaseConnector, context.CtdFileManager, context.ProjectManager);
            // Files are set before the settings callback runs, and the importer starts only after
            // both.
            model.SetFiles(files);
            settings(model);
            model.RunImporter();
            // The import carries on in the background, so the helper waits before returning the
            // model.
            WaitWhileRunning(() => model.ProcessingStatus);
            return model;
        }

        [Fact]
        public void CtdAndZipFilesAreImportedIntoANewProject()
        {
            using (var context = new CtdTestContext())
            {
                string single = context.WriteRawCast("CC1001", Time1);
                string zipped = context.WriteRawCast("CC1001", Time1.AddHours(1));
                string zip = Path.Combine(context.Folder, "casts.zip");
                // Builds a zip with one entry holding the second cast, so the import covers both a
                // plain .ctd file and one inside a zip.
                using (var zipStream = new ZipOutputStream(File.Create(zip)))
                {
                    byte[] data = File.ReadAllBytes(zipped);
                    zipStream.PutNextEntry(new ZipEntry(Path.GetFileName(zipped)) { Size = data.Length });
                    zipStream.Write(data, 0, data.Length);
                }

                var model = Import(context, new[] { single, zip }, m => { m.ImportProjectSetting = ImportProjectSetting.AssignToNewProject; m.NewProjectName = "Bay"; });

                Assert.Equal(ProcessingStatus.Success, model.ProcessingStatus);
                // Two files in all: the plain cast and the one taken out of the zip.
                Assert.Equal(2, model.Files.Count);
                using (var db = context.DatabaseConnector.GetCtdDatabaseModel())
                {
                    var project = db.Projects.Single();
                    Assert.Equal("Bay", project.Name);
                    Assert.Equal(2, db.CtdFiles.Count(f => f.ProjectCtdFiles.Any(pf => pf.ProjectId == project.Id)));
                    // Importing creates the device record but does not list the device.
                    Assert.False(db.Devices.Single().IsListed);
                    // Each imported up-and-down cast gets the UpDown cast type in its record.
                    Assert.All(db.CtdFiles, f => Assert.Equal((int)CastTypes.UpDown, f.CastType));
                }
                // The project is kept in the stored file, so a rebuilt database finds it again.
                Assert.Equal(new[] { "Bay" }, new CtdDiskFileInfo(context.CtdFileManager.GetProcessedFileStoragePath(Path.GetFileNameWithoutExtension(single))).ProjectNames);
            }
        }

        [Fact]
        public void ImportRulesForExistingFilesAndMismatchedNames()
        {
            using (var context = new CtdTestContext())
            {
                // The first import is marked deleted, so the two merge settings can be told apart
                // by that flag.
                var id = context.AddCast("CC1001", Time1);
                context.CtdFileManager.UpdateFileIsMarkedAsDeleted(id, true);
                // Writing the same serial number and time again overwrites the generated raw file
                // with an identical cast of the same name.
                string again = context.WriteRawCast("CC1001", Time1);

                // Keeping the existing version leaves its record and edits alone.
                Import(context, new[] { again }, m => m.ImportMergeSetting = ImportMergeSetting.KeepExistingVersion);
                Assert.True(context.Record(id).IsMarkedAsDeleted);

                // Overwriting replaces the record with the imported file.
                Import(context, new[] { again }, m => m.ImportMergeSetting = ImportMergeSetting.OverwriteWithImported);
                using (var db = context.DatabaseConnector.GetCtdDatabaseModel())
                    Assert.False(db.CtdFiles.Single().IsMarkedAsDeleted);

                // A file whose name names another device stops the import with an error.
                string wrong = context.WriteRawCast("CC1001", Time1.AddDays(1));
                // The file's content names device CC1001, but its new name names CC2002.
                string renamed = Path.Combine(context.Folder, "cc2002_20240308100000.ctd");
                File.Move(wrong, renamed);
                var model = Import(context, new[] { renamed }, m => { });
                Assert.Equal(ProcessingStatus.Error, model.ProcessingStatus);
                Assert.Contains("does not match", model.ImportErrorMessage);

                // Two entries that would be stored under one name are refused.
                Assert.Throws<IOException>(() => new ImportDialogModel(context.DatabaseConnector, context.CtdFileManager, context.ProjectManager)
                                                     .SetFiles(new[] { again, Path.ChangeExtension(again, CtdFileManager.CtdProcessedFileExtension) }));
            }
        }

        [Fact]
        public void RefreshScanFollowsTheWorkingFilesFolder()
        {
            using (var context = new CtdTestContext())
            {
                var id = context.AddCast("CC1001", Time1);
                var other = context.AddCast("CC1001", Time1.AddHours(1));
                // other loses its processed file but keeps its record; id keeps its file but loses
                // its record.
                File.Delete(context.CtdFileManager.GetProcessedFileStoragePath(context.Record(other).FileName));
                context.CtdFileManager.RemoveFileRecordFromDatabase(id);

                // The scan runs in the background. It is polled every 50 ms for up to 10 seconds
                // and stopped before the database is read.
                context.CtdFileManager.StartDatabaseRefreshScanner();
                for (int i = 0; i < 200 && !context.CtdFileManager.InitialDatabaseScanCompleted; i++)
                    Thread.Sleep(50);
                context.CtdFileManager.StopWork();

                using (var db = context.DatabaseConnector.GetCtdDatabaseModel())
                    Assert.Equal("cc1001_20240307100000", db.CtdFiles.Single().FileName);
                // The database file is written on each change and read back at start.
                using (var db = new DatabaseConnector(Path.Combine(context.Folder, "Database", "CtdDatabase.sdf")).GetCtdDatabaseModel())
                    Assert.Equal("CC1001", db.CtdFiles.Single().Device.SerialNumber);
            }
        }

        [Fact]
        public void MarkedFilesArePurgedFromDiskAndDatabase()
        {
            using (var context = new CtdTestContext())
            {
                var keep = context.AddCast("CC1001", Time1);
                var purge = context.AddCast("CC1001", Time1.AddHours(1));
                string purgePath = context.CtdFileManager.GetProcessedFileStoragePath(context.Record(purge).FileName);
                context.CtdFileManager.UpdateFileIsMarkedAsDeleted(purge, true);
                Assert.True(context.Stored(purge).IsMarkedAsDeleted);

                // The progress callback is ignored, and the cancel callback returns false so the
                // purge runs through.
                context.CtdFileManager.PurgeDeletedFiles(p => { }, () => false);

                // The marked cast's processed file and record are both gone, and the unmarked cast
                // is untouched.
                Assert.False(File.Exists(purgePath));
                using (var db = context.DatabaseConnector.GetCtdDatabaseModel())
                    Assert.Equal(new[] { keep }, db.CtdFiles.Select(f => f.Id).ToArray());
                context.CtdFileManager.UpdateFileIsMarkedAsDeleted(keep, true);
                // With a cancel callback that returns true, PurgeDeletedFiles throws IOException
                // instead of returning.
                Assert.Throws<IOException>(() => context.CtdFileManager.PurgeDeletedFiles(p => { }, () => true));
            }
        }

        [Fact]
        public void SamplesAreDeletedAndUndeleted()
        {
            using (var context = new CtdTestContext())
            {
                var id = context.AddCast("CC1001", Time1);
                int before = context.Stored(id).ProcessedSamples.Length;

                // Dropping the deepest samples makes the cast shallower.
                var deep = context.Stored(id).RawSamples.Where(s => s.Pressure > 16.13).Select(s => s.SampleNumber).ToList();
                context.CtdFileManager.UpdateFileSamplesDiscarded(id, deep, true);
                var info = context.Stored(id);
                // Only the chosen samples carry the user's discard flag, listed in sample order.
                Assert.Equal(deep, info.RawSamples.Where(s => s.IsDiscardedByUser).Select(s => s.SampleNumber));
                Assert.True(info.ProcessedSamples.Length < before);

                // Undiscarding the same list restores the processed sample count exactly.
                context.CtdFileManager.UpdateFileSamplesDiscarded(id, deep, false);
                Assert.Equal(before, context.Stored(id).ProcessedSamples.Length);
            }
        }

        [Fact]
        public void BackupZipHoldsEveryStoredFile()
        {
            using (var context = new CtdTestContext())
            {
                context.AddCast("CC1001", Time1);
                context.AddCast("CC2002", Time1);
                var model = new DataBackupDialogModel(context.Resolver, context.DatabaseConnector, context.CtdFileManager)
                    {
                        OutputPath = Path.Combine(context.Folder, "backup.zip")
                    };
                int progress = 0;
                // BackupFiles writes to the OutputPath set above and reports progress up to 100.
                model.BackupFiles(p => progress = p);

                Assert.Equal(100, progress);
                using (var zip = new ZipFile(model.OutputPath))
                    Assert.Equal(new[] { "cc1001_20240307100000.ctdp", "cc2002_20240307100000.ctdp" }, zip.Cast<ZipEntry>().Select(e => e.Name).OrderBy(n => n));
            }
        }

        [Fact]
        public void FilesAreAddedToAndRemovedFromProjects()
        {
            using (var context = new CtdTestContext())
            {
                var id = context.AddCast("CC1001", Time1);
                Guid projectId;
                using (var db = context.DatabaseConnector.GetCtdDatabaseModel())
                {
                    projectId = context.ProjectManager.GetExistingOrAddNewProject(db, "North").Id;
                    context.CtdFileManager.AddFileToProject(id, projectId, db);
                }
                // Project membership is written to the stored file as well as to the database.
                Assert.Equal(new[] { "North" }, context.Stored(id).ProjectNames);
                // A project that still holds a file is not removed, so asking for North again
                // returns the same id.
                context.ProjectManager.RemoveProjectIfEmpty(projectId);
                using (var db = context.DatabaseConnector.GetCtdDatabaseModel())
                {
                    Assert.Equal(projectId, context.ProjectManager.GetExistingOrAddNewProject(db, "North").Id);
                    // Removing the file also clears the project from the stored file's names.
                    context.CtdFileManager.RemoveFileFromProject(id, projectId, db);
                }
                Assert.Empty(context.Stored(id).ProjectNames);
                // With no files left, North is empty, and RemoveAllEmptyProjects deletes it.
                context.ProjectManager.RemoveAllEmptyProjects();
                using (var db = context.DatabaseConnector.GetCtdDatabaseModel())
                    Assert.Empty(db.Projects);
            }
        }
    }
}
