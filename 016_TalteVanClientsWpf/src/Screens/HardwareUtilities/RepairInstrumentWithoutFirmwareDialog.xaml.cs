/*
 * Repairs an instrument that has no working firmware, using a .bin file the user picks. The dialog
 * gives its screen model a factory that builds a connection driver for a serial number, choosing
 * the driver from the connection type and address given to the constructor. Pressing Start may
 * first ask for confirmation, then awaits the repair, closes the dialog and reports success. Any
 * exception along that path is shown in an error box. The window cannot be closed while the screen
 * model is busy.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Microsoft.Win32;
using TalteVan.AppLogic.Screens.Shared.HardwareUtilities;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Clients.Wpf.Screens.Connect;
using TalteVan.Clients.Wpf.Tools;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf.Screens.HardwareUtilities
{
    /// <summary>
    /// Adds the dongle serial port to the base screen model so the dialog's bindings can read it;
    /// the value is stored as given and may be null.
    /// </summary>
    public class RepairInstrumentWithoutFirmwareScreenModelEx : RepairInstrumentWithoutFirmwareScreenModel
    {
        public RepairInstrumentWithoutFirmwareScreenModelEx(Func<string, ConnectionDriver> getConnectionDriverFunc, string optionalWindows7DongleSerialPort) : base(getConnectionDriverFunc)
        {
            OptionalWindows7DongleSerialPort = optionalWindows7DongleSerialPort;
        }

        public string OptionalWindows7DongleSerialPort { get; }
    }

    public partial class RepairInstrumentWithoutFirmwareDialog : SmartDialogWithModel<RepairInstrumentWithoutFirmwareScreenModelEx>
    {
        /// <summary>
        /// Kept only for the confirmation check in StartButtonClick; the driver factory captures
        /// its own copy.
        /// </summary>
        private readonly ConnectionType _connectionType;

        public RepairInstrumentWithoutFirmwareDialog(string optionalWindows7DongleSerialPort, ConnectionType connectionType, long bluetoothAddress)
        {
            InitializeComponent();

            _connectionType = connectionType;

            // The lambda captures the port, type and address, so the model only supplies the
            // serial number, and each call builds a new driver.
            ViewModel = new RepairInstrumentWithoutFirmwareScreenModelEx(serialNumber => GetConnectionDriver(optionalWindows7DongleSerialPort, connectionType, bluetoothAddress, serialNumber), optionalWindows7DongleSerialPort);
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e) => Close();

        private void SelectFirmwareFile(object sender, RoutedEventArgs e)
        {
            // The filter has one entry, the localized label paired with *.bin, so only .bin files
            // are listed.
            var openFileDialog = new OpenFileDialog
            {
                Filter = Lang.HardwareUtilities_FirmwareFiles + "|*.bin",
                Multiselect = false
            };

            // ShowDialog returns a nullable bool; only true writes the chosen path, so cancelling
            // keeps the previous text.
            if (openFileDialog.ShowDialog(Window.GetWindow(this)) == true)
                ViewModel.FirmwareFilePath.Text = openFileDialog.FileName;
        }

        private async void StartButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the dongle (a USB connection) asks for confirmation first. Any answer other than Continue,
                // including dismissing the box, returns without repairing. The check compares
                // button texts, so it depends on the localized Continue label.
                if (_connectionType == ConnectionType.TalteVanBle)
                {
                    var continueButton = Lang.Common_Continue;
                    var result = await MessageBoxEx.ShowAsync(
                        WpfContext.MainWindow,
                        Lang.RepairDeviceWithoutFirmware_Instructions,
                        Lang.Common_Warning,
                        icon: MessageBoxIcon.Warning,
                        buttons: MessageBoxEx.ContinueCancelButtons);

                    if (continueButton != result.ButtonText)
                        return;
                }

                // The repair is awaited before closing; if it throws, the dialog stays open and
                // the catch shows the error.
                await ViewModel.RepairFirmware();
                // The success box is owned by the main window, so it can appear after this dialog
                // has closed.
                Close();

                await MessageBoxEx.ShowAsync(
                    WpfContext.MainWindow,
                    Lang.Common_OperationCompletedSuccessfully,
                    Lang.Common_Information,
                    icon: MessageBoxIcon.Information);
            }
            catch (Exception exc)
            {
                // Catches failures from the confirmation box, the repair and the success box
                // alike.
                await WpfUtilities.ShowErrorMessageBox(Window.GetWindow(this), exc);
            }
        }

        /// <summary>
        /// Only internal BLE uses the Bluetooth address. Every other connection type gets the dongle
        /// driver with the serial port.
        /// </summary>
        private static ConnectionDriver GetConnectionDriver(string optionalWindows7DongleSerialPort, ConnectionType connectionType, long bluetoothAddress, string serialNumber)
        {
            if (connectionType == ConnectionType.InternalBle)
                return new BleConnectionDriver(serialNumber, true, bluetoothAddress);

            return new TalteVanBleDongleConnectionDriver(serialNumber, true, optionalWindows7DongleSerialPort);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Assigns rather than ORs, so any earlier Cancel value is replaced; while busy, both
            // the Cancel button and the window's close do nothing.
            e.Cancel = ViewModel.BusyStatus.IsBusy;
            base.OnClosing(e);
        }
    }
}
