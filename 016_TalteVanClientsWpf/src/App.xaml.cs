using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using TalteVan.AppLogic;
using TalteVan.Clients.Wpf.Screens.Main;
using TalteVan.Clients.Wpf.Tools;
using TalteVan.Globals;

namespace TalteVan.Clients.Wpf
{
    /// <summary>
    /// The program's start. With the "translator" argument (the main tool bar starts the program
    /// so) it opens the translator window; otherwise it starts the libraries on this dispatcher and
    /// opens the main window, whose closing ends the program.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>The window the user works in, the main window when no dialog is active.</summary>
        public static Window ActiveWindow => Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? Current.MainWindow;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Kept for support; the main window offers to send them at the next start.
            DispatcherUnhandledException += (sender, args) => CrashReporting.SaveCrashReport(args.Exception);

            if (e.Args.Contains("translator"))
            {
                ShutdownMode = ShutdownMode.OnMainWindowClose;
                MainWindow = new TalteVan.Translator.TranslatorWindow();
                MainWindow.Show();
                return;
            }

            Directory.CreateDirectory(WpfConstants.InternalDataFolder);
            GlobalLibraryInitializer.InitializeAllLibraries(new WpfPlatformUtilities(Dispatcher), DesignerProperties.GetIsInDesignMode(new DependencyObject()));
            // Below 768 pixels of height the charts leave out what needs room.
            PlatformUtilities.IsSmallScreen = SystemParameters.PrimaryScreenHeight < 768;

            var mainWindow = new MainWindow();
            WpfContext.MainWindow = mainWindow;
            MainWindow = mainWindow;
            mainWindow.Show();
        }
    }
}
