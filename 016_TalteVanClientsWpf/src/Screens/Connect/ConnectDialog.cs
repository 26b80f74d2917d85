/*
 * Validates the chosen connection type and instrument serial number, builds the matching
 * connection driver on a background thread, and polls it until it connects, fails or the dialog is
 * closed. ConnectAsync drives this flow. For internal BLE it first checks the adapter and resolves
 * a Bluetooth address. It then records the serial number in the history, saves settings and
 * streams the driver's log messages into the view model through the dispatcher. A driver that is
 * not disconnected is handed to the shared application connection, and the dialog closes with a
 * result based on that shared state; a canceled attempt or a failed initial BLE attempt disposes
 * the driver. Scanning, deleting history entries and repair are separate user actions that update
 * the same view model and saved settings.
 */
using TalteVan.AppLogic;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Clients.Wpf.Screens.HardwareUtilities;
using TalteVan.Clients.Wpf.Tools;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Localization;
using TalteVan.Globals;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using Windows.Devices.Radios;

namespace TalteVan.Clients.Wpf.Screens.Connect
{
    /// <summary>Interaction logic for ConnectDialog.xaml</summary>
    public partial class ConnectDialog : SmartDialogWithModelAndResult<ConnectDialogModel, Boolean>, IComponentConnector
    {

        public ConnectDialog(bool clientCanWorkWithSimulatedConnections)
        {
            InitializeComponent();
            // Caps the serial-number box at 20 characters once the dialog has loaded and its
            // controls exist.
            Loaded += (a, b) => { WpfUtilities.SetMaxTextLength(_bluetoothSerialNumber, 20); };
            ViewModel = new ConnectDialogModel(clientCanWorkWithSimulatedConnections);
        }

        private void Close(object sender, RoutedEventArgs e) => Close();

        private async void Connect(object sender, RoutedEventArgs e) => await ConnectAsync();

        private async Task ConnectAsync()
        {
            // Normalizes input so that, for example, " ab12 " becomes "AB12" and null becomes an
            // empty string, giving validation and history lookups one form to compare.
            ViewModel.SerialNumber = (ViewModel.SerialNumber ?? "").Trim().ToUpperInvariant();

            ConnectionDriver connection = null;

            if (ViewModel.ConnectionType.SelectedNativeValue == ConnectionType.TalteVanBle)
            {
                // When the serial-port picker is visible, a real port must be chosen; the
                // placeholder entry shown when no ports were detected is rejected like an empty
                // selection.
                if (ViewModel.Windows7SerialPort.IsVisible && (string.IsNullOrEmpty(ViewModel.Windows7SerialPort.SelectedNativeValue) || ViewModel.Windows7SerialPort.SelectedNativeValue.Equals(ViewModel.NoSerialPortsDetectedItemText)))
                {
                    await WpfUtilities.ShowErrorMessageBox(this, Lang.Connect_PleaseSpecifyTalteVanBleSerialPort);
                    return;
                }
                if (string.IsNullOrEmpty(ViewModel.SerialNumber))
                {
                    await WpfUtilities.ShowErrorMessageBox(this, Lang.Connect_PleaseSpecifyInstrumentSerialNumber);
                    return;
                }
            }
            else if (ViewModel.ConnectionType.SelectedNativeValue == ConnectionType.InternalBle)
            {
                // The helper shows its own message or scan dialog before returning false, so a
                // false result only needs to stop here.
                if (!await CheckBleAdapterAndRetrieveBleAddressAsync())
                {
                    return;
                }
            }

            // The history holds each serial number once.
            if (!ViewModel.SerialNumbersHistory.Contains(ViewModel.SerialNumber))
            {
                ViewModel.SerialNumbersHistory.Add(ViewModel.SerialNumber);
            }

            ViewModel.SaveSettings();

            // The view model is held in a local so the background lambda and the later steps all
            // use this one instance.
            var viewModelCached = ViewModel;
            viewModelCached.IsConnecting = true;
            viewModelCached.ClearLog();
            connection = null;

            try
            {
                // Driver construction and the Thread.Sleep polling loop run on a thread-pool
                // thread, which keeps the UI responsive while waiting.
                await Task.Run(
                    () =>
                    {
                        switch (viewModelCached.ConnectionType.SelectedNativeValue)
                        {
                            case ConnectionType.TalteVanBle:
                                // The serial port is passed only when the picker is visible;
                                // otherwise the driver receives null.
                                connection = new TalteVanBleDongleConnectionDriver(viewModelCached.SerialNumber.Trim(), false, viewModelCached.Windows7SerialPort.IsVisible ? viewModelCached.Windows7SerialPort.SelectedNativeValue : null);
                                break;
                            case ConnectionType.Simulated:
                                // The factory opens the simulated log from the SupportFiles folder
                                // beside the executable each time the driver invokes it.
                                connection = new SimulatedConnection(() => { return File.OpenRead(PortableIO.PathCombine(WpfConstants.ApplicationExeFolder, "SupportFiles", "SimulatedData.jsonlog")); });
                                break;
                            case ConnectionType.InternalBle:
                                connection = new BleConnectionDriver(viewModelCached.SerialNumber.Trim(), false, viewModelCached.BluetoothAddress);
                                break;
                            default:
                                // Any other connection type throws here, and the catch below
                                // writes the message to the log.
                                throw new NotImplementedException();
                        }

                        // Polls every 250 ms until the dialog is closed, the initial BLE
                        // connection fails or the connection is made (a driver keeps trying while
                        // disconnected). Log messages are marshalled to the UI thread one at a time.
                        while (!IsClosed)
                        {
                            foreach (var message in connection.GetPendingConnectionMessages())
                            {
                                PlatformUtilities.DispatcherInvoke(
                                    () =>
                                    {
                                        viewModelCached.AddMessageToLog(message);
                                    }
                                );
                            }

                            // An initial BLE failure ends polling even while the state still reads
                            // Disconnected.
                            if ((connection as BleConnectionDriver)?.IsInitialBleConnectionFailed == true || connection.Status.State == ConnectionState.Connected)
                            {
                                break;
                            }

                            Thread.Sleep(250);
                        }
                    }
                );

                // Closing the dialog during polling counts as canceling: the log notes it and the
                // driver is disposed.
                if (IsClosed)
                {
                    viewModelCached.AddMessageToLog(Lang.Common_Canceled);
                    connection?.Dispose();
                }
                else
                {
                    // A one-second pause comes before the outcome is applied, and because the
                    // dialog may be closed during it, IsClosed is checked again.
                    await Task.Delay(1000);
                    if (IsClosed)
                    {
                        connection?.Dispose();
                    }
                    else if ((connection as BleConnectionDriver)?.IsInitialBleConnectionFailed == true)
                    {
                        // After an initial BLE failure the user is offered a scan, which may store
                        // a new address for the next attempt; the dialog then closes without
                        // passing a result.
                        await ScanForDevicesAsync();
                        connection.Dispose();
                        Close();
                    }
                    else
                    {
                        // Only a driver that is not disconnected replaces the shared application
                        // connection.
                        if (connection?.Status.State != ConnectionState.Disconnected)
                        {
                            AppLogicContext.Connection.ConnectionDriver = connection;
                        }

                        // The result is read from the shared connection, so it reflects whatever
                        // driver AppLogicContext holds after the step above.
                        Close(AppLogicContext.Connection.Status.State != ConnectionState.Disconnected);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from driver creation or polling go to the log, and the dialog stays open
                // so the user can try again.
                viewModelCached.AddMessageToLog(Lang.Common_Error + ": " + ex.Message);
            }

            // Reached on every path through the try, including after Close, so the connecting
            // state is always cleared.
            viewModelCached.IsConnecting = false;
        }

        private void DeleteBluetoothComboItem(object sender, RoutedEventArgs e)
        {
            // The handler belongs to a hyperlink inside a history item, and that hyperlink's
            // DataContext holds the serial number string.
            var hyperlink = sender as Hyperlink;
            if (hyperlink == null)
            {
                return;
            }
            var serialNumber = hyperlink.DataContext as string;
            // The serial number and its stored address are removed together so the history list
            // and the address map stay in step.
            ViewModel.SerialNumbersHistory.Remove(serialNumber);
            if (serialNumber != null && ViewModel.BluetoothAddressHistory.ContainsKey(serialNumber))
            {
                ViewModel.BluetoothAddressHistory.Remove(serialNumber);
            }
            ViewModel.SaveSettings();
        }

        private async Task<bool> CheckBleAdapterAndRetrieveBleAddressAsync()
        {
            var bluetoothAdapterIsPresent = await CheckBleAdapterAsync();
            if (!bluetoothAdapterIsPresent)
            {
                await WpfUtilities.ShowErrorMessageBox(this, Lang.Connect_BluetoothAdapterNotPresent);
                return false;
            }

            if (string.IsNullOrEmpty(ViewModel.SerialNumber))
            {
                await WpfUtilities.ShowErrorMessageBox(this, Lang.Connect_PleaseSpecifyInstrumentSerialNumber);
                return false;
            }

            long val;
            // A stored address for this serial number overrides the current one; if none is
            // stored, the current address is kept and validated as is.
            if (ViewModel.BluetoothAddressHistory.TryGetValue(ViewModel.SerialNumber, out val))
            {
                ViewModel.BluetoothAddress = val;
            }

            if (!ViewModel.IsValidBluetoothAddress(ViewModel.BluetoothAddress))
            {
                // Without a valid address the user is informed and a scan is started, and false is
                // returned. Connecting does not resume on its own, so the user must press connect
                // again after picking a device.
                await MessageBoxEx.ShowAsync(this, Lang.Connect_ValidBluetoothAddressNotAvailable, Lang.Common_Information, 0, -1, null, null, MessageBoxIcon.Information);
                await ScanForDevicesAsync();
                return false;
            }

            return true;
        }

        private async void RepairInstrument(object sender, RoutedEventArgs e)
        {
            // The repair dialog receives the serial port under the same visibility rule as
            // connecting, along with the current connection type and address.
            await new RepairInstrumentWithoutFirmwareDialog(ViewModel.Windows7SerialPort.IsVisible ? ViewModel.Windows7SerialPort.SelectedNativeValue : null,
                ViewModel.ConnectionType.SelectedNativeValue, ViewModel.BluetoothAddress).ShowAsync(this);
        }

        private async void ScanForDevices(object sender, RoutedEventArgs e)
        {
            await ScanForDevicesAsync();
        }

        /// <summary>
        /// Lets the user pick an instrument found by a scan over the chosen connection; its serial
        /// number (and, over internal BLE, its address, kept in the history) replaces the entry.
        /// </summary>
        private async Task ScanForDevicesAsync()
        {
            var dialog = new ScanForDevicesDialog(ViewModel.Windows7SerialPort.IsVisible ? ViewModel.Windows7SerialPort.SelectedNativeValue : null,
                ViewModel.ConnectionType.SelectedNativeValue);
            var serialNumber = await dialog.ShowAsync(this);
            // null means the scan dialog was dismissed without a choice, and nothing is changed.
            if (serialNumber == null)
                return;

            ViewModel.SerialNumber = serialNumber;
            // Only a device found with an address updates the address, the history map and the
            // saved settings; otherwise just the serial number field is replaced.
            if (dialog.ViewModel.DetectedBluetoothAddresses.TryGetValue(serialNumber, out var bluetoothAddress))
            {
                ViewModel.BluetoothAddress = bluetoothAddress;
                ViewModel.BluetoothAddressHistory[serialNumber] = bluetoothAddress;
                ViewModel.SaveSettings();
            }
        }

        private async Task<bool> CheckBleAdapterAsync()
        {
            try
            {
                // accessing GetRadiosAsync will throw an exception on operating systems that don't have native ble support (win7) so we catch Exception
                var radios = await Radio.GetRadiosAsync();
                // Only the first Bluetooth radio is considered; having none counts as no adapter.
                var bluetoothRadio = radios.FirstOrDefault(r => r.Kind == RadioKind.Bluetooth);
                if (bluetoothRadio == null)
                {
                    return false;
                }
                if (bluetoothRadio.State == RadioState.On)
                {
                    return true;
                }
                else
                {
                    // Tries to switch the radio on, and reports success only when the system
                    // allows it.
                    var result = await bluetoothRadio.SetStateAsync(RadioState.On);
                    return result == RadioAccessStatus.Allowed;
                }
            }
            catch (Exception)
            {
                // Any failure here, including a missing radio API, is treated as no usable
                // adapter.
                return false;
            }
        }
    }
}
