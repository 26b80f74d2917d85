/*
 * Sets or clears the deleted mark on a list of files by id inside a ProgressWindow, with one call
 * to CtdFileManager per file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Talrarel.Ctd.CommonControls.Progress;
using Talrarel.Ctd.CtdFiles;
using Talrarel.Globals.Localization;

namespace Talrarel.Ctd.Dialogs.MarkMultipleFilesAsDeleted
{
    /// <summary>Marks (or unmarks) many files as deleted, showing the progress.</summary>
    public sealed class MarkMultipleFilesAsDeletedDialog : ProgressWindow
    {
        private readonly CtdFileManager _ctdFileManager;

        public MarkMultipleFilesAsDeletedDialog(CtdFileManager ctdFileManager)
            : base(Lang.Dialogs_MarkAllSelectedFilesAsDeleted_Title)
        {
            _ctdFileManager = ctdFileManager;
        }

        public void RunMarkFilesAsDeleted(IList<Guid> fileIds, bool isMarkedAsDeleted)
        {
            RunWork((reportProgress, isCanceled) =>
                {
                    for (int i = 0; i < fileIds.Count; i++)
                    {
                        // Cancel is checked before each file and aborts by throwing; files already
                        // updated keep their new mark. With four ids, progress reads 25, 50, 75
                        // and 100.
                        if (isCanceled())
                            throw new IOException(Lang.Dialogs_Projects_CanceledByUser);
                        _ctdFileManager.UpdateFileIsMarkedAsDeleted(fileIds[i], isMarkedAsDeleted);
                        reportProgress((int)(100.0 * (i + 1) / fileIds.Count));
                    }
                });
        }
    }
}
