namespace Talrarel.UI {
    using System.Diagnostics;
    using System.Windows;
    using Talrarel.Framework.Ioc;
    using Talrarel.Globals;
    using Unity;

    /// <summary>
    /// The program: the container with every registered component of the Talrarel assemblies,
    /// the main window taken from it, and a restart when the settings asked for one.
    /// </summary>
    public partial class App : Application {
        private UnityContainer _unityContainer;

        private void ApplicationStartup(object sender, StartupEventArgs e) {
            GlobalConstants.Dispatcher = Dispatcher;
            Resources.MergedDictionaries.Add(new AppThemeDictionary());

            _unityContainer = new UnityContainer();
            _unityContainer.RegisterAllApplicationComponents();

            MainWindow mainWindow = _unityContainer.Resolve<MainWindow>();
            MainWindow = mainWindow;
            mainWindow.Show();
        }

        private void ApplicationExit(object sender, ExitEventArgs e) {
            if(_unityContainer != null) {
                _unityContainer.Dispose();
            }

            // A new language, display units or data folder take effect in a new process.
            if(AppSettings.IsRestartRequired) {
                Process.Start(ResourceAssembly.Location);
            }
        }
    }
}
