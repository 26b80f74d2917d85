/*
 * Asks the user whether to start channel shape data collection. It shows the caller's message with
 * localized button labels; the start button closes with DialogResult true and the other button
 * closes with false.
 */
using System;
using System.Windows;
using Talrarel.Globals.Localization;

namespace Talrarel.UI.Dialogs.ChannelShapeCheck
{
    /// <summary>
    /// Logic for asking the user to confirm or cancel a channel shape check.
    /// </summary>
    public partial class ChannelShapeCheckDialog
    {
        /// <summary>
        /// The message is shown exactly as given; only the two button labels come from
        /// localization.
        /// </summary>
        public ChannelShapeCheckDialog(string message)
        {
            InitializeComponent();
            _textChannelShape.Text = message;
            _buttonStart.Content = Lang.ChannelShapeCheck_StartDataCollection;
            _buttonDoNotStart.Content = Lang.ChannelShapeCheck_DoNotStartDataCollection;
        }

        private void DoNotStartButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void StartButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void WindowClosed(object sender, EventArgs e)
        {
            Close();
        }
    }
}
