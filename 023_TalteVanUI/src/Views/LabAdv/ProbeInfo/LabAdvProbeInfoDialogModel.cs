/*
 * View model for a dialog that reads a connected probe's information and license state. Outside
 * the designer, the configured constructor starts a background thread that keeps switching the
 * probe driver to diagnostics mode, waits 250 ms and asks the dispatcher to fetch ProbeInfo. It
 * stops once a result is seen or Dispose sets the shared flag, and always switches the driver off.
 * Each fetched ProbeInfo sets IsLicensed and clears the wait message.
 */
using System;
using System.Threading;
using TalteVan.Framework.Communication.Probe;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Probe;
using TalteVan.Localization;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Views.LabAdv.Data;
using TalteVan.UI.Views.LabAdv.Tools;

namespace TalteVan.UI.Views.LabAdv.ProbeInfo
{
    public class LabAdvProbeInfoDialogModel : ModelBase, IDisposable
    {
        private TalteVan.Framework.Data.Probe.ProbeInfo _probeInfo;
        private bool _isLicensed;
        private bool _isDisposed;

        /// <summary>
        /// Fills sample values only in the designer, so bindings have data to show.
        /// </summary>
        public LabAdvProbeInfoDialogModel()
        {
            if (!UIConstants.IsInDesignMode) return;
            ProbeInfo = new TalteVan.Framework.Data.Probe.ProbeInfo("FT-ADV", "1234", "1.11", 2, new BeamStatistics[0], false, XyzData.UndefinedValue,
                1, 1, null);
        }

        public LabAdvProbeInfoDialogModel(LabAdvConfiguration configuration)
        {
            // In the designer no driver is opened, so ProbeCommunicator and Status stay null.
            if (UIConstants.IsInDesignMode) return;

            Status = new LabAdvOperationStatusPanelModel(Lang.HH_Other_PleaseWait, null);
            ProbeCommunicator = new LabAdvProbeCommunicatorModel(configuration);

            new Thread(() =>
                {
                    try
                    {
                        while (!_isDisposed)
                        {
                            ProbeCommunicator.Driver.Mode = ProbeOperationMode.Diagnostics;
                            Thread.Sleep(250);

                            // InvokeAsync does not wait, so the check below can see the result of
                            // an earlier pass. The loop then repeats until a non-null ProbeInfo is
                            // visible.
                            AppContext.Dispatcher.InvokeAsync(() =>
                                {
                                    ProbeInfo = ProbeCommunicator.Driver.GetProbeInfo();
                                    if (ProbeInfo != null)
                                    {
                                        // License validity depends only on the serial number the
                                        // probe reports.
                                        IsLicensed = LabAdvLicenseManager.CheckLicense(ProbeInfo.SerialNumber);
                                        Status.Message = null;
                                    }
                                });

                            if (ProbeInfo != null) break;
                        }
                    }
                    finally
                    {
                        // Runs on normal exit, on disposal and on exceptions, so the probe does
                        // not stay in diagnostics mode.
                        ProbeCommunicator.Driver.Mode = ProbeOperationMode.Off;
                    }
                })
            { IsBackground = true }.Start();
        }

        public LabAdvProbeCommunicatorModel ProbeCommunicator { get; private set; }

        public TalteVan.Framework.Data.Probe.ProbeInfo ProbeInfo
        {
            get { return _probeInfo; }
            private set { SetProperty(ref _probeInfo, value, "ProbeInfo"); }
        }

        public bool IsLicensed
        {
            get { return _isLicensed; }
            private set { SetProperty(ref _isLicensed, value, "IsLicensed"); }
        }

        public LabAdvOperationStatusPanelModel Status { get; private set; }

        /// <summary>
        /// Setting the flag ends the polling loop at its next check. Repeated calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed) return;
            _isDisposed = true;

            if (ProbeCommunicator != null) ProbeCommunicator.Dispose();
        }
    }
}
