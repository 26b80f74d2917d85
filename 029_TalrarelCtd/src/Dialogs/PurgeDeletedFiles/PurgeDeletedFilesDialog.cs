/*
 * Runs the purge of deleted files as the work of a progress window, handing the window's progress
 * reporting and cancel check to the file manager, and then removes every project left empty.
 */
using Talrarel.Ctd.CommonControls.Progress;
using Talrarel.Ctd.CtdFiles;
using Talrarel.Ctd.Data;
using Talrarel.Ctd.Projects;
using Talrarel.Globals.Localization;

namespace Talrarel.Ctd.Dialogs.PurgeDeletedFiles
{
    /// <summary>Deletes every file marked as deleted from the database and the working files folder.</summary>
    public sealed class PurgeDeletedFilesDialog : ProgressWindow
    {
        private readonly DatabaseConnector _databaseConnector;
        private readonly CtdFileManager _ctdFileManager;
        private readonly ProjectManager _projectManager;

        public PurgeDeletedFilesDialog(DatabaseConnector databaseConnector, CtdFileManager ctdFileManager, ProjectManager projectManager)
            : base(Lang.Dialogs_PurgeDeletedFiles_Title)
        {
            _databaseConnector = databaseConnector;
            _ctdFileManager = ctdFileManager;
            _projectManager = projectManager;
        }

        public void BeginPurgeDeletedFiles()
        {
            RunWork((reportProgress, isCanceled) =>
                {
                    try
                    {
                        _ctdFileManager.PurgeDeletedFiles(reportProgress, isCanceled);
                    }
                    finally
                    {
                        // This runs in finally, so empty projects are removed even when the purge
                        // throws partway through.
                        _projectManager.RemoveAllEmptyProjects();
                    }
                });
        }
    }
}
