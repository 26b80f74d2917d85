using System.Diagnostics.CodeAnalysis;
using System.Windows;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32.SafeHandles;
using Talrarel.Ctd.CtdFiles;
using Talrarel.Ctd.SharedModels.Files;

namespace Talrarel.Ctd.Dialogs.Export
{
    /// <summary>
    /// Options for packaging exported files.
    /// </summary>
    public enum ExportPackaging
    {
        /// <summary>
        /// Export all into a single file
        /// </summary>
        SingleFile,

        /// <summary>
        /// Export into a zip file
        /// </summary>
        ZipFile,

        /// <summary>
        /// Export each file into a file on a folder.
        /// </summary>
        Folder
    }

    /// <summary>
    /// Options for selecting which files should be exported.
    /// </summary>
    public enum FileSelectionForExport
    {
        /// <summary>
        /// Only the file currently selected.
        /// </summary>
        SingleFile,
        SelectedFiles,
        /// <summary>
        /// Files that pass the current filter.
        /// </summary>
        UseCurrentFilter,
        AllFiles
    }
}
