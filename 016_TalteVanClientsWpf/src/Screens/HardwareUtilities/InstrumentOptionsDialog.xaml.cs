/*
 * Dialog for instrument options on the current connection: enabling an option by code, configuring
 * the GPS for either mode, and pairing an RTK base. The constructor marks the parent
 * hardware-utilities screen busy and gives the view model a callback that ends that busy state, so
 * the parent stays blocked until the view model invokes it. Each GPS or pairing action asks for
 * confirmation, runs inside a blocking operation on the dialog's own BusyStatus, and reports
 * success or the error in a message box. It then refreshes which controls are enabled. Closing is
 * refused while that BusyStatus is busy.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TalteVan.AppLogic.Screens.Shared.HardwareUtilities;
using TalteVan.Clients.Wpf.Controls;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Framework.UI.InputFields;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf.Screens.HardwareUtilities
{
    public partial class InstrumentOptionsDialog : SmartDialogWithModel<InstrumentOptionsScreenModel>
    {
        public InstrumentOptionsDialog(HardwareUtilitiesScreenModel hardwareUtilities)
        {
            InitializeComponent();

            // The parent's blocking operation starts before the view model exists. If construction
            // throws, the catch finishes that operation so the parent is not left blocked, then
            // rethrows.
            hardwareUtilities.BusyStatus.StartUIBlockingOperation(Lang.HardwareUtilities_TerminalEmulator_Title, false);
            try
            {
                // The view model receives the connection's Ycp and the callback that finishes the
                // parent's blocking operation.
                ViewModel = new InstrumentOptionsScreenModel(hardwareUtilities.C4ConnectionHolder.C4Connection.Ycp,
                                                             () => hardwareUtilities.BusyStatus.FinishUIBlockingOperation());
            }
            catch
            {
                hardwareUtilities.BusyStatus.FinishUIBlockingOperation();
                throw;
            }
        }

        void Close(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected override async void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // We prevent closing the dialog if there's an operation running.
            if (ViewModel?.BusyStatus.IsBusy ?? false)
            {
                // Cancel is set before the await, because the close decision is read when the
                // handler yields. The message box then explains why the dialog stayed open.
                e.Cancel = true;
                await MessageBoxEx.ShowAsync(this,
                                             ViewModel.BusyStatus.IsBusy 
                                                 ? Lang.Common_PleaseWaitForTheCurrentOperationToFinish
                                                 : Lang.Common_PleaseFinishTheCurrentOperation,
                                             Lang.Common_Error, 
                                             0,
                                             -1,
                                             null,
                                             null,
                                             MessageBoxIcon.Error);
            }
            
            base.OnClosing(e);
        }

        void EnableNmea(object sender, RoutedEventArgs routedEventArgs)
        {
            // Invalid input stops here, before anything is sent to the instrument.
            if (!ViewModel.EnableNmea.Validate().IsSuccessful)
            {
                return;
            }
            // The option name is fixed to enableNmea, and the entered text is sent as its code.
            ApplyOption("enableNmea", ViewModel.EnableNmea.Text);
        }

        /// <summary>
        /// A failure in the view model call or in the success message box is caught and shown
        /// through ShowErrorMessageBox instead of leaving this async void method.
        /// </summary>
        async void ApplyOption(string optionName, string optionCode)
        {
            try
            {
                await ViewModel.ApplyOption(optionName, optionCode);
                await MessageBoxEx.ShowAsync(this, Lang.Common_OperationCompletedSuccessfully, Lang.HardwareUtilities_EnableOption_Title);
            }
            catch (Exception e)
            {
                await WpfUtilities.ShowErrorMessageBox(this, e);
            }
        }
        
        void ConfigureGpsTaltevanRtk(object sender, RoutedEventArgs routedEventArgs)
        {
            ConfigureGps(true);
        }

        void ConfigureGpsNmea(object sender, RoutedEventArgs routedEventArgs)
        {
            ConfigureGps(false);
        }

        async void ConfigureGps(bool isTalteVanRtk)
        {
            var result = await MessageBoxEx.ShowAsync(this, 
                                                      Lang.HardwareUtilities_ConfigureGps_Instructions,
                                                      Lang.HardwareUtilities_ConfigureGps_Title,
                                                      0, -1, null,
                                                      MessageBoxEx.OkCancelButtons,
                                                      MessageBoxIcon.CustomOrNone);
            // The choice is compared by its localized button text, so anything other than Ok,
            // including closing the box, cancels.
            if (result.ButtonText != Lang.Common_Ok)
            {
                return;
            }

            // The using block ends the busy state even when the call throws, so it is over before
            // the controls are refreshed.
            using (new TalteVan.AppLogic.Screens.Controls.UIBlockingOperation(ViewModel.BusyStatus, Lang.Common_PleaseWait))
            {
                try
                {
                    await ViewModel.ConfigureGps(isTalteVanRtk);
                    await MessageBoxEx.ShowAsync(this, Lang.Common_OperationCompletedSuccessfully, Lang.HardwareUtilities_ConfigureGps_Title, 0, -1, null, null, MessageBoxIcon.CustomOrNone);
                }
                catch (Exception e)
                {
                    await WpfUtilities.ShowErrorMessageBox(this, e);
                }
            }

            // Trigger rerun and update the controls
            await ViewModel.EnableDisableControls();
        }

        async void PairTalteVanRtkBase(object sender, RoutedEventArgs routedEventArgs)
        {
            if (!ViewModel.TalteVanRtkBaseSerialNumber.Validate().IsSuccessful)
            {
                return;
            }
            // Passes the validated serial number. PairOrRemovePairing removes the pairing instead
            // when the value is null or empty.
            PairOrRemovePairing(ViewModel.TalteVanRtkBaseSerialNumber.Text);
        }

        async void PairOrRemovePairing(string antennaSerialNumberOrNull)
        {
            var result = await MessageBoxEx.ShowAsync(this,
                                                      Lang.HardwareUtilities_ConfigureGps_Instructions,
                                                      Lang.HardwareUtilities_ConfigureGps_Title,
                                                      0, -1, null,
                                                      MessageBoxEx.OkCancelButtons,
                                                      MessageBoxIcon.CustomOrNone);
            if (result.ButtonText != Lang.Common_Ok)
            {
                return;
            }

            using (new TalteVan.AppLogic.Screens.Controls.UIBlockingOperation(ViewModel.BusyStatus, Lang.Common_PleaseWait))
            {
                try
                {
                    // Null or empty means remove the existing pairing: "" calls
                    // RemovePairingTalteVanRtkBase, while "123" pairs with that serial number.
                    if (string.IsNullOrEmpty(antennaSerialNumberOrNull))
                    {
                        await ViewModel.RemovePairingTalteVanRtkBase();
                    }
                    else
                    {
                        await ViewModel.PairTalteVanRtkBase(antennaSerialNumberOrNull);
                    }

                    await MessageBoxEx.ShowAsync(this, Lang.Common_OperationCompletedSuccessfully, Lang.HardwareUtilities_ConfigureGps_Title, 0, -1, null, null, MessageBoxIcon.CustomOrNone);
                }
                catch (Exception e)
                {
                    await WpfUtilities.ShowErrorMessageBox(this, e);
                }
            }

            // Trigger rerun and update the controls
            await ViewModel.EnableDisableControls();
        }
    }
}
