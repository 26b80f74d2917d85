/*
 * Keeps the desktop program's settings in static properties. The static constructor sets the
 * defaults first and then reads a property bag from the settings file, passing each property's
 * current value as the fallback for its key. Save builds a new bag from every property and writes
 * it over the file. ControlSettings and PdfSettings are nested bags, stored whole under their own
 * keys, so the dialogs and the PDF report can keep any values they like without this class knowing
 * them.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.UI.Utilities;

namespace TalteVan.UI
{
    /// <summary>
    /// The desktop program's saved settings, read once from the settings folder and written back by
    /// Save. The dialogs keep their own values in ControlSettings and the PDF report its options in
    /// PdfSettings.
    /// </summary>
    public static class AppSettings
    {
        /// <summary>
        /// Static field initializers run before the static constructor body, so the path is already
        /// set when the constructor reads the file.
        /// </summary>
        private static readonly string SettingsPath = Path.Combine(GlobalConstants.ApplicationSettingsFolder, "DesktopSettings.dat");

        static AppSettings()
        {
            // Defaults are set before the try, so a read that fails keeps them. TouchMode and
            // DisplayTheme start at their enums' zero values and ShowPairedDeviceConnectionOption
            // starts false.
            CheckForCrashReports = true;
            ShowDownloadOptionsDialog = true;
            Scale = 1.0;
            ControlSettings = new PropertyBag();
            PdfSettings = new PropertyBag();
            try
            {
                // If a read throws partway through, the properties read before the failure keep
                // their stored values and the rest keep their defaults.
                var settings = new PropertyBag(SettingsPath);
                CheckForCrashReports = settings.GetBool("CheckForCrashReports", CheckForCrashReports);
                ShowPairedDeviceConnectionOption = settings.GetBool("ShowPairedDeviceConnectionOption", ShowPairedDeviceConnectionOption);
                ShowDownloadOptionsDialog = settings.GetBool("ShowDownloadOptionsDialog", ShowDownloadOptionsDialog);
                TouchMode = settings.GetEnum("TouchMode", TouchMode);
                DisplayTheme = settings.GetEnum("DisplayTheme", DisplayTheme);
                Scale = settings.GetDouble("Scale", Scale);
                // The fallback is null, the same value Save leaves out of the file, so an unset
                // path reads back as null.
                ImportFt1FilePath = settings.GetString("ImportFt1FilePath", null);
                ControlSettings = settings.GetPropertyBag("ControlSettings", ControlSettings);
                PdfSettings = settings.GetPropertyBag("PdfSettings", PdfSettings);
            }
            catch (Exception ex)
            {
                // A missing or unreadable file leaves the defaults.
                if (!GlobalUtilities.IsCommonException(ex))
                    throw;
            }
        }

        public static bool CheckForCrashReports { get; set; }

        public static bool ShowPairedDeviceConnectionOption { get; set; }

        public static bool ShowDownloadOptionsDialog { get; set; }

        public static TouchMode TouchMode { get; set; }

        public static DisplayTheme DisplayTheme { get; set; }

        /// <summary>
        /// The user interface scale, 1.0 for 100 %.
        /// </summary>
        public static double Scale { get; set; }

        public static string ImportFt1FilePath { get; set; }

        public static PropertyBag ControlSettings { get; private set; }

        public static PropertyBag PdfSettings { get; private set; }

        /// <summary>
        /// Tablet mode, or auto-detect on a machine with a touch screen.
        /// </summary>
        public static bool IsTouchModeEnabled
        {
            get
            {
                // This is worked out on each get, so a touch screen added while the program runs
                // is seen under AutoDetect. Only devices whose type is Touch count; other tablet
                // devices such as pens do not.
                return TouchMode == TouchMode.Tablet ||
                       (TouchMode == TouchMode.AutoDetect && Tablet.TabletDevices.Cast<TabletDevice>().Any(d => d.Type == TabletDeviceType.Touch));
            }
        }

        public static void Save()
        {
            var settings = new PropertyBag();
            settings.SetBool("CheckForCrashReports", CheckForCrashReports);
            settings.SetBool("ShowPairedDeviceConnectionOption", ShowPairedDeviceConnectionOption);
            settings.SetBool("ShowDownloadOptionsDialog", ShowDownloadOptionsDialog);
            settings.SetEnum("TouchMode", TouchMode);
            settings.SetEnum("DisplayTheme", DisplayTheme);
            settings.SetDouble("Scale", Scale);
            // A null path is left out rather than written, which matches the null fallback used
            // when reading.
            if (ImportFt1FilePath != null)
                settings.SetString("ImportFt1FilePath", ImportFt1FilePath);
            settings.SetPropertyBag("ControlSettings", ControlSettings);
            settings.SetPropertyBag("PdfSettings", PdfSettings);
            // The folder is created first so that writing the file does not fail on a first run.
            GlobalUtilities.CreateFolderForFileIfNeeded(SettingsPath);
            GlobalUtilities.FileWriteAllText(SettingsPath, settings.ToString());
        }
    }
}
