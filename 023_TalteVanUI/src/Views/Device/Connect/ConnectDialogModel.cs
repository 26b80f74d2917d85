/*
 * Holds the connect dialog's state: the selected connection mode, the typed Bluetooth serial
 * number and COM port, their histories, and a progress log with a percentage. The constructor
 * loads this state from the "Connection" property bag of the application settings. SaveSettings
 * writes all of it back and is called by the dialog after connects and deletions. The setters for
 * Bluetooth and paired-device selection keep the two modes mutually exclusive.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using TalteVan.Globals.Persistence;
using TalteVan.UI.Mvvm;

namespace TalteVan.UI.Views.Device.Connect
{
  public class ConnectDialogModel : ModelBase
  {
    private bool _isBluetoothSelected;
    private bool _isPairedDeviceSelected;
    private string _bluetoothSerialNumber;
    private string _pairedDeviceComPort;
    private bool _isConnecting;
    private string _log;
    /// <summary>
    /// A value of -1 means no progress to show; ClearLog and a failed connect both reset it to -1.
    /// </summary>
    private int _progressPercent = -1;

    public ConnectDialogModel()
    {
      // In design mode the constructor returns early, so both histories stay null.
      if (UIConstants.IsInDesignMode)
      {
        _isBluetoothSelected = true;
        _isPairedDeviceSelected = true;
        _log = "log";
        return;
      }

      var props = AppSettings.ControlSettings.GetPropertyBag("Connection", new PropertyBag());
      _isBluetoothSelected = props.GetBool("IsBluetoothSelected", false);
      _isPairedDeviceSelected = props.GetBool("IsPairedDeviceSelected", false);

      // The history is sorted only when it is loaded; later additions go to the end and are sorted
      // again at the next load.
      BluetoothSerialNumbersHistory = new ObservableCollection<string>((props.GetStringArray("ConnectDialogBluetoothSerialNumbers", null) ?? new string[0])
        .OrderBy(sn => sn).ToArray());
      var lastBluetoothSerialNumber = props.GetString("LastBluetoothSerialNumber", null);
      // The last number is restored only if it is still in the history, and a missing setting
      // gives null, which the history does not contain.
      if (BluetoothSerialNumbersHistory.Contains(lastBluetoothSerialNumber))
      {
        _bluetoothSerialNumber = lastBluetoothSerialNumber;
      }

      var lastPairedDeviceComPort = props.GetString("LastPairedDeviceComPort", null);
      PairedDeviceComPortsHistory = new ObservableCollection<string>((props.GetStringArray("ConnectDialogPairedDevicesComPorts", null) ?? new string[0])
        .OrderBy(sn => sn).ToArray());
      if (PairedDeviceComPortsHistory.Contains(lastPairedDeviceComPort))
      {
        _pairedDeviceComPort = lastPairedDeviceComPort;
      }

      // When the option is hidden, the selection is forced off through the setter, so bindings are
      // notified.
      IsPairedDeviceAllowed = AppSettings.ShowPairedDeviceConnectionOption;
      if (!IsPairedDeviceAllowed)
        IsPairedDeviceSelected = false;
    }

    public bool IsBluetoothSelected
    {
      get { return _isBluetoothSelected; }
      set
      {
        // SetProperty returns false when the value is unchanged, which ends the back-and-forth:
        // setting this to true sets IsPairedDeviceSelected to false, and that setter does not set
        // this one back.
        if (!SetProperty(ref _isBluetoothSelected, value))
          return;

        if (_isBluetoothSelected)
        {
          IsPairedDeviceSelected = false;
        }
      }
    }

    public bool IsPairedDeviceAllowed { get; private set; }

    public bool IsPairedDeviceSelected
    {
      get { return _isPairedDeviceSelected; }
      set
      {
        if (!SetProperty(ref _isPairedDeviceSelected, value))
          return;

        if (_isPairedDeviceSelected)
        {
          IsBluetoothSelected = false;
        }
      }
    }

    public ObservableCollection<string> BluetoothSerialNumbersHistory { get; private set; }

    public string BluetoothSerialNumber
    {
      get { return _bluetoothSerialNumber; }
      set
      {
        // Input is truncated rather than rejected; for example, a 25-character entry keeps its
        // first 20 characters.
        if (!string.IsNullOrEmpty(value) && value.Length > 20)
        {
          value = value.Substring(0, 20);
        }
        SetProperty(ref _bluetoothSerialNumber, value);
      }
    }

    public ObservableCollection<string> PairedDeviceComPortsHistory { get; private set; }

    public string PairedDeviceComPort
    {
      get { return _pairedDeviceComPort; }
      set { SetProperty(ref _pairedDeviceComPort, value); }
    }

    public bool IsConnecting
    {
      get { return _isConnecting; }
      set { SetProperty(ref _isConnecting, value); }
    }

    public string Log
    {
      get { return _log; }
      private set { SetProperty(ref _log, value); }
    }

    public int ProgressPercent
    {
      get { return _progressPercent; }
      private set { SetProperty(ref _progressPercent, value); }
    }

    public void UpdateProgress(string message, int? progressPercent)
    {
      if (!string.IsNullOrWhiteSpace(message))
      {
        // A separator is added only between entries: logging "A" to an empty log gives "A", and
        // then logging "B" gives "A\r\nB".
        Log = Log + (string.IsNullOrWhiteSpace(Log) ? "" : "\r\n") + message;
      }
      // A null percentage leaves the progress bar unchanged.
      if (progressPercent != null)
      {
        ProgressPercent = progressPercent.Value;
      }
    }

    public void ClearLog()
    {
      Log = "";
      ProgressPercent = -1;
    }

    public void SaveSettings()
    {
      // The bag is built from scratch, so it holds only these six keys.
      var props = new PropertyBag();
      props.SetBool("IsBluetoothSelected", _isBluetoothSelected);
      props.SetBool("IsPairedDeviceSelected", _isPairedDeviceSelected);
      props.SetStringArray("ConnectDialogBluetoothSerialNumbers", BluetoothSerialNumbersHistory.ToArray());
      props.SetStringArray("ConnectDialogPairedDevicesComPorts", PairedDeviceComPortsHistory.ToArray());
      props.SetString("LastBluetoothSerialNumber", _bluetoothSerialNumber);
      props.SetString("LastPairedDeviceComPort", _pairedDeviceComPort);
      AppSettings.ControlSettings.SetPropertyBag("Connection", props);
      AppSettings.Save();
    }
  }
}
