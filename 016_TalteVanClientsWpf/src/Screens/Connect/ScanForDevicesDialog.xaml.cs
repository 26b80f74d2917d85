/*
 * Dialog that scans for nearby instruments and returns the serial number the user picks. The
 * constructor chooses one of two scanners by connection type: a background thread polling a
 * BluetoothLeScanner for the dongle family, or a thread running a passive Windows BLE
 * advertisement watcher. Both paths add serial numbers to the view model's DetectedSerialNumbers
 * through the dispatcher, because that collection is bound to the UI. The dongle thread stops
 * itself once the dialog is closed or has a result. The watcher thread stops only when a button
 * handler sets the stop event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using CALDAREX.Connect;
using CALDAREX.Connect.Scanners;
using TalteVan.AppLogic.Screens.Shared.HardwareUtilities;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Globals;
using Windows.Devices.Bluetooth.Advertisement;
using System.Runtime.InteropServices.WindowsRuntime;

namespace TalteVan.Clients.Wpf.Screens.Connect
{
    public partial class ScanForDevicesDialog : SmartDialogWithModelAndResult<ScanForDevicesScreenModel, string>
    {
        /// <summary>
        /// The serial port argument is read only by the dongle scanner; for internal BLE it is
        /// ignored.
        /// </summary>
        public ScanForDevicesDialog(string optionalWindows7DongleSerialPort,
                                    ConnectionType connectionType)
        {
            InitializeComponent();

            // The view model is created before either scanner starts because both scanner threads
            // write into its collections.
            ViewModel = new ScanForDevicesScreenModel();

            _connectionType = connectionType;
            if (connectionType == ConnectionType.InternalBle)
            {
                StartInternalBleScanner();
            }
            else
            {
                StartTalteVanBleScanner(optionalWindows7DongleSerialPort);
            }
        }

        // TalteVan-BLE dongle family
        void StartTalteVanBleScanner(string optionalWindows7DongleSerialPort)
        {
            // Local stop test polled by the scan thread: closing the dialog or setting a result
            // ends the loop, so the button handlers never have to signal this scanner.
            bool ShouldStop() => IsClosed || Result != null;

            var thread = new Thread(() =>
            {
                try
                {
                    // Used to check for duplicates.
                    var pendingSerialNumbers = new List<string>();
                    // allSerialNumbersFound keeps every serial ever seen, so each instrument is
                    // queued once. pendingSerialNumbers holds only those not yet handed to the UI.
                    // The lock on pendingSerialNumbers guards both lists, since the handler and
                    // the polling loop each use them.
                    var allSerialNumbersFound = new List<string>();

                    var scanner = new BluetoothLeScanner();
                    if (!string.IsNullOrWhiteSpace(optionalWindows7DongleSerialPort))
                    {
                        // When a port is given, the scanner is pointed at a serial modem address
                        // on that port; otherwise its own ModemAddress is left as it is.
                        scanner.ModemAddress = new ConnectionAddress(CALDAREX.Connect.ConnectionType.Serial, optionalWindows7DongleSerialPort, 0);
                    }
                    scanner.ScanConnectionHandler = connectionInfo =>
                    {
                        // A null report also returns here, because its State compares as null.
                        // Only instruments found available are listed.
                        if (connectionInfo?.State != ConnectionState.SensorFound)
                        {
                            return;
                        }
                        var serialNumber = connectionInfo.SerialNumber;
                        // Empty serial numbers are dropped. When the same instrument is reported
                        // twice, it is queued only the first time.
                        if (!string.IsNullOrEmpty(serialNumber))
                        {
                            lock (pendingSerialNumbers)
                            {
                                if (!allSerialNumbersFound.Contains(serialNumber))
                                {
                                    pendingSerialNumbers.Add(serialNumber);
                                    allSerialNumbersFound.Add(serialNumber);
                                }
                            }
                        }
                    };

                    try
                    {
                        while (!ShouldStop())
                        {
                            // The start check sits inside the loop, so if IsScanning turns false
                            // the scanner is restarted on the next pass, about every 10 ms.
                            if (!scanner.IsScanning)
                            {
                                scanner.Start();
                            }

                            string[] serialNumbersToAdd;
                            lock (pendingSerialNumbers)
                            {
                                // Taking a snapshot and clearing the list under the lock lets the
                                // handler keep queuing while the UI update runs outside the lock.
                                serialNumbersToAdd = pendingSerialNumbers.ToArray();
                                pendingSerialNumbers.Clear();
                            }
                            if (serialNumbersToAdd.Any())
                            {
                                // Checked again before dispatching so no items are added after
                                // closing. The same test runs once more on the UI thread, because
                                // the dialog can close between the two checks.
                                if (ShouldStop())
                                {
                                    return;
                                }

                                PlatformUtilities.DispatcherInvoke(() =>
                                {
                                    if (ShouldStop())
                                    {
                                        return;
                                    }
                                    foreach (var serialNumber in serialNumbersToAdd)
                                    {
                                        ViewModel.DetectedSerialNumbers.Add(serialNumber);
                                    }
                                });
                            }

                            // The 10 ms sleep throttles the polling; all serials queued during one
                            // pass are added to the view model together.
                            Thread.Sleep(10);
                        }
                    }
                    finally
                    {
                        // The finally stops the scanner on every exit from the loop, including the
                        // early return and exceptions.
                        scanner.Stop();
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    throw;
                }
            })
            { IsBackground = true };
            // As a background thread it does not keep the process alive if the application exits
            // while scanning.
            thread.Start();
        }


        // Internal BLE
        readonly ManualResetEvent _stopBleDeviceWatcherEvent = new ManualResetEvent(false);
        /// <summary>
        /// The button handlers read this to decide whether to set the stop event, which only the
        /// internal BLE watcher thread waits on.
        /// </summary>
        readonly ConnectionType _connectionType;
        BluetoothLEAdvertisementWatcher _bleDeviceWatcher;

        void StartInternalBleScanner()
        {
            // The event is reset before the thread starts so that an earlier signal cannot end the
            // new scan at once.
            _stopBleDeviceWatcherEvent.Reset();
            new Thread(ScanThread){Name = GetType().Name + ".ScanThread"}.Start();
        }

        /// <summary>
        /// Runs the watcher until the stop event is set. WaitOne(10) returns false on each 10 ms
        /// timeout and true once signalled, which ends the loop. An exception while starting the
        /// watcher is caught, and StopBleDeviceWatcher still runs after the try.
        /// </summary>
        void ScanThread()
        {
            try
            {
                StartBleDeviceWatcher();
                do
                {
                    // We wait 10 milliseconds in this while loop because using smaller or no wait times will drastically increase CPU and GPU usage. 
                }
                while (!_stopBleDeviceWatcherEvent.WaitOne(10));
            }
            catch (Exception)
            {
            }
            StopBleDeviceWatcher();
        }

        void StopBleDeviceWatcher()
        {
            // Returns early when no watcher was assigned, for example if creating it failed, or
            // when it was already stopped.
            if (_bleDeviceWatcher == null)
                return;
            // Unsubscribing before Stop keeps further advertisements from reaching the handler.
            // Nulling the field makes a second call return early.
            _bleDeviceWatcher.Received -= Watcher_OnAdvertisementReceived;
            _bleDeviceWatcher.Stop();
            _bleDeviceWatcher = null;
        }

        void StartBleDeviceWatcher()
        {
            // Passive mode only listens to advertisements and sends no scan requests.
            _bleDeviceWatcher = new BluetoothLEAdvertisementWatcher {ScanningMode = BluetoothLEScanningMode.Passive};
            _bleDeviceWatcher.Received += Watcher_OnAdvertisementReceived;
            _bleDeviceWatcher.Start();
        }

        void Watcher_OnAdvertisementReceived(BluetoothLEAdvertisementWatcher sender, BluetoothLEAdvertisementReceivedEventArgs args)
        {
            var localName = args.Advertisement.LocalName;
            // Only local names carrying this prefix count, and the prefix text is removed to leave
            // the serial number. For example, the prefix followed by 12345 yields 12345.
            if (localName.StartsWith("Son:RS2-RS5 "))
            {
                const string token = "Son:RS2-RS5 ";
                var detectedSerialNumber = localName.Replace(token, string.Empty);
                // Both collections are checked and filled on the UI thread. Repeated
                // advertisements from one instrument add it only once, and the first Bluetooth
                // address recorded for it is kept.
                PlatformUtilities.DispatcherInvoke(() =>
                {
                    if (!ViewModel.DetectedSerialNumbers.Contains(detectedSerialNumber))
                    {
                        ViewModel.DetectedSerialNumbers.Add(detectedSerialNumber);
                    }
                    if (!ViewModel.DetectedBluetoothAddresses.ContainsKey(detectedSerialNumber))
                    {
                        // The unsigned Bluetooth address is cast to long for storage.
                        ViewModel.DetectedBluetoothAddresses[detectedSerialNumber] = (long)args.BluetoothAddress;
                    }
                });
            }
        }


        void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            // Setting the event ends the internal watcher thread. The dongle scanner needs no
            // signal because it stops when it sees IsClosed.
            if (_connectionType == ConnectionType.InternalBle)
            {
                _stopBleDeviceWatcherEvent.Set();
            }
            Close();
        }

        void ConnectButtonClick(object sender, RoutedEventArgs e)
        {
            if (_connectionType == ConnectionType.InternalBle)
            {
                _stopBleDeviceWatcherEvent.Set();
            }
            // Unlike a double click, this closes even when nothing is selected, passing
            // SelectedSerialNumber as it is.
            Close(ViewModel.SelectedSerialNumber);
        }

        void ItemDoubleClicked(object sender, MouseButtonEventArgs e)
        {
            // A double click with no selection is ignored and the dialog stays open.
            if (!string.IsNullOrEmpty(ViewModel.SelectedSerialNumber))
            {
                if (_connectionType == ConnectionType.InternalBle)
                {
                    _stopBleDeviceWatcherEvent.Set();
                }
                Close(ViewModel.SelectedSerialNumber);
            }
        }
    }


    // Enum extensions

    public static class ConnectionTypeExtensions
    {
        /// <summary>
        /// Maps the three named connection types to localized labels; any other value falls back to
        /// DefaultTranslate.
        /// </summary>
        public static string Translate(this ConnectionType enumValue)
        {
            switch (enumValue)
            {
                case ConnectionType.TalteVanBle: return Localization.Lang.Connect_ConnectionType_TalteVanBleDongle;
                case ConnectionType.Simulated: return Localization.Lang.Connect_ConnectionType_Simulated;
                case ConnectionType.InternalBle: return Localization.Lang.Connect_ConnectionType_InternalBle;
                default: return enumValue.DefaultTranslate();
            }
        }
    }
}
