/*
 * Opens a data file chosen by the user and makes it the model's current file.
 * OpenFileFromMainToolBar shows a dialog limited to .ft and .ft.edited files and passes the chosen
 * path to OpenFile. It shows common exceptions in a message box and rethrows the rest. OpenFile
 * reads the file, records it and its path, signals AreFilesOpen, runs LoadOpenedFile and only then
 * marks loading as finished.
 */
using System;
using System.Windows;
using Microsoft.Win32;
using TalteVan.Framework.Data;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.Controls.MessageBox;

namespace TalteVan.UI.Views.Files
{
    /// <summary>
    /// The files view's model: the data file it holds (.ft as recorded, or .ft.edited).
    /// </summary>
    public partial class FilesViewTabModel : ModelBase
    {
        /// <summary>
        /// Set through SetProperty so bindings are told when loading completes.
        /// </summary>
        private bool _isFinishedLoadingFile;

        public DataFileComplete FlowTrackerDataFileComplete { get; private set; }

        public DataFile FlowTrackerDataFile { get; private set; }

        public string FileNameAndPath { get; private set; }

        public bool IsFinishedLoadingFile
        {
            get { return _isFinishedLoadingFile; }
            set { SetProperty(ref _isFinishedLoadingFile, value); }
        }

        /// <summary>
        /// Computed from FlowTrackerDataFile and has no setter, so OpenFile has to raise its change
        /// by hand.
        /// </summary>
        public bool AreFilesOpen
        {
            get { return FlowTrackerDataFile != null; }
        }

        /// <summary>
        /// Asks for a data file and opens it; an unreadable file is reported and the view keeps what
        /// it holds.
        /// </summary>
        public void OpenFileFromMainToolBar()
        {
            // The first filter entry lists both extensions together, so by default either kind is
            // shown; CheckFileExists makes the dialog refuse a name that does not exist.
            var dialog = new OpenFileDialog
            {
                Filter = Lang.PC_OpenFile_AllFiles + "|*.ft;*.ft.edited|" + Lang.PC_Export_FilterDescriptor + "|*.ft|" + Lang.PC_Export_FtEditedDescriptor + "|*.ft.edited",
                CheckFileExists = true
            };
            // ShowDialog returns a nullable bool, so both cancel (false) and null return here.
            if (dialog.ShowDialog(AppContext.MainWindow) != true)
                return;

            try
            {
                OpenFile(dialog.FileName);
            }
            catch (Exception ex)
            {
                // Only exceptions that IsCommonException accepts are shown to the user; any other
                // is rethrown with "throw;", which keeps its stack trace.
                if (!GlobalUtilities.IsCommonException(ex))
                    throw;
                MessageBoxEx.Show(Window.GetWindow(AppContext.MainWindow), ex.Message, Lang.SS_Common_Error, MessageBoxIcon.Error);
            }
        }

        public void OpenFile(string path)
        {
            // The constructor and GetDataFile run before any property is assigned, so if either
            // throws, the model keeps the file it already held.
            var dataFileComplete = new DataFileComplete(path);
            FlowTrackerDataFile = dataFileComplete.GetDataFile();
            FlowTrackerDataFileComplete = dataFileComplete;
            FileNameAndPath = path;
            NotifyPropertyChanged(nameof(AreFilesOpen));
            LoadOpenedFile();
            // Set last, so it becomes true only after LoadOpenedFile has returned.
            IsFinishedLoadingFile = true;
        }
    }
}
