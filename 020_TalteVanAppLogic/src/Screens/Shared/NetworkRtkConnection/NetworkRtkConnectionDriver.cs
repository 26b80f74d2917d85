/*
 * Holds an NTRIP client and the current network RTK connection status. Assigning a status that
 * compares unequal to the stored one raises StatusChanged. Disposing resets the status to
 * Disconnected. A repeated Dispose call returns at once.
 */
using System;
using TalteVan.AppLogic.Ntrip;

namespace TalteVan.AppLogic.Screens.Shared.NetworkRtkConnection
{
  public class NetworkRtkConnectionDriver : IDisposable
  {
    public NtripClient NtripClient { get; set; } = new NtripClient();

    private NetworkRtkConnectionStatus _status = new NetworkRtkConnectionStatus(NetworkRtkConnectionState.Disconnected);

    public NetworkRtkConnectionStatus Status
    {
      get => _status;
      protected set
      {
        if (_status == value)
          return;

        _status = value;
        StatusChanged?.Invoke(this, new EventArgs());
      }
    }

    public EventHandler StatusChanged;

    protected bool IsDisposed { get; private set; } = false;

    /// <summary>
    /// With isDisposing true, the reset goes through the Status setter, so subscribers are told
    /// about the change. With false, only the field is written and no event is raised.
    /// </summary>
    protected virtual void Dispose(bool isDisposing)
    {
      if (isDisposing)
      {
        Status = new NetworkRtkConnectionStatus(NetworkRtkConnectionState.Disconnected);
      }
      else
      {
        _status = new NetworkRtkConnectionStatus(NetworkRtkConnectionState.Disconnected);
      }
    }

    public void Dispose()
    {
      if (IsDisposed)
        return;
      IsDisposed = true;

      Dispose(true);
    }
  }
}
