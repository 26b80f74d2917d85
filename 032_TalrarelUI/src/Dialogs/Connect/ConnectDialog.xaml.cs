/*
 * Finds instruments and turns the result into the dialog's answer. Scan marks the model as
 * searching, runs the port scan on a worker task that polls the model's IsCancelled flag, and
 * passes the devices back to the model on the UI thread. The answer is SelectedDeviceDialogResult
 * plus DialogResult, set by the scan itself when it finds at most one instrument, or by OK.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;
using Talrarel.Globals;
using Talrarel.Globals.Localization;

namespace Talrarel.UI.Dialogs.Connect
{
    /// <summary>
    /// Interaction logic for ConnectDialog.xaml: scans the serial ports (or the one port given) for
    /// instruments and lets the user pick one. A single instrument found is taken at once. Baud
    /// rates below 57600 are scanned as the settings say: always, never, or after asking when the
    /// quick scan finds nothing.
    /// </summary>
    public sealed partial class ConnectDialog : MvvmWindow<ConnectDialogModel>
    {
        /// <summary>
        /// With no port number, every serial port is scanned.
        /// </summary>
        public ConnectDialog(IResolver resolver)
            : this(resolver, null)
        {
        }

        public ConnectDialog(IResolver resolver, int? manualComPortNumber)
        {
            InitializeComponent();
            ViewModel = new ConnectDialogModel(resolver, manualComPortNumber);
            // The first scan starts once the window is shown; it includes baud rates below 57600
            // only when the setting is Always.
            Loaded += (sender, e) => Scan(AppSettings.ScanBaudRatesBelow57600 == ScanBaudRatesBelow57600.Always);
        }

        private void Scan(bool searchForDevicesAtBaudRatesBelow57600)
        {
            ViewModel.IsSearching = true;
            // The status names the port when one was given, formatted with the current culture.
            ViewModel.StatusText = ViewModel.ManualComPortNumber == null
                ? Lang.Connect_Searching
                : string.Format(CultureInfo.CurrentCulture, Lang.Connect_SearchingOnPort, ViewModel.ManualComPortNumber);
            // The scan runs off the UI thread; the continuation is bound to the synchronization
            // context captured here, so Scan must be called on the UI thread for the model and
            // window updates to happen there.
            Task.Factory.StartNew(() =>
            {
                IList<ConnectionInfo> devices = Scanner.DetectConnectedDevices(searchForDevicesAtBaudRatesBelow57600, true, () => ViewModel.IsCancelled, ViewModel.ManualComPortNumber);
                return Tuple.Create(devices, Scanner.DetectSystemInYBoot);
            }).ContinueWith(task =>
            {
                ViewModel.IsSearching = false;
                // After Cancel the result is dropped and DialogResult is left alone.
                if (ViewModel.IsCancelled)
                {
                    return;
                }

                if (task.IsFaulted)
                {
                    ViewModel.StatusText = null;
                    // A known error type is reported and the dialog closes; any other is rethrown
                    // on the UI thread.
                    if (!GlobalUtilities.HandleCommonExceptionTypes(this, task.Exception.GetBaseException()))
                    {
                        throw task.Exception.GetBaseException();
                    }
                    Close();
                    return;
                }

                ViewModel.DetectSystemInYBoot = task.Result.Item2;
                ViewModel.SetFoundDevices(task.Result.Item1);
                ViewModel.StatusText = null;
                // Only a quick scan with no devices and the AskIfNoDevicesFound setting offers the
                // full scan. The rescan passes true, so this question is asked at most once.
                if (ViewModel.Devices.Count == 0 && !searchForDevicesAtBaudRatesBelow57600
                    && AppSettings.ScanBaudRatesBelow57600 == ScanBaudRatesBelow57600.AskIfNoDevicesFound
                    && MessageBox.Show(this, Lang.Connect_QuickScanDidNotFindAnyDevicesRunFullScan, "TalteVan IQ: Intelligent Flow", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    Scan(true);
                    return;
                }

                // With no device SelectedDevice is null and DialogResult becomes false; with
                // exactly one it is taken and DialogResult becomes true. Two or more wait for the
                // user's choice and OK.
                if (ViewModel.Devices.Count <= 1)
                {
                    ViewModel.SelectedDeviceDialogResult = ViewModel.SelectedDevice;
                    DialogResult = ViewModel.SelectedDeviceDialogResult != null;
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            // OK does nothing while a scan runs or before a device is selected.
            if (ViewModel.IsSearching || ViewModel.SelectedDevice == null)
            {
                return;
            }

            ViewModel.SelectedDeviceDialogResult = ViewModel.SelectedDevice;
            DialogResult = true;
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            // The running scan sees this through its polled lambda, and its continuation then
            // returns early.
            ViewModel.IsCancelled = true;
            ViewModel.SelectedDeviceDialogResult = null;
        }
    }
}
