#region Usings

using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Talrarel.Globals.Localization;

#endregion

namespace Talrarel.UI.Dialogs.EnableExtendedDiagnosticsRecording
{
    /// <summary>
    /// Interaction logic for EnableExtendedDiagnosticsRecordingDialog.xaml
    /// </summary>
    public sealed partial class EnableExtendedDiagnosticsRecordingDialog
    {
        /// <summary>
        /// Shared by every instance of the dialog, so the count carries over when the dialog is
        /// closed and opened again. It is reset only after a correct password.
        /// </summary>
        private static int _numberOfTries;

        /// <summary>
        /// Constructor
        /// </summary>
        public EnableExtendedDiagnosticsRecordingDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Close window
        /// </summary>
        /// <param name="sender">Object generating event</param>
        /// <param name="e">Event arguments</param>
        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            // Close window
            Close();
        }

        /// <summary>
        /// Check the password and close the window if it is correct
        /// </summary>
        /// <param name="sender">Object generating event</param>
        /// <param name="e">Event arguments</param>
        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            _numberOfTries++;

            // The first 15 tries get no delay. From try 16 the wait grows by one second per try
            // and stops at 10 seconds from try 25 on. For example, try 20 waits 5 seconds. The
            // wait blocks the UI thread.
            if (_numberOfTries > 15)
            {
                // Slow down repeated tries.  This is to keep robots
                // out of trying this page on their own.

                Thread.Sleep(1000 * (((_numberOfTries < 25) ? _numberOfTries : 25) - 15));
            }

            // Compared against a fixed string.
            if (_commandTextBox.Password == "RecordAdpFile")
            {
                // Record AdpFile password is correct

                // Hide modal window and return true
                DialogResult = true;

                // Clear number of tries
                _numberOfTries = 0;

                // Show info
                MessageBox.Show(this, "Password accepted.", Title, MessageBoxButton.OK, MessageBoxImage.Information);

                Close();
            }
            else
            {
                // The password is not correct.  Show message.

                MessageBox.Show(this, "Wrong password.", Title, MessageBoxButton.OK, MessageBoxImage.Stop);

                // Cleared so the next try starts from an empty box, and the dialog stays open for
                // it.
                _commandTextBox.Password = "";
                
            }
            
        }
    }
}
