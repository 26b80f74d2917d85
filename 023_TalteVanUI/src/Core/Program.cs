/*
 * Application entry point. It installs a last-chance crash handler, creates folders, and
 * initializes localization, units and settings. If display-unit defaults changed, it stops early
 * so the app restarts with them. Otherwise it initializes AppContext, applies the stored
 * brightness, and runs the Navigator's host form as the message loop. Once the form closes it
 * saves settings if needed, and the finally block tears everything down and may start the board
 * test or relaunch the application.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TalteVan.Framework.Device;
using TalteVan.Framework.Handheld;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.Core;

namespace TalteVan.UI.Core
{
    public static class Program
    {
        [MTAThread]
        public static void Main()
        {
            // Catches exceptions that escape every other handler: it writes a crash report and
            // shows a message. The empty catch keeps a failure inside this handler from raising
            // again.
            AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
            {
                try
                {
                    // Objects that are not Exceptions are wrapped so SaveCrashReport always
                    // receives an Exception.
                    var exception = args.ExceptionObject as Exception ?? new Exception("Not an exception");
                    GlobalUtilities.SaveCrashReport(exception);
                    // Shows the native text, adds " / " and the translation only when they differ,
                    // and ends with " (2)", which sets this message apart from the catch block's
                    // text.
                    MessageBox.Show(NativeStrings.ErrorLoggedPleaseReboot + (Lang.HH_Other_ErrorLoggedPleaseReboot == NativeStrings.ErrorLoggedPleaseReboot ? "" : " / " + Lang.HH_Other_ErrorLoggedPleaseReboot) + " (2)");
                }
                catch
                {
                }
            };

            try
            {
                GlobalPaths.CreateMainFolders();
                // The texts first: the measurements take their names from them.
                TalteVan.Localization.LibraryInitializer.Initialize();
                TalteVan.Units.LibraryInitializer.Initialize();
                AppSettings.Init();

                // The unit check is skipped when the active language file is named LANG_TEST_FILE,
                // compared in upper case without its extension.
                if (String.IsNullOrEmpty(Lang.CurrentTranslationLanguageFilePath) || GlobalUtilities.ToUpperInvariant(Path.GetFileNameWithoutExtension(Lang.CurrentTranslationLanguageFilePath)) != "LANG_TEST_FILE")
                {
                    // If any default display unit or decimal count for the chosen unit system
                    // differs from the current one, the defaults are saved and Main returns with
                    // RestartRequired set. The finally block then relaunches the app so the units
                    // take effect.
                    if (MeasurementDisplayDefaults.GetDefaultUnits(AppSettings.Units).Any(measurementSetting => measurementSetting.DisplayUnit != measurementSetting.Measurement.DisplayUnit || measurementSetting.DisplayDecimals != measurementSetting.Measurement.DisplayDecimals))
                    {
                        TalteVan.Units.Measurements.SaveDisplayUnitsForNextApplicationRun(MeasurementDisplayDefaults.GetDefaultUnits(AppSettings.Units));
                        UIConstants.RestartRequired = true;
                        return;
                    }
                }

                AppContext.Init();

                HardwareManager.ScreenBrightness = AppSettings.ScreenBrightness;
                // This snapshot is compared after the message loop ends to see whether a new
                // pressure reading arrived.
                var airPressureReading = Framework.FrameworkSettings.LastAirPressureReading;
                AppContext.Navigator.LoadStartupScreens();
                if (!GlobalConstants.IsRunningOnDesktop)
                {
                    AppContext.HardwareManager.Beep(true);
                }
                // Blocks until the host form closes.
                Application.Run(AppContext.Navigator.GetHostForm());

                var screenBrightness = AppSettings.ScreenBrightness;
                var currentScreenBrightness = HardwareManager.ScreenBrightness;
                var pressureReading = Framework.FrameworkSettings.LastAirPressureReading;
                // Settings are saved only on a change. A new pressure reading alone still triggers
                // Save, with brightness written back unchanged.
                if (screenBrightness != currentScreenBrightness || pressureReading != airPressureReading)
                {
                    AppSettings.ScreenBrightness = currentScreenBrightness;
                    AppSettings.Save();
                }
            }
            catch (Exception e)
            {
                // Uses fixed English text instead of Lang, so the message does not depend on
                // localization having initialized.
                GlobalUtilities.SaveCrashReport(e);
                MessageBox.Show("Error logged - please reboot.\r\n");
            }
            finally
            {
                // Also runs after the early restart return, when AppContext.Init never ran; DeInit
                // then returns at once through its _initialized check.
                AppContext.DeInit();
                GlobalHardwareControl.DeInitialize();
                // The board test takes precedence over a pending restart.
                if (Framework.FrameworkSettings.RunBoardTestOnClose)
                {
                    Thread.Sleep(4000);
                    Process.Start(Path.Combine(GlobalConstants.ApplicationExeFolder, "../BoardTest/TalteVan.BoardTest.exe"), "");
                }
                else if (UIConstants.RestartRequired)
                {
                    if (GlobalConstants.IsRunningOnDesktop)
                    {
                        // On the desktop, the restart starts the desktop executable, whose path is
                        // derived by replacing the file name in FlowTrackerExePath.
                        Process.Start(GlobalConstants.FlowTrackerExePath.Replace("TalteVan.FlowTracker.exe", "TalteVan.FlowTracker.Desktop.exe"), "");
                    }
                    else
                    {
                        Thread.Sleep(4000);
                        // On the device, the application waits four seconds and then relaunches
                        // its own assembly from its CodeBase.
                        Process.Start(Assembly.GetExecutingAssembly().GetName().CodeBase, "");
                    }
                }
            }
        }
    }
}
