/*
 * Code-behind for a modal window that starts a data backup through its view model and shows its
 * progress. The window refuses to close while the backup is running or canceling, and it closes
 * when the error or success result is acknowledged.
 */
using Talrarel.Ctd.CommonControls.Progress;
using Talrarel.Framework.UI;
using Talrarel.Globals.Localization;
using System;
using System.ComponentModel;
using System.Windows;

namespace Talrarel.Ctd.Dialogs.DataBackup
{
    public sealed partial class DataBackupDialog : MvvmWindow<DataBackupDialogModel>
    {
        //
        // Constructors...
        //

        public DataBackupDialog()
        {
            InitializeComponent();
        }

        //
        // Public methods...
        //

        public void BeginDataBackup()
        {
            // ShowDialog blocks until the window closes, so the backup has to be started first.
            // RunDataBackup must return before the window can appear.
            ViewModel.RunDataBackup();
            ShowDialog();
        }

        //
        // Private methods...
        //

        private void WindowClosing(object sender, CancelEventArgs e)
        {
            // Close requests, including the title-bar close, are refused while the status is
            // Running or Canceling. Any other status lets the window close.
            if (ViewModel.ProcessingStatus == ProcessingStatus.Running || ViewModel.ProcessingStatus == ProcessingStatus.Canceling)
            {
                System.Windows.MessageBox.Show(this, Lang.Dialogs_DataBackup_Message_DataBackupInProgress, Lang.Dialogs_DataBackup_Title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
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
            // Only asks the view model to cancel. The window stays open, and it cannot be closed
            // while the status is Canceling.
            ViewModel.CancelDataBackup();
        }
    }
}
