using System.Windows.Threading;
using TalteVan.UI.Messaging;
using TalteVan.UI.Mvvm.SharedModels;
using TalteVan.UI.Views.Main;

namespace TalteVan.UI
{
    /// <summary>
    /// The desktop program's app-wide services: the UI dispatcher (set by Program.Main), the main
    /// window (set by its constructor), the status message log and the task manager the views share.
    /// </summary>
    public static class AppContext
    {
        static AppContext()
        {
            MessageLogger = new MessageLogger();
            TaskManager = new UserInterfaceTaskManager();
            ConfirmMainWindowClosing = true;
        }

        public static Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// Kept untyped so this class also loads where WPF is absent (the tests under Mono).
        /// </summary>
        private static object _mainWindow;

        public static MainWindow MainWindow
        {
            get { return (MainWindow)_mainWindow; }
            set { _mainWindow = value; }
        }

        public static MessageLogger MessageLogger { get; private set; }

        public static UserInterfaceTaskManager TaskManager { get; private set; }

        /// <summary>
        /// Set when a changed setting takes effect only after the program starts again; Program.Main
        /// restarts the program after the main window closes.
        /// </summary>
        public static bool RestartNeeded { get; set; }

        /// <summary>
        /// When set, closing the main window asks first.
        /// </summary>
        public static bool ConfirmMainWindowClosing { get; set; }
    }
}
