/*
 * Shows a beam check dialog whose screen model reads from the instrument connection and the main
 * window's current data session. The constructor starts a UI-blocking busy operation on the
 * hardware utilities model and passes the screen model a callback that ends it. If the model
 * cannot be created, the block is ended here instead. The buttons pick which beam to show or
 * switch recording on and off, and the window refuses to close while recording.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TalteVan.AppLogic.Screens.Shared.HardwareUtilities;
using TalteVan.Clients.Wpf.Controls;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf.Screens.HardwareUtilities
{
    public partial class BeamCheckDialog : SmartDialogWithModel<BeamCheckScreenModel>
    {
        public BeamCheckDialog(HardwareUtilitiesScreenModel hardwareUtilities)
        {
            InitializeComponent();

            hardwareUtilities.BusyStatus.StartUIBlockingOperation(Lang.Common_BeamCheck);
            try
            {
                ViewModel = new BeamCheckScreenModel(
                    hardwareUtilities.C4ConnectionHolder.C4Connection.Ycp,
                    WpfContext.MainWindow?.ViewModel?.DataSession?.RawSession,
                    () => hardwareUtilities.BusyStatus.FinishUIBlockingOperation());
            }
            catch
            {
                // Without this the busy block would stay on when construction throws, because the
                // callback never reached a model.
                hardwareUtilities.BusyStatus.FinishUIBlockingOperation();
                throw;
            }

            // Inserting at 0 and then 1 puts the zoom item first and the separator right below it,
            // ahead of the XAML items; the legend item goes last.
            _contextMenu.Items.Insert(0, ZoomToAllContextMenuItem.GetZoomToAllContextMenuItem());
            _contextMenu.Items.Insert(1, new Separator());
            _contextMenu.Items.Add(ChartContextMenuLegendItem.NewChartContextMenuLegendItem());
        }

        /// <summary>
        /// -1 stands for all beams; the others are zero-based, so Beam 1 sets 0 and Beam 5 sets 4.
        /// </summary>
        private void ShowAllBeams(object sender, RoutedEventArgs e) => ViewModel.SelectedBeam = -1;
        private void ShowBeam1(object sender, RoutedEventArgs e) => ViewModel.SelectedBeam = 0;
        private void ShowBeam2(object sender, RoutedEventArgs e) => ViewModel.SelectedBeam = 1;
        private void ShowBeam3(object sender, RoutedEventArgs e) => ViewModel.SelectedBeam = 2;
        private void ShowBeam4(object sender, RoutedEventArgs e) => ViewModel.SelectedBeam = 3;
        private void ShowBeam5(object sender, RoutedEventArgs e) => ViewModel.SelectedBeam = 4;
        private void StartRecording(object sender, RoutedEventArgs e) => ViewModel.IsRecording = true;
        private void StopRecording(object sender, RoutedEventArgs e) => ViewModel.IsRecording = false;
        

        protected override async void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (ViewModel?.IsRecording == true)
            {
                // Cancel is set before the await because an async void handler returns to its
                // caller at the first await, and the close decision is read then.
                e.Cancel = true;
                await MessageBoxEx.ShowAsync(
                    this,
                    Lang.Common_PleaseFinishTheCurrentOperation,
                    Lang.Common_Error,
                    icon: MessageBoxIcon.Error);
            }

            base.OnClosing(e);
        }
    }
}
