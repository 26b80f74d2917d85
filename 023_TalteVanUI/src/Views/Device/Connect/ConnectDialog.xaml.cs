/*
 * Runs a dialog that connects to a handheld over USB, over Bluetooth by serial number, or through
 * a paired device's COM port, and hands the resulting communicator to the main window. Each
 * connect button first tidies its input and then calls ConnectInternal. ConnectInternal runs the
 * blocking connect on a worker thread and sends progress messages back to the UI thread through
 * the dispatcher. After a successful connect, the serial number or port used is added to the
 * model's history and the settings are saved. The delete links remove history entries and save as
 * well.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using TalteVan.Framework.Communication.Handheld;
using TalteVan.UI.Controls.SmartDialog;

namespace TalteVan.UI.Views.Device.Connect
{
  public partial class ConnectDialog : SmartDialogWithModelBase<ConnectDialogModel>
  {
    public ConnectDialog()
    {
      InitializeComponent();
      // The 20-character input limit matches the truncation to 20 in the BluetoothSerialNumber
      // setter and in PairedDeviceConnectClick.
      Loaded += (param0, param1) =>
      {
        UIUtilities.SetMaxTextLength(_bluetoothSerialNumber, 20);
        UIUtilities.SetMaxTextLength(_pairedDeviceComPort, 20);
      };
      ViewModel = new ConnectDialogModel();
    }

    private void CancelButtonClick(object sender, RoutedEventArgs e)
    {
      Close();
    }

    private void DeleteBluetoothComboItem(object sender, RoutedEventArgs e)
    {
      var hyperlink = sender as Hyperlink;
      if (hyperlink == null)
        return;

      // The entry is removed from the history, then from the connection manager's cache, and the
      // change is persisted straight away.
      var serialNumber = hyperlink.DataContext as string;
      ViewModel.BluetoothSerialNumbersHistory.Remove(serialNumber);
      HandheldConnectionManager.RemoveDeviceFromCache(serialNumber);
      ViewModel.SaveSettings();
    }

    private void DeletePairedDeviceComboItem(object sender, RoutedEventArgs e)
    {
      var hyperlink = sender as Hyperlink;
      if (hyperlink == null)
        return;

      var comPort = hyperlink.DataContext as string;
      ViewModel.PairedDeviceComPortsHistory.Remove(comPort);
      ViewModel.SaveSettings();
    }

    private async void UsbConnectClick(object sender, RoutedEventArgs e)
    {
      // Clearing both flags makes the SaveSettings call after connecting record USB as the chosen
      // mode.
      ViewModel.IsBluetoothSelected = false;
      ViewModel.IsPairedDeviceSelected = false;
      await ConnectInternal(null, null);
    }

    private async void BluetoothConnectClick(object sender, RoutedEventArgs e)
    {
      if (!string.IsNullOrWhiteSpace(ViewModel.BluetoothSerialNumber))
      {
        // The number is upper-cased before connecting, so the model and the history receive the
        // upper-case form.
        var bluetoothSerialNumber = ViewModel.BluetoothSerialNumber.ToUpperInvariant();
        await ConnectInternal(bluetoothSerialNumber, null);
      }
    }

    private async void PairedDeviceConnectClick(object sender, RoutedEventArgs e)
    {
      if (!string.IsNullOrWhiteSpace(ViewModel.PairedDeviceComPort))
      {
        int comNumber;
        // A bare number becomes a port name, for example "5" becomes "COM5", while "COM5" starts
        // with a letter and is left unchanged. The digit check on the first character stops inputs
        // with a leading sign or space, such as "+5", from being turned into a port name.
        if (!string.IsNullOrEmpty(ViewModel.PairedDeviceComPort)
          && (ViewModel.PairedDeviceComPort[0] >= '0' && ViewModel.PairedDeviceComPort[0] <= '9')
          && int.TryParse(ViewModel.PairedDeviceComPort, System.Globalization.NumberStyles.Integer,
            System.Globalization.NumberFormatInfo.InvariantInfo, out comNumber))
        {
          ViewModel.PairedDeviceComPort = "COM" + comNumber.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
        }
        // Long port names are cut to the same 20 characters as the text box limit.
        if (!string.IsNullOrEmpty(ViewModel.PairedDeviceComPort) && ViewModel.PairedDeviceComPort.Length > 20)
        {
          ViewModel.PairedDeviceComPort = ViewModel.PairedDeviceComPort.Substring(0, 20);
        }
        var pairedDeviceSerialPort = ViewModel.PairedDeviceComPort.ToUpperInvariant();
        await ConnectInternal(null, pairedDeviceSerialPort);
      }
    }

    private async Task ConnectInternal(string bluetoothSerialNumber, string pairedDeviceSerialPort)
    {
      // The IsConnecting flag stays set for the whole attempt and is cleared at the end after both
      // failure and success.
      ViewModel.IsConnecting = true;
      ViewModel.ClearLog();

      HandheldCommunicator communicator = null;
      try
      {
        // Both callbacks are raised on the worker thread, and Dispatcher.Invoke holds that thread
        // until the model update has run on the UI thread.
        HandheldConnectionManagerProgressCallbackDelegate progressCallback =
          (message, progressPercent) => AppContext.Dispatcher.Invoke(() => ViewModel.UpdateProgress(message, progressPercent));
        // This callback is passed only for Bluetooth connects. It remembers the number only when
        // it has this prefix and is not already in the history, compared without regard to case.
        Action successCallback = () => AppContext.Dispatcher.Invoke(() =>
        {
          ViewModel.BluetoothSerialNumber = bluetoothSerialNumber;
          if (bluetoothSerialNumber.StartsWith("FT2H", StringComparison.OrdinalIgnoreCase)
            && !ViewModel.BluetoothSerialNumbersHistory.Any(sn => sn.Equals(bluetoothSerialNumber, StringComparison.OrdinalIgnoreCase)))
          {
            ViewModel.BluetoothSerialNumbersHistory.Add(bluetoothSerialNumber);
          }
          ViewModel.SaveSettings();
        });
        // The communicator is assigned inside the closure so that the catch block can dispose a
        // connection that was obtained before a later step failed.
        await Task.Run(() =>
        {
          if (bluetoothSerialNumber != null)
          {
            communicator = HandheldConnectionManager.ConnectToBluetooth(
              bluetoothSerialNumber, progressCallback, successCallback);
          }
          else if (pairedDeviceSerialPort != null)
          {
            communicator = HandheldConnectionManager.ConnectToSerialPort(pairedDeviceSerialPort, progressCallback);
          }
          else
          {
            communicator = HandheldConnectionManager.ConnectToUsb(progressCallback);
          }
        });

        // On the Bluetooth path the history is saved by successCallback, so only the port and USB
        // paths save here.
        if (bluetoothSerialNumber == null)
        {
          if (pairedDeviceSerialPort != null)
          {
            ViewModel.PairedDeviceComPort = pairedDeviceSerialPort;
            if (!ViewModel.PairedDeviceComPortsHistory.Any(cp =>
              cp.Equals(pairedDeviceSerialPort, StringComparison.OrdinalIgnoreCase)))
            {
              ViewModel.PairedDeviceComPortsHistory.Add(pairedDeviceSerialPort);
            }
            ViewModel.SaveSettings();
          }
          else
          {
            ViewModel.SaveSettings();
          }
        }

        // If the dialog was closed during the attempt, the new connection is disposed instead of
        // being opened, and the method returns before IsConnecting is reset.
        if (IsClosed)
        {
          communicator.Dispose();
          return;
        }

        AppContext.MainWindow.ViewModel.OpenContentView(new DeviceViewModel(communicator));
        // The dialog stays open for one second after the device view opens, and only then closes.
        await Task.Delay(TimeSpan.FromSeconds(1));
        Close();
      }
      catch (Exception)
      {
        // Any exception disposes a partly obtained connection and resets the progress to -1. The
        // log is kept, because a null message appends nothing.
        if (communicator != null)
          communicator.Dispose();
        ViewModel.UpdateProgress(null, -1);
      }
      ViewModel.IsConnecting = false;
    }
  }
}
