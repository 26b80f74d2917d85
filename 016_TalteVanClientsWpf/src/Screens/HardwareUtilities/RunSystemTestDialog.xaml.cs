/*
 * Runs a system test over a C4 connection holder in a dialog. It is built either from the hardware
 * utilities model, which supplies the holder and a busy status to block the UI, or from a bare
 * holder, where no busy status is touched. The null-conditional calls turn the start and finish of
 * the block into no-ops in the second case. Closing is refused while the screen model is busy.
 */
using System;
using System.ComponentModel;
using TalteVan.AppLogic.Screens.Shared.HardwareUtilities;
using TalteVan.Clients.Wpf.Controls;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf.Screens.HardwareUtilities
{
    public partial class RunSystemTestDialog : SmartDialogWithModel<RunSystemTestScreenModel>
    {
        public RunSystemTestDialog(HardwareUtilitiesScreenModel hardwareUtilities) : this(hardwareUtilities, null)
        {
        }

        public RunSystemTestDialog(C4ConnectionHolder c4ConnectionHolder) : this(null, c4ConnectionHolder)
        {
        }

        private RunSystemTestDialog(HardwareUtilitiesScreenModel hardwareUtilities, C4ConnectionHolder c4ConnectionHolder)
        {
            InitializeComponent();

            hardwareUtilities?.BusyStatus.StartUIBlockingOperation(Lang.Common_SystemTest);
            try
            {
                // The holder from the hardware utilities model wins; the separately passed holder
                // is used only when that model is null.
                ViewModel = new RunSystemTestScreenModel(hardwareUtilities?.C4ConnectionHolder ?? c4ConnectionHolder, () =>
                {
                    hardwareUtilities?.BusyStatus.FinishUIBlockingOperation();
                });
            }
            catch
            {
                // Ends the block when the screen model cannot be created, since its finishing
                // callback would then never run.
                hardwareUtilities?.BusyStatus.FinishUIBlockingOperation();
                throw;
            }
        }

        protected override async void OnClosing(CancelEventArgs e)
        {
            if (ViewModel?.BusyStatus.IsBusy == true)
            {
                // Set before the await, since the async void handler hands control back to the
                // close logic at that point.
                e.Cancel = true;
                await MessageBoxEx.ShowAsync(
                    this,
                    ViewModel.BusyStatus.IsBusy ? Lang.Common_PleaseWaitForTheCurrentOperationToFinish : Lang.Common_PleaseFinishTheCurrentOperation,
                    Lang.Common_Error,
                    icon: MessageBoxIcon.Error);
            }

            base.OnClosing(e);
        }
    }
}
