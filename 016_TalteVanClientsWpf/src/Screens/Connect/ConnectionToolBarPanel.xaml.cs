/*
 * Toolbar popup panel bound to a ConnectionModel. Each click handler first closes the popup that
 * holds the clicked button, then hands the request to the main window's asynchronous connect or
 * disconnect.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using TalteVan.AppLogic.Screens.Shared.Connection;
using TalteVan.Clients.Wpf.Mvvm;

namespace TalteVan.Clients.Wpf.Screens.Connect
{
    public partial class ConnectionToolBarPanel : UserControlBase<ConnectionModel>
    {
        public ConnectionToolBarPanel()
        {
            InitializeComponent();
        }
        
        async void Connect(object sender, RoutedEventArgs e)
        {
            WpfUtilities.ClosePopupToolBarPanel(sender);
            await WpfContext.MainWindow.Connect(true);
        }

        async void Disconnect(object sender, RoutedEventArgs e)
        {
            WpfUtilities.ClosePopupToolBarPanel(sender);
            await WpfContext.MainWindow.Disconnect();
        }
    }
}
