/*
 * Asks the user to type a serial port number and exposes it through ComPortEntered. The window
 * closes with DialogResult true only when the text parses as an integer.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Talrarel.UI.Dialogs.ComportBox
{
    /// <summary>
    /// Window for selecting a serial communications port.
    /// </summary>
    public partial class ComportBoxDialog
    {
        public ComportBoxDialog()
        {
            InitializeComponent();
        }

        private int _comPort;

        public int ComPortEntered
        {
            get { return _comPort; }
            set
            {
                if (_comPort == value) return;
                _comPort = value;
            }
        }

        private void ComPortChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// The trimmed text is parsed using the current culture, so "  7 " gives 7 and closes the
        /// window. Blank or non-numeric input leaves the window open with the port set to -1. Blank
        /// input also replaces the box text with "invalid".
        /// </summary>
        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            var text = _comPortTextBox.Text.Trim();
            if (string.IsNullOrWhiteSpace(text))
                _comPortTextBox.Text = "invalid";
            if (int.TryParse(text, NumberStyles.Integer, NumberFormatInfo.CurrentInfo, out _comPort))
            {
                DialogResult = true;
                Close();
                return;
            }
            _comPort = -1;
        }
    }
}
