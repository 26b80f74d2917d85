/*
 * Resets the probe communicator's settings, switches it into forced firmware upgrade mode, and
 * closes the view once that mode ends. A background thread checks the mode every 100 ms. When it
 * reads Off, it pops the view through AppContext.SafeInvoke, only if the view is still on top, and
 * stops. The loop also stops when the view is disposed.
 */
using System.Threading;
using TalteVan.Framework.Communication.Probe;
using TalteVan.Localization;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;

namespace TalteVan.UI.Views.Utilities.SystemMaintenance.ForceProbeUpgrade
{
    public class ForceProbeUpgradeView : View
    {
        public ForceProbeUpgradeView()
            : base(Lang.HH_Utilities_SystemMaintenance_ForceProbeUpgrade_Title)
        {
            InitializeComponent();

            AppContext.ProbeCommunicator.ResetSettingsToDefaults();
            AppContext.ProbeCommunicator.Mode = ProbeOperationMode.ForceFirmwareUpgrade;

            new Thread(() =>
                {
                    while (!IsDisposed)
                    {
                        Thread.Sleep(100);
                        if (AppContext.ProbeCommunicator.Mode != ProbeOperationMode.Off)
                        {
                            continue;
                        }
                        AppContext.SafeInvoke(() =>
                            {
                                if (IsTopView)
                                {
                                    Navigator.PopView();
                                }
                            });
                        break;
                    }
                })
            { IsBackground = true }.Start();
        }

        public void InitializeComponent()
        {
            AddChild(new Label(UIConstants.DefaultScrollArea) { Text = Lang.HH_ProbeUpgrade_UpgradingProbeFirmware });
            LeftSoftButton = AddChild(new Button(Lang.SS_Common_Cancel, ButtonType.SoftLeft, UIUtilities.LoadGlobalImage("Icons/Cancel.png"), (sender, e) => 
                {
                    if (IsTopView)
                    {
                        Navigator.PopView();
                    }
                }));
        }

        protected override void Dispose(bool disposing)
        {
            if (IsDisposed)
            {
                return;
            }
            // Returns the probe to Off before the base marks the view disposed, so a repeated
            // Dispose leaves the mode alone.
            AppContext.ProbeCommunicator.Mode = ProbeOperationMode.Off;
            base.Dispose(disposing);
        }
    }
}
