#region Usings

using System.Windows;
using Talrarel.Globals.Localization;

#endregion

namespace Talrarel.UI.Dialogs.FlowDisplayFirmwareUpgrade
{
    /// <summary>
    /// Interaction logic for FlowDisplayFirmwareUpgradeDialog.xaml
    /// </summary>
    public partial class FlowDisplayFirmwareUpgradeDialog 
    {
        #region Constructor

        /// <summary>
        /// The dialog is to display a flow display firmware upgrade message
        /// </summary>
        public FlowDisplayFirmwareUpgradeDialog(string message, bool bUpgrade)
        {
            this.InitializeComponent();
            _textFlowDisplayUpgradeFirmware.Text = message;
            // Cancel is shown only when an upgrade is offered. A plain message gives the user only
            // OK.
            btnCancel.Visibility = bUpgrade ? Visibility.Visible : Visibility.Collapsed;
        }
        #endregion

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            // A true result tells the caller the user accepted.
            DialogResult = true;
            Close();
        }

        #region Event handling

        /// <summary>
        /// Close the window after confirmation
        /// </summary>
        /// <param name="sender">Object generating event</param>
        /// <param name="e">Event data</param>
        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            // Cancelling needs a second confirmation. If the user declines, the dialog stays open
            // and DialogResult is not set.
            if (MessageBoxResult.OK == MessageBox.Show(this, Lang.Common_CancelMessage, Lang.Common_Warning,
                MessageBoxButton.OKCancel, MessageBoxImage.Question))
            {
                this.DialogResult = false;
                Close();
            }
        }

        #endregion
    }
}
