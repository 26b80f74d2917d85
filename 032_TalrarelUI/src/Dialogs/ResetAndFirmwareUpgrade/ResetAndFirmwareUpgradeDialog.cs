/*
 * Tells the user that a system was detected on the given port and lets them choose, through a
 * radio button, whether to start the firmware. OK sets DialogResult to true; the close button asks
 * for confirmation first and sets false only if the user agrees. The caller reads IsStartFirmware
 * after the dialog returns.
 */
using System.Windows;
using Talrarel.Globals.Localization;

namespace Talrarel.UI.Dialogs.ResetAndFirmwareUpgrade
{
    public partial class ResetAndFirmwareUpgradeDialog : Window
    {
        public ResetAndFirmwareUpgradeDialog(int portNumber)
        {
            this.InitializeComponent();
            // The port number is inserted into the localized text's format placeholder.
            string text = string.Format(Lang.ResetAndFirmwareUpgrade_Description, portNumber.ToString());
            textBlock_SystemDetected.Text = text;
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            var res = MessageBox.Show(this, Lang.Common_CancelMessage, Lang.Common_Warning, MessageBoxButton.OKCancel, MessageBoxImage.Question);

            // On Cancel the dialog stays open and DialogResult is unchanged.
            if (res == MessageBoxResult.OK)
            {
                this.DialogResult = false;
                this.Close();
            }
        }

        /// <summary>
        /// Returns the radio button's nullable IsChecked as is, so null is possible.
        /// </summary>
        public bool? IsStartFirmware
        {
            get
            {
                return this.radioButton_StartFirmware.IsChecked;
            }
        }
    }
}
