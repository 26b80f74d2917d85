/*
 * Looks up the errors for a status code typed by the user and lists them. The lookup runs only on
 * the button click, and any text change clears the list so it never shows results for text that
 * has since changed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Talrarel.BusinessLogic.Devices;

namespace Talrarel.UI.Dialogs.StatusCodeLookup
{
    public sealed partial class StatusCodeLookupDialog : Window
    {
        public StatusCodeLookupDialog()
        {
            this.InitializeComponent();
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void LookupButtonClick(object sender, RoutedEventArgs e)
        {
            string maybeNumber = _statusCodeTextBox.Text.Trim();
            // Blank input is replaced by text that cannot parse, so it ends up as -1 like any
            // other bad input.
            if (string.IsNullOrWhiteSpace(maybeNumber))
            {
                maybeNumber = "invalid";
            }

            int statusCode;
            // Accepts an optional sign and surrounding whitespace in the current culture; "42"
            // gives 42, while "4.2", "12abc" or a value outside the int range give -1.
            if(int.TryParse(maybeNumber,
                NumberStyles.Integer,
                NumberFormatInfo.CurrentInfo,
                out statusCode) == false)
            {
                statusCode = -1;
            }

            _errorsListBox.ItemsSource =
                StatusCodeInterpreter.GetErrorsForCode(statusCode);
        }

        private void StatusCodeChanged(object sender, TextChangedEventArgs e)
        {
            _errorsListBox.ItemsSource = null;
        }

    }
}
