using TalteVan.Clients.Wpf.Screens.Main;

namespace TalteVan.Clients.Wpf
{
    /// <summary>
    /// Program-wide state of the WPF client.
    /// </summary>
    public static class WpfContext
    {
        /// <summary>The main window, set by the program's start once it is created.</summary>
        public static MainWindow MainWindow { get; set; }

        /// <summary>
        /// While true, closing the main window asks the user first; the window clears it once the
        /// user has confirmed.
        /// </summary>
        public static bool ConfirmMainWindowClosing { get; set; } = true;
    }
}
