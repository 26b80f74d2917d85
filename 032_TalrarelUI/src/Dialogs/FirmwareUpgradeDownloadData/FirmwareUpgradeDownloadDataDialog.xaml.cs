using System;
using System.Windows;

namespace Talrarel.UI.Dialogs.FirmwareUpgradeDownloadData
{
    /// <summary>
    /// Interaction logic for FirmwareUpgradeDownloadDataDialog.xaml
    /// </summary>
    public partial class FirmwareUpgradeDownloadDataDialog
    {
        #region Enums

        /// <summary>
        /// This enum is used to define the choice the user made when closing the dialog.
        /// </summary>
        public enum FwUpgradeCustomDialogResult
        {
            /// <summary>
            /// The dialog closed and the user chose to upgrade the firmware.
            /// </summary>
            UpgradeFirmware,

            /// <summary>
            /// The dialog closed and the user chose to download the data.
            /// </summary>
            DownloadData,

            /// <summary>
            /// The dialog is MORE than ready to close;  it WILL close, and the operation was a CANCEL.
            /// </summary>
            Cancel
        };
        #endregion

        #region Fields
        #endregion

        #region Constructors

        public FirmwareUpgradeDownloadDataDialog()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Tells apart the two choices that both set DialogResult to true. It starts as
        /// UpgradeFirmware, the first enum value, so check DialogResult before reading it.
        /// </summary>
        public FwUpgradeCustomDialogResult CustomDialogResult { get; private set; }

        #endregion

        #region Events Ticks

        private void WindowClosed(object sender, EventArgs e)
        {
            this.Close();
        }

        #endregion

        #region Button Clicks
        private void _buttonUpgradeFirmware_OnClick(object sender, RoutedEventArgs e)
        {
            // DialogResult can only be set while the window is shown with ShowDialog. Otherwise
            // the setter throws InvalidOperationException.
            DialogResult = true;
            CustomDialogResult = FwUpgradeCustomDialogResult.UpgradeFirmware;
            Close();
        }

        private void _buttonDownloadData_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            CustomDialogResult = FwUpgradeCustomDialogResult.DownloadData;
            Close();
        }

        private void _buttonCancelUpgrade_OnClick(object sender, RoutedEventArgs e)
        {
            // The Cancel button has IsCancel, so pressing Esc also runs this handler and reports
            // Cancel.
            DialogResult = false;
            CustomDialogResult = FwUpgradeCustomDialogResult.Cancel;
            Close();
        }

        #endregion
    }
}
