/*
 * Entry point of the WPF application: it sets process-wide options, registers a single instance,
 * shows a splash screen, builds the Unity container and the shared services, then runs the main
 * window until the application exits. After the run it disposes the container, releases the
 * single-instance registration and restarts the application when settings ask for it. Any
 * exception escaping this sequence ends in one handler that shows an error message box unless the
 * user had already closed the main form.
 */
namespace Talrarel.Ctd
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Net;
    using System.Net.Cache;
    using System.Security;
    using System.Security.Permissions;
    using System.Threading;
    using System.Windows;
    using Data;
    using Devices;
    using CtdFiles;
    using Dialogs.About;
    using Dialogs.Maps;
    using Dialogs.Projects;
    using Dialogs.Settings;
    using Globals;
    using Framework.Ioc;
    using Messaging;
    using Unity;
    using Ribbon;
    using Ribbon.Devices;
    using Ribbon.Filter;
    using Ribbon.Projects;
    using Settings;
    using UserControls.Charts;
    using UserControls.Map;
    using Utilities;

    public static class Program
    {
        // ReSharper disable ImplicitlyCapturedClosure

        [STAThread]
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static void Main()
        {
            // Declared outside the try so the catch can tell whether startup failed before the
            // main window existed.
            MainWindow mainWindow = null;

            try
            {
                // Special fix for not Intel CPU. Without this fix some CTDs in export can be missing due to
                // Heisenbug in .NET and as a consequence ControlChars in export file.
                // Http://connect.microsoft.com/VisualStudio/feedback/details/695382
                if (!CommonUtilities.IsIntelCpu())
                {
                    // An affinity mask of 1 limits the whole process to the first processor.
                    Process.GetCurrentProcess().ProcessorAffinity = new IntPtr(1);
                }

                // Makes every HttpWebRequest created afterwards use a cached response by default
                // when one is available, instead of always contacting the server.
                HttpWebRequest.DefaultCachePolicy = new RequestCachePolicy(RequestCacheLevel.CacheIfAvailable);
                var app = new Application();

                ComponentsChecker.CheckComponents3Dll();
                WpfSingleInstance.Register(app);
                var splashScreen = new SplashScreen("Images/SplashScreen.png");
                // False turns off automatic closing, so the splash stays up until it is closed
                // explicitly below.
                splashScreen.Show(false);
                app.Resources.MergedDictionaries.Add(new AppThemeDictionary());

                UnityContainer unityContainer = null;
                // Registration order matters: the logger and database connector are registered
                // before the file and device managers that take them, and all instances are in
                // place before MainWindow is resolved so it can receive them.
                app.Dispatcher.Invoke(new Action(
                    () =>
                    {
                        unityContainer = new UnityContainer();
                        unityContainer.RegisterAllApplicationComponents();
                        var resolver = unityContainer.Resolve<IResolver>();
                        var logger = new Logger();
                        unityContainer.RegisterInstance(logger);
                        var databaseConnector = new DatabaseConnector(Constants.DatabaseFile);
                        unityContainer.RegisterInstance(databaseConnector);
                        var ctdFileManager = new CtdFileManager(resolver, databaseConnector, logger, Constants.WorkingFilesFolder);
                        unityContainer.RegisterInstance(ctdFileManager);
                        var deviceManager = new DeviceManager(databaseConnector, logger, ctdFileManager, Constants.DownloadedFilesBackupFolder);
                        unityContainer.RegisterInstance(deviceManager);
                        mainWindow = unityContainer.Resolve<MainWindow>();
                        ctdFileManager.StartDatabaseRefreshScanner();
                    }));

                try
                {
                    // Fades the splash out over half a second; if that throws Win32Exception,
                    // closing is retried in the background below.
                    splashScreen.Close(TimeSpan.FromMilliseconds(500));
                }
                catch (Win32Exception)
                {
                    var closeSplashScreenWorker = new BackgroundWorker();
                    closeSplashScreenWorker.DoWork +=
                        (o, e) =>
                        {
                            // Retries once per second through the dispatcher until a close
                            // succeeds, then the worker disposes itself.
                            while (true)
                            {
                                // Spash screen is running in a different thread hence this approach.
                                try
                                {
                                    Thread.Sleep(1000);
                                    app.Dispatcher.Invoke(new Action(() => splashScreen.Close(TimeSpan.Zero)));
                                    break;
                                }
                                catch (Win32Exception)
                                {
                                    // do nothing and try later
                                }
                            }

                            closeSplashScreenWorker.Dispose();
                        };

                    closeSplashScreenWorker.RunWorkerAsync();
                }

                // Blocks until the application shuts down; the cleanup below runs only after a
                // normal exit.
                app.Run(mainWindow);

                unityContainer.Dispose();
                WpfSingleInstance.Unregister();

                if (AppSettings.IsRestartRequired)
                {
                    WinFormsDependencies.RestartApplication();
                }
            }
            catch (Exception ex)
            {
                if (!UiUtilities.IsMainFormClosedByTheUser)
                {
                    // This can happen if both exceptions are thrown (not handled) and user has agreed to send error report from the 1st one,
                    // because it causes the main window closing and its resource disposal which leads to the 2nd exception.
                    if (mainWindow == null)
                    {
                        // This can happen if an exception is thrown during MainWindow initialization
                        var temporaryWindow = new Window { Width = 50, Height = 50, Title = "CastAway™-CTD", WindowStartupLocation = WindowStartupLocation.CenterScreen };
                        // A startup failure before the main window existed gets a small centered
                        // window shown before the message box.
                        temporaryWindow.Show();
                    }

                    WinFormsDependencies.ShowExceptionMessageBox(ex);
                }
            }
        }
    }
}
