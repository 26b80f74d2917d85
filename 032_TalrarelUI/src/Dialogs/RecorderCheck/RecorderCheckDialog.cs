/*
 * Asks the user whether to start data collection after a recorder check, showing the given
 * message. DialogResult is false for "do not start" and true for "start". When the recorder is
 * full the start button's label changes to starting without recording; the other button's label is
 * the same in both cases.
 */
using System;
using System.Windows;
using Talrarel.Globals.Localization;

namespace Talrarel.UI.Dialogs.RecorderCheck
{
    public partial class RecorderCheckDialog : Window
    {
        public RecorderCheckDialog(string message, bool bRecorderFull)
        {
            this.InitializeComponent();

            _textRecorder.Text = message;

            // Only the start button's text depends on the recorder being full.
            if (bRecorderFull)
            {
                _buttonDoNotStart.Content = Lang.RecorderCheck_DoNotStartDataCollection;
                _buttonStart.Content = Lang.RecorderCheck_StartDataCollectionWithoutRecording;
            }
            else
            {
                _buttonDoNotStart.Content = Lang.RecorderCheck_DoNotStartDataCollection;
                _buttonStart.Content = Lang.RecorderCheck_StartDataCollection;
            }
        }

        private void DoNotStartButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void StartButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void WindowClosed(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
