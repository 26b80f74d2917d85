/*
 * Holds the client's user settings as static properties. The static constructor loads them once,
 * on first use of the class, from the stored bag named after the class, and Save writes every
 * property back into a new bag under the same name. Each value is stored under its property's
 * name, so renaming a property or the class loses the stored value and brings back the default.
 * Values changed through the setters stay in memory only until Save is called.
 */
using System;
using TalteVan.Clients.Wpf.Screens.Settings;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;

namespace TalteVan.Clients.Wpf
{
    /// <summary>
    /// Settings of the WPF client, read from the settings folder on first use and written by Save.
    /// </summary>
    public static class WpfSettings
    {
        /// <summary>
        /// nameof gives "WpfSettings", the name the settings are stored under.
        /// </summary>
        private const string SettingsName = nameof(WpfSettings);

        static WpfSettings()
        {
            PropertyBag settings;
            try
            {
                settings = SettingsManager.LoadSettings(SettingsName);
            }
            catch (Exception e) when (PlatformUtilities.IsCommonException(e))
            {
                // A load that fails with a common exception starts from an empty bag, so every
                // property takes its default below. Any other exception escapes the static
                // constructor, and every later use of the class then throws
                // TypeInitializationException.
                settings = new PropertyBag();
            }

            // Each read falls back to the given default when its key is missing. The defaults are:
            // scales of 1, three visible charts, no data folder, period as the override separator,
            // and the enum values named here.
            UIScale = settings.GetDouble(nameof(UIScale), 1);
            ChartingScale = settings.GetDouble(nameof(ChartingScale), 1);
            DataStorageLocation = settings.GetString(nameof(DataStorageLocation), null);
            // Moving-boat and stationary settings are kept apart, each with its own chart count
            // and extrapolation switch.
            MovingBoatShowMeasurementTabsWhenSummaryIsVisible = settings.GetBool(nameof(MovingBoatShowMeasurementTabsWhenSummaryIsVisible), false);
            MovingBoatVisibleTimeSeriesChartCount = settings.GetInt(nameof(MovingBoatVisibleTimeSeriesChartCount), 3);
            MovingBoatSummaryReportChartType = settings.GetEnum(nameof(MovingBoatSummaryReportChartType), SummaryReportChartType.TimeSeriesTransect);
            MovingBoatExtrapMethodFitType = settings.GetEnum(nameof(MovingBoatExtrapMethodFitType), ExtrapMethodFitType.Measurement);
            MovingBoatAutomaticMatlabExport = settings.GetBool(nameof(MovingBoatAutomaticMatlabExport), false);
            MovingBoatApplyAutomaticExtrapMethod = settings.GetBool(nameof(MovingBoatApplyAutomaticExtrapMethod), false);
            StationaryVisibleTimeSeriesChartCount = settings.GetInt(nameof(StationaryVisibleTimeSeriesChartCount), 3);
            StationaryApplyAutomaticExtrapMethod = settings.GetBool(nameof(StationaryApplyAutomaticExtrapMethod), false);
            ExportOverrideDecimalSeparator = settings.GetBool(nameof(ExportOverrideDecimalSeparator), false);
            ExportOverrideDecimalSeparatorCharacter = settings.GetEnum(nameof(ExportOverrideDecimalSeparatorCharacter), OverrideDecimalSeparatorCharacter.Period);
        }

        /// <summary>Scale of the dialogs' contents; takes effect on restart.</summary>
        public static double UIScale { get; set; }
        /// <summary>Scale of the charts' drawing; takes effect on restart.</summary>
        public static double ChartingScale { get; set; }
        /// <summary>Folder of recorded files and site templates; null until the user picks one.</summary>
        public static string DataStorageLocation { get; set; }
        public static bool MovingBoatShowMeasurementTabsWhenSummaryIsVisible { get; set; }
        public static int MovingBoatVisibleTimeSeriesChartCount { get; set; }
        public static SummaryReportChartType MovingBoatSummaryReportChartType { get; set; }
        public static ExtrapMethodFitType MovingBoatExtrapMethodFitType { get; set; }
        public static bool MovingBoatAutomaticMatlabExport { get; set; }
        public static bool MovingBoatApplyAutomaticExtrapMethod { get; set; }
        public static int StationaryVisibleTimeSeriesChartCount { get; set; }
        public static bool StationaryApplyAutomaticExtrapMethod { get; set; }
        public static bool ExportOverrideDecimalSeparator { get; set; }
        public static OverrideDecimalSeparatorCharacter ExportOverrideDecimalSeparatorCharacter { get; set; }

        public static void Save()
        {
            // The saved bag holds only the keys written here.
            var settings = new PropertyBag();
            settings.SetDouble(nameof(UIScale), UIScale);
            settings.SetDouble(nameof(ChartingScale), ChartingScale);
            // A null folder is left out rather than stored; on the next load the missing key reads
            // back as null.
            if (DataStorageLocation != null)
                settings.SetString(nameof(DataStorageLocation), DataStorageLocation);
            settings.SetBool(nameof(MovingBoatShowMeasurementTabsWhenSummaryIsVisible), MovingBoatShowMeasurementTabsWhenSummaryIsVisible);
            settings.SetInt(nameof(MovingBoatVisibleTimeSeriesChartCount), MovingBoatVisibleTimeSeriesChartCount);
            settings.SetEnum(nameof(MovingBoatSummaryReportChartType), MovingBoatSummaryReportChartType);
            settings.SetEnum(nameof(MovingBoatExtrapMethodFitType), MovingBoatExtrapMethodFitType);
            settings.SetBool(nameof(MovingBoatAutomaticMatlabExport), MovingBoatAutomaticMatlabExport);
            settings.SetBool(nameof(MovingBoatApplyAutomaticExtrapMethod), MovingBoatApplyAutomaticExtrapMethod);
            settings.SetInt(nameof(StationaryVisibleTimeSeriesChartCount), StationaryVisibleTimeSeriesChartCount);
            settings.SetBool(nameof(StationaryApplyAutomaticExtrapMethod), StationaryApplyAutomaticExtrapMethod);
            settings.SetBool(nameof(ExportOverrideDecimalSeparator), ExportOverrideDecimalSeparator);
            settings.SetEnum(nameof(ExportOverrideDecimalSeparatorCharacter), ExportOverrideDecimalSeparatorCharacter);
            // Errors from saving are not caught here and reach the caller.
            SettingsManager.SaveSettings(SettingsName, settings);
        }
    }
}
