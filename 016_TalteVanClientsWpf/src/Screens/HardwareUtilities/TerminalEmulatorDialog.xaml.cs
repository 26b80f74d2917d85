/*
 * Terminal dialog that sends commands over the current connection's Ycp and clears its display.
 * Its buttons forward straight to the view model.
 */
using System.Windows;
using TalteVan.AppLogic.Screens.Shared.HardwareUtilities;
using TalteVan.Clients.Wpf.Controls;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf.Screens.HardwareUtilities
{
    public partial class TerminalEmulatorDialog : SmartDialogWithModel<TerminalEmulatorScreenModel>
    {
        public TerminalEmulatorDialog(HardwareUtilitiesScreenModel hardwareUtilities)
        {
            InitializeComponent();

            // The parent screen is marked busy for as long as the dialog runs, and the view model
            // gets a callback to end it. If construction throws, the catch ends it here so the
            // parent is not left blocked.
            hardwareUtilities.BusyStatus.StartUIBlockingOperation(Lang.HardwareUtilities_TerminalEmulator_Title, false);
            try
            {
                ViewModel = new TerminalEmulatorScreenModel(hardwareUtilities.C4ConnectionHolder.C4Connection.Ycp,
                                                            () => hardwareUtilities.BusyStatus.FinishUIBlockingOperation());
            }
            catch
            {
                hardwareUtilities.BusyStatus.FinishUIBlockingOperation();
                throw;
            }
        }

        void Send(object sender, RoutedEventArgs e)
        {
            ViewModel.SendCommand();
        }

        void ClearDisplay(object sender, RoutedEventArgs e)
        {
            ViewModel.ClearDisplay();
        }

        void Close(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
