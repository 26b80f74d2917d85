using System;

namespace Talrarel.Ctd.SharedModels.Files
{
    /// <summary>
    /// Carries the kind of selection change and the file it concerns.
    /// </summary>
    public class FileSelectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Type of selection change. 'FileModel' property is valid only if this value
        /// is other than 'SelectionCleared'.
        /// </summary>
        public FileSelectionChangeType SelectionChangeType { get; private set; }

        /// <summary>
        /// FileModel associated with the event handled (if applicable).
        /// </summary>
        public FileModel FileModel { get; private set; }

        public FileSelectionChangedEventArgs(FileSelectionChangeType selectionChangeType,
            FileModel fileModel)
        {
            SelectionChangeType = selectionChangeType;
            FileModel = fileModel;
        }
    }
}
