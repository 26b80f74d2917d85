/*
 * Loads, holds and saves the application's settings: UI options live in static fields here, and
 * some device options live in FrameworkSettings. Init reads a PropertyBag from the settings file
 * and overwrites each setting with its stored value. GetSettings builds a new bag from the current
 * values under the same keys. Save writes that bag back to the file and then raises
 * SettingsChanged. Other code reads and changes these static fields directly, so edits reach the
 * file only when Save runs.
 */
using System;
using System.IO;
using System.Linq;
using TalteVan.Framework;
using TalteVan.Framework.BatteriesData;
using TalteVan.Framework.Data;
using TalteVan.Framework.Device;
using TalteVan.Framework.Handheld;
using TalteVan.Framework.Utilities;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.UI.Appearance;
using TalteVan.UI.Tools;

namespace TalteVan.UI.Core
{
    /// <summary>Provides access to the saved application settings.</summary>
    public static class AppSettings
    {
        /// <summary>Path to the settings file.</summary>
        private static readonly string SettingsPath = Path.Combine(GlobalConstants.ApplicationSettingsFolder, "Settings.dat");

        /// <summary>Unit system used by the application.</summary>
        public static UnitType Units = UnitType.Metric;

        /// <summary>Whether the device uses a wading rod.</summary>
        public static WadingRod WadingRod = WadingRod.Handheld;

        /// <summary>The file naming convention to use for measurements.</summary>
        public static FileNamingConvention FileNamingConvention = FileNamingConvention.SiteNameDateTime;

        /// <summary>How the data folders are organized.</summary>
        public static DataFoldersOrganization DataFoldersOrganization = DataFoldersOrganization.SiteName;

        /// <summary>Theme of the application.</summary>
        public static ThemeKind ThemeKind = ThemeKind.Dark;

        /// <summary>Adjusts the UI font size to be greater or smaller than normal.</summary>
        public static int FontSize = 10;
        
        /// <summary>Allows the font to be displayed with ClearType just how the font was meant to be seen.</summary>
        public static bool EnableClearType = true;

        /// <summary>Battery that is currently used to estimate battery life.</summary>
        public static Battery BatteryType = FrameworkSettings.SupportedBatteries.First();

        /// <summary>Screen brightness (eco, dim, medium, bright).</summary>
        public static ScreenBrightness ScreenBrightness = ScreenBrightness.Medium;

        /// <summary>Time zone offset of the device from UTC.</summary>
        public static TimeSpan LocalTimeOffsetFromUtc;

        /// <summary>Triggered when any global settings have changed.</summary>
        public static EventHandler SettingsChanged;

        /// <summary>
        /// Reads values in the order listed, so a common exception partway through keeps the values
        /// already read; every later setting keeps its value from before the call.
        /// </summary>
        public static void Init()
        {
            PropertyBag settings;
            try
            {
                settings = new PropertyBag(SettingsPath);
                // Each enum, bool, int and TimeSpan read passes the field's current value as the
                // fallback, so a missing key leaves that setting unchanged.
                Units = settings.GetEnum("Units", Units);
                WadingRod = settings.GetEnum("WadingRod", WadingRod);
                FileNamingConvention = settings.GetEnum("FileNamingConvention", FileNamingConvention);
                DataFoldersOrganization = settings.GetEnum("DataFoldersOrganization", DataFoldersOrganization);
                FrameworkSettings.GpsMode = settings.GetEnum("GpsMode", FrameworkSettings.GpsMode);
                ThemeKind = settings.GetEnum("ThemeKind", ThemeKind);
                EnableClearType = settings.GetBool("EnableClearType", EnableClearType);
                FontSize = settings.GetInt("FontSize", FontSize);
                // Only sizes 10 to 12 are accepted; a stored 14 or 8 resets to 10.
                if (FontSize < 10 || FontSize > 12)
                    FontSize = 10;
                string batteryType = settings.GetString("BatteryType", null);
                // The battery is stored by InvariantName; a null or unknown name falls back to the
                // first supported battery.
                BatteryType = FrameworkSettings.SupportedBatteries.FirstOrDefault(b => b.InvariantName == batteryType) ?? FrameworkSettings.SupportedBatteries.First();
                ScreenBrightness = settings.GetEnum("ScreenBrightness", ScreenBrightness);
                LocalTimeOffsetFromUtc = settings.GetTimeSpan("LocalTimeOffsetFromUtc", LocalTimeOffsetFromUtc);
                FrameworkSettings.BeeperUsage = settings.GetEnum("BeeperUsage", FrameworkSettings.BeeperUsage);
                // Unlike the reads above, these four use fixed fallbacks (0, 10 minutes, false,
                // null). A missing key therefore resets the framework value instead of keeping it.
                FrameworkSettings.ProbeOffsetFromWadingRodBottom = settings.GetDouble("ProbeOffsetFromWadingRodBottom", 0);
                FrameworkSettings.AirPressureCalibrationPeriod = settings.GetTimeSpan("AirPressureCalibrationPeriod",
                    TimeSpan.FromMinutes(10));
                FrameworkSettings.UsePressureSensor = settings.GetBool("UsePressureSensor", false);
                FrameworkSettings.LastAirPressureReading =
                    settings.GetSerializable("LastAirPressureReading", pb => PressureReading.Deserialize(pb), (PressureReading) null);
            }
            catch (Exception ex)
            {
                // Common exceptions are swallowed so a bad or unreadable file still leaves usable
                // settings; any other exception is rethrown.
                if (!GlobalUtilities.IsCommonException(ex))
                    throw;
            }

            // Runs even when reading failed. A period not in the allowed options, such as a stored
            // 7 minutes, is replaced by the option at index 1.
            if (!FrameworkSettings.AirPressureCalibrationPeriodOptions.Contains(FrameworkSettings.AirPressureCalibrationPeriod))
                FrameworkSettings.AirPressureCalibrationPeriod = FrameworkSettings.AirPressureCalibrationPeriodOptions[1];
        }

        /// <summary>
        /// Writes the same keys that Init reads, so Save followed by Init round-trips every
        /// setting.
        /// </summary>
        public static PropertyBag GetSettings()
        {
            var settings = new PropertyBag();
            settings.SetEnum("Units", Units);
            settings.SetEnum("WadingRod", WadingRod);
            settings.SetEnum("FileNamingConvention", FileNamingConvention);
            settings.SetEnum("DataFoldersOrganization", DataFoldersOrganization);
            settings.SetEnum("GpsMode", FrameworkSettings.GpsMode);
            settings.SetEnum("BeeperUsage", FrameworkSettings.BeeperUsage);
            settings.SetEnum("ThemeKind", ThemeKind);
            settings.SetBool("EnableClearType", EnableClearType);
            settings.SetInt("FontSize", FontSize);
            settings.SetString("BatteryType", BatteryType.InvariantName);
            settings.SetEnum("ScreenBrightness", ScreenBrightness);
            settings.SetTimeSpan("LocalTimeOffsetFromUtc", LocalTimeOffsetFromUtc);
            settings.SetBool("UsePressureSensor", FrameworkSettings.UsePressureSensor);
            settings.SetDouble("ProbeOffsetFromWadingRodBottom", FrameworkSettings.ProbeOffsetFromWadingRodBottom);
            settings.SetTimeSpan("AirPressureCalibrationPeriod", FrameworkSettings.AirPressureCalibrationPeriod);
            // Omitted when null, and Init then reads the missing key back as null.
            if (FrameworkSettings.LastAirPressureReading != null)
                settings.SetSerializable("LastAirPressureReading", FrameworkSettings.LastAirPressureReading);
            return settings;
        }

        /// <summary>
        /// Creates the folder first so the write succeeds on first run. Then listeners are told
        /// through SettingsChanged, which is raised with a null sender.
        /// </summary>
        public static void Save()
        {
            GlobalUtilities.CreateFolderForFileIfNeeded(SettingsPath);
            GlobalUtilities.FileWriteAllText(SettingsPath, GetSettings().ToString());
            if (SettingsChanged != null)
                SettingsChanged(null, new EventArgs());
        }
    }
}
