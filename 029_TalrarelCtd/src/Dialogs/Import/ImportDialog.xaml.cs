/*
 * Code-behind for a modal file import window. The caller hands over file paths with SetFiles, and
 * the Import button starts the importer on the view model. Closing is blocked while an import is
 * running or canceling. The error, success, merge-scan cancel and merge-scan error actions each
 * just close the window.
 */
using Talrarel.Ctd.CommonControls.Progress;
using Talrarel.Framework.UI;
using Talrarel.Globals.Localization;
using System;
using System.Windows;
using System.ComponentModel;

namespace Talrarel.Ctd.Dialogs.Import
{
    public sealed partial class ImportDialog : MvvmWindow<ImportDialogModel>
    {
        //
        // Constructors...
        //

        public ImportDialog()
        {
            InitializeComponent();
        }

        //
        // Public methods...
        //

        public void SetFiles(string[] files)
        {
            // The paths go straight to the view model; this window keeps no copy of them.
            ViewModel.SetFiles(files);
        }

        //
        // Private methods...
        //

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ImportButtonClick(object sender, RoutedEventArgs e)
        {
            ViewModel.RunImporter();
        }

        private void WindowClosing(object sender, CancelEventArgs e)
        {
            // Same close guard as the backup dialog: the window is refused closing during Running
            // and Canceling, with a message box.
            if (ViewModel.ProcessingStatus == ProcessingStatus.Running || ViewModel.ProcessingStatus == ProcessingStatus.Canceling)
            {
                System.Windows.MessageBox.Show(this, Lang.Dialogs_Import_Message_ImportInProgress, Lang.Common_ImportFiles, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                e.Cancel = true;
            }
        }

        private void ErrorClick(object sender, EventArgs e)
        {
            Close();
        }

        private void SuccessClick(object sender, EventArgs e)
        {
            Close();
        }

        private void CancelClick(object sender, EventArgs e)
        {
            // Requests cancellation only; the window stays open until a later result is
            // acknowledged.
            ViewModel.CancelImport();
        }

        /// <summary>
        /// Unlike CancelClick, the merge-scan cancel closes the window directly without calling the
        /// view model.
        /// </summary>
        private void MergeScanCancelClick(object sender, EventArgs e)
        {
            Close();
        }

        private void MergeScanErrorClick(object sender, EventArgs e)
        {
            Close();
        }
    }
}
