/*
 * Model that exposes a connection driver, a status and a timestamped message log for data binding.
 * Assigning a new driver disposes the old one, clears the log and copies the new driver's status
 * into Status. UpdateStatus is called only from that setter.
 */
using System;
using TalteVan.Framework.UI.Mvvm;

namespace TalteVan.AppLogic.Screens.Shared.NetworkRtkConnection
{
  public class NetworkRtkConnectionModel : ModelBase
  {
    private NetworkRtkConnectionDriver _networkRtkConnectionDriver = new NetworkRtkConnectionDriver();

    public NetworkRtkConnectionDriver NetworkRtkConnectionDriver
    {
      get => _networkRtkConnectionDriver;
      set
      {
        if (_networkRtkConnectionDriver == value)
          return;

        // The old driver is disposed before the swap, so its own status drops to Disconnected and
        // raises its StatusChanged.
        _networkRtkConnectionDriver?.Dispose();

        NetworkRtkConnectionMessagesLog = null;

        SetProperty(ref _networkRtkConnectionDriver, value);
        UpdateStatus();
      }
    }

    private NetworkRtkConnectionStatus _networkRtkConnectionStatus = new NetworkRtkConnectionStatus(NetworkRtkConnectionState.Disconnected);

    public NetworkRtkConnectionStatus Status
    {
      get => _networkRtkConnectionStatus;
      set => SetProperty(ref _networkRtkConnectionStatus, value);
    }

    private void UpdateStatus()
    {
      // A null driver falls back to a fresh Disconnected status.
      Status = _networkRtkConnectionDriver?.Status ?? new NetworkRtkConnectionStatus(NetworkRtkConnectionState.Disconnected);
    }

    private string _networkRtkConnectionMessagesLog;

    public string NetworkRtkConnectionMessagesLog
    {
      get => _networkRtkConnectionMessagesLog;
      set => SetProperty(ref _networkRtkConnectionMessagesLog, value);
    }

    public void AddToLog(string message)
    {
      // Each entry starts with a CRLF and a space, so even the first entry begins on a new line. A
      // null log concatenates as empty. For example, "Connected" at 14:05:09 local time appends
      // "\r\n 14:05:09  Connected".
      NetworkRtkConnectionMessagesLog += $"\r\n {DateTime.Now:HH:mm:ss}  {message}";
    }

    public NetworkRtkConnectionModel()
    {
    }
  }
}
