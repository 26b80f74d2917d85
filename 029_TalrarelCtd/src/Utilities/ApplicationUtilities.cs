using System;
using System.IO;
using System.Threading;
using System.Windows;

namespace Talrarel.Ctd.Utilities
{
    /// <summary>Lets only one copy of the program run for the user.</summary>
    public static class WpfSingleInstance
    {
        private static Mutex _mutex;

        /// <summary>Ends this process when another copy already runs.</summary>
        public static void Register(Application application)
        {
            bool createdNew;
            // The name includes the user name, so each user can run one copy. The mutex is owned
            // from creation until Unregister.
            _mutex = new Mutex(true, "Talrarel.Ctd.SingleInstance." + Environment.UserName, out createdNew);
            if (!createdNew)
            {
                // Not owned here, so Unregister must not release it.
                _mutex = null;
                MessageBox.Show(Constants.ApplicationName + " is already running.", Constants.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Information);
                application.Shutdown();
                // Ends the process at once, so no startup code after Register runs for the second
                // copy.
                Environment.Exit(0);
            }
        }

        public static void Unregister()
        {
            if (_mutex != null)
            {
                // ReleaseMutex must run on the thread that called Register; on another thread it
                // throws.
                _mutex.ReleaseMutex();
                _mutex.Dispose();
                _mutex = null;
            }
        }
    }

    /// <summary>Checks that the Components3 library the program loads is installed whole.</summary>
    public static class ComponentsChecker
    {
        public static void CheckComponents3Dll()
        {
            // Checked only when Components3.dll is present, because it needs the interop assembly
            // beside it.
            if (File.Exists(Path.Combine(Constants.ApplicationExeFolder, "Components3.dll"))
                && !File.Exists(Path.Combine(Constants.ApplicationExeFolder, "Interop.Components3.dll")))
            {
                throw new FileNotFoundException("Interop.Components3.dll is missing.", "Interop.Components3.dll");
            }
        }
    }

    /// <summary>The program's shared styles.</summary>
    public class AppThemeDictionary : ResourceDictionary
    {
    }

    /// <summary>Program services taken from Windows Forms.</summary>
    public static class WinFormsDependencies
    {
        public static void RestartApplication()
        {
            System.Windows.Forms.Application.Restart();
        }

        public static void ShowExceptionMessageBox(Exception exception)
        {
            System.Windows.Forms.MessageBox.Show(exception.ToString(), Constants.ApplicationName,
                                                 System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }
    }
}
