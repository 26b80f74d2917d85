using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using TalteVan.Globals;
using TalteVan.UI.Utilities;

namespace TalteVan.UI
{
  public static class Program
  {
    [STAThread]
    [System.Security.SecurityCritical]
    public static void Main()
    {
      // Last-chance handler. It saves a crash report and shows the message, and it swallows its
      // own failures so it never throws.
      AppDomain.CurrentDomain.UnhandledException += (_, args) =>
      {
        try
        {
          // ExceptionObject need not be an Exception, so a placeholder keeps the report code
          // working.
          var e = (args.ExceptionObject as Exception) ?? new Exception("Not an exception");

          GlobalUtilities.SaveCrashReport(e, -1);
          MessageBox.Show("(2) " + e.Message);
        }
        catch
        {
        }
      };

      try
      {
        // The texts first: the measurements take their names from them.
        TalteVan.Localization.LibraryInitializer.Initialize();
        TalteVan.Units.LibraryInitializer.Initialize();

        Application application = new Application();
        AppContext.Dispatcher = application.Dispatcher;

        var splash = new SplashScreen("Assets/SplashScreen.png");
        // With autoClose false the splash stays until Close below, and it is kept topmost.
        splash.Show(false, true);

        // Created before the main window, whose Loaded handler reads from ApplicationDataFolder.
        GlobalUtilities.CreateFolderIfMissing(GlobalConstants.ApplicationDataFolder);
        GlobalUtilities.CreateFolderIfMissing(GlobalConstants.ApplicationSettingsFolder);
        ConverterHelper.CurrentCulture = CultureInfo.CurrentCulture;
        // Merged before the window is built so brushes such as WindowBackgroundBrush resolve.
        application.Resources.MergedDictionaries.Add((ResourceDictionary)Application.LoadComponent(new Uri($"/TalteVan.FlowTracker;component/Themes/{AppSettings.DisplayTheme}.xaml", UriKind.Relative)));
        var mainWindow = new Views.Main.MainWindow();

        // let the splash screen stay up for at least two seconds
        splash.Close(TimeSpan.FromMilliseconds(2000));
        
        try
        {
          application.Run(mainWindow);
        }
        finally
        {
          // cleanup
          if (mainWindow.ViewModel.ContentViewModel is IDisposable contentViewModelDisposable)
          {
            // Inside finally, so the content model is disposed even when Run throws.
            contentViewModelDisposable.Dispose();
            if (mainWindow.ViewModel.ContentViewModel is Views.LabAdv.DocumentView.LabAdvViewModel)
            {
              // LabAdv is leaving the mftl file handle open for a while.
              Thread.Sleep(3000);
            }
          }

          // Allow another instance of Flow Tracker 2 to start up.
          ApplicationSingleInstance.Unregister();
        }
      }
      catch (Exception e)
      {
        GlobalUtilities.SaveCrashReport(e, -1);
        MessageBox.Show(e.Message);
      }

      // in case the settings were changed that require a restart
      if (AppContext.RestartNeeded)
      {
        // Reached after a normal exit and after a caught startup failure.
        System.Windows.Forms.Application.Restart();
      }
    }
  }
}
