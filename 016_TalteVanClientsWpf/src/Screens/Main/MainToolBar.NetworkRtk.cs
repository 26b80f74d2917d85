namespace TalteVan.Clients.Wpf.Screens.Main
{
    using System.Windows;
    using AppLogic.Screens.Shared.NetworkRtkConnection;

    public partial class MainToolBar
    {
        /// <summary>
        /// Opens the network RTK (NTRIP) dialog, or ends the NTRIP connection when one is running.
        /// </summary>
        private async void NetworkRtk(object sender, RoutedEventArgs e)
        {
            WpfUtilities.ClosePopupToolBarPanel(sender);
            if (this.ViewModel.NetworkRtkConnection.Status.State == NetworkRtkConnectionState.Disconnected)
                await WpfContext.MainWindow.NetworkRtkConnect();
            else
                await WpfContext.MainWindow.NetworkRtkDisconnect();
        }
    }
}
