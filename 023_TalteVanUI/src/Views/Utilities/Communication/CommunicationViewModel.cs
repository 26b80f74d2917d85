/*
 * Keeps desktop communication on while alive and publishes a status string. The constructor
 * switches the communicator mode on and starts a background thread that, once a second until
 * Dispose sets the flag, builds a status: awaiting-connection text plus the handheld serial
 * number, or the connected client name and connection type. Status is set through SafeInvoke only
 * when the text changes. Dispose sets the flag and switches the mode off; the thread ends at its
 * next loop check.
 */
using System;
using System.Threading;
using TalteVan.Framework;
using TalteVan.Framework.Communication.Desktop;
using TalteVan.Localization;
using TalteVan.UI.Core;
using TalteVan.UI.Mvvm;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Framework.Communication;

namespace TalteVan.UI.Views.Utilities.Communication
{
    public class CommunicationViewModel : ModelBase, IDisposable
    {
        private string _status;
        private bool _isDisposed;

        public CommunicationViewModel()
        {
            AppContext.DesktopCommunicator.Mode = DesktopCommunicatorMode.CommunicationOn;
            var statusUpdate = new Thread(delegate()
                                          {
                                              // In test mode the thread ends at once, so Status
                                              // stays null.
                                              if (UITesting.IsInTestMode)
                                                  return;

                                              while (!_isDisposed)
                                              {
                                                  // Get connection status.
                                                  string status;
                                                  ConnectionType connectionType = AppContext.DesktopCommunicator.ConnectionType;
                                                  if (connectionType == ConnectionType.None)
                                                      status = Lang.HH_Communication_AwaitingConnectionInstructions + "\r\n" +
                                                               (AppSettings.FontSize <= 10 ? "\r\n" : "") + Lang.HH_About_SerialNumber +
                                                               ": " + FrameworkSettings.GetHandheldInfo().SerialNumber;
                                                  else
                                                  {
                                                      string clientName = AppContext.DesktopCommunicator.ConnectedClientName;
                                                      // A missing client name is shown as the localized
                                                      // "unknown" text.
                                                      status = Lang.HH_Communication_ConnectedTo + " " + (clientName ?? Lang.SS_Common_Unknown) +
                                                               " (" + connectionType.Translate() + ")";
                                                  }

                                                  // Update status.
                                                  if (Status != status)
                                                      AppContext.SafeInvoke(() => Status = status);

                                                  // One-second polling interval; after Dispose the
                                                  // loop can still finish its current pass before it
                                                  // stops.
                                                  Thread.Sleep(1000);
                                              }
                                          }) { IsBackground = true };
            statusUpdate.Start();
        }

        public string Status
        {
            get { return _status; }
            private set { SetProperty(ref _status, value, "Status"); }
        }

        public void Dispose()
        {
            // Repeated calls do nothing, so the mode is switched off only once.
            if (_isDisposed)
                return;
            _isDisposed = true;

            AppContext.DesktopCommunicator.Mode = DesktopCommunicatorMode.Off;
        }
    }
}
