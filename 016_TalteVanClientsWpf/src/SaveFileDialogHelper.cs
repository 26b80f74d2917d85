using System.IO;
using Microsoft.Win32;

namespace TalteVan.Clients.Wpf
{
    /// <summary>
    /// Builds the save dialogs of the report and export screens.
    /// </summary>
    public static class SaveFileDialogHelper
    {
        /// <summary>
        /// A dialog for a file of the default extension, named after the session, offering the
        /// given file types (each a "description|pattern" filter) in order, starting in the
        /// folder when it exists.
        /// </summary>
        public static SaveFileDialog GetDialog(string defaultExtension, string fileName, string firstFileType, string secondFileType, string title, string initialDirectory)
        {
            return new SaveFileDialog
            {
                DefaultExt = defaultExtension,
                AddExtension = true,
                FileName = fileName,
                Filter = firstFileType + "|" + secondFileType,
                Title = title,
                InitialDirectory = initialDirectory != null && Directory.Exists(initialDirectory) ? initialDirectory : null
            };
        }
    }
}
