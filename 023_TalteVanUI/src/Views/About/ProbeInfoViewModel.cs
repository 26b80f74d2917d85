/*
 * Fetches probe information on a background thread and exposes it as the ProbeInfo property. The
 * thread repeats until it gets a non-null ProbeInfo or the model is disposed. Each pass configures
 * the probe from the data collection data file, switches it to data collection mode, waits 250 ms,
 * then reads the info through AppContext.SafeInvoke. However the loop ends, including by an
 * exception, the probe mode is set back to Off. Dispose only raises a flag that the loop checks at
 * the start of each pass.
 */
using TalteVan.Framework.Data.Probe;
using TalteVan.UI.Core;
using TalteVan.UI.Mvvm;
using TalteVan.Framework.UI.Mvvm;
using System;
using System.Threading;

namespace TalteVan.UI.Views.About
{
    public class ProbeInfoViewModel : ModelBase, IDisposable
    {
        private ProbeInfo _probeInfo;
        private bool _isDisposed;
        public ProbeInfoViewModel()
        {
            // In UI test mode no thread starts, so ProbeInfo stays null.
            if (UITesting.IsInTestMode)
            {
                return;
            }

            var thread = new System.Threading.Thread(() =>
                                                     {
                                                         try
                                                         {
                                                             // A Dispose during a pass does not interrupt it; the
                                                             // pass finishes its sleep and read before the flag
                                                             // is seen.
                                                             while (!_isDisposed)
                                                             {
                                                                 AppContext.ProbeCommunicator.SetSettingsToDataCollectionConfigurationOrDefaultsIfNull(AppContext.DataCollectionModel.DataFile);
                                                                 AppContext.ProbeCommunicator.Mode = TalteVan.Framework.Communication.Probe.ProbeOperationMode.DataCollection;
                                                                 Thread.Sleep(250);
                                                                 AppContext.SafeInvoke(() =>
                                                                 {
                                                                     ProbeInfo = AppContext.ProbeCommunicator.GetProbeInfo();
                                                                 });

                                                                 if (ProbeInfo != null)
                                                                 {
                                                                     break;
                                                                 }
                                                             }
                                                         }
                                                         finally
                                                         {
                                                             AppContext.ProbeCommunicator.Mode = TalteVan.Framework.Communication.Probe.ProbeOperationMode.Off;
                                                         }
                                                     });
            // As a background thread, it does not keep the process alive while the loop is still
            // polling.
            thread.IsBackground = true;
            thread.Start();
        }

        public ProbeInfo ProbeInfo
        {
            get
            {
                return _probeInfo;
            }
            private set
            {
                // Stored through ModelBase.SetProperty under the property name ProbeInfo.
                SetProperty(ref _probeInfo, value, "ProbeInfo");
            }
        }

        public void Dispose()
        {
            // Repeated calls do nothing; no thread is joined or stopped here, and the loop exits
            // on its own at its next check.
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
        }
    }
}
