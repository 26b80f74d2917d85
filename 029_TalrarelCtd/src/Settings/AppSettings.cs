/*
 * Stores settings as strings in one registry key of the current user and reads them back through
 * typed helpers that fall back to a default when a value is missing or does not parse. Numbers are
 * written and parsed with the invariant culture, so stored text reads the same under any regional
 * settings. Stored setters go through Set, which writes and raises SettingsUpdated only when the
 * text differs from what is stored. Service mode and the restart flag live only in memory. Chart
 * layout and plot choices are clamped or defaulted on read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Win32;
using Talrarel.Ctd.CtdFiles;
using Talrarel.Ctd.CtdMeasurements;
using Talrarel.Ctd.UserControls.Charts;
using Talrarel.Ctd.UserControls.Map;
using Talrarel.Globals.LatitudeLongitude;

namespace Talrarel.Ctd.Settings
{
    /// <summary>
    /// The program's settings, kept in the current user's registry under
    /// <see cref="Constants.SettingsRegistryPath"/>. Changing a setting raises SettingsUpdated.
    /// </summary>
    public static class AppSettings
    {
        /// <summary>
        /// Used for every number read or written here, so stored decimals always use a period
        /// whatever the user's culture.
        /// </summary>
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
        /// <summary>
        /// Backing field for IsServiceModeEnabled. It is held in memory only, so it starts false on
        /// each run.
        /// </summary>
        private static bool _isServiceModeEnabled;

        /// <summary>Where the language library reads the language file from.</summary>
        private const string LanguageRegistryPath = @"SOFTWARE\TalteVan\IQ\00";

        /// <summary>
        /// Static event raised with a null sender. Handlers stay attached until they remove
        /// themselves, because the class is never disposed.
        /// </summary>
        public static event EventHandler SettingsUpdated;

        public static void NotifySettingsUpdated()
        {
            // Copied to a local so the null check and the call use the same delegate.
            var handler = SettingsUpdated;
            if (handler != null)
                handler(null, EventArgs.Empty);
        }

        #region Registry

        public static string GetRegistrySetting(string name, string defaultValue)
        {
            // OpenSubKey returns null when the key does not exist yet, for example before any
            // setting has been written. Every value then reads as its default.
            using (var key = Registry.CurrentUser.OpenSubKey(Constants.SettingsRegistryPath))
            {
                // The as-string cast turns a registry value of another type into null, so such a
                // value also falls back to the default.
                var value = key == null ? null : key.GetValue(name) as string;
                return value ?? defaultValue;
            }
        }

        public static void SetRegistrySetting(string name, string value)
        {
            // CreateSubKey opens the key, or creates it on first write. A null value is stored as
            // an empty string; the typed getters fail to parse it and return their default, while
            // GetRegistrySetting returns the empty string itself.
            using (var key = Registry.CurrentUser.CreateSubKey(Constants.SettingsRegistryPath))
                key.SetValue(name, value ?? "");
        }

        private static void Set(string name, string value)
        {
            // Comparing with the stored text first means storing the same value again raises
            // nothing. Example: setting ChartsFontSize to 12 on a fresh install writes "12" and
            // notifies, because nothing was stored yet, even though 12 is the default.
            if (GetRegistrySetting(name, null) == value)
                return;
            SetRegistrySetting(name, value);
            NotifySettingsUpdated();
        }

        private static double GetDouble(string name, double defaultValue)
        {
            double value;
            // NumberStyles.Float accepts a sign, a decimal point and an exponent but no thousands
            // separator. Missing or malformed text yields defaultValue.
            return double.TryParse(GetRegistrySetting(name, null), NumberStyles.Float, Invariant, out value) ? value : defaultValue;
        }

        private static void SetDouble(string name, double value)
        {
            // The round-trip format "R" writes enough digits for GetDouble to parse back the same
            // double.
            Set(name, value.ToString("R", Invariant));
        }

        private static int GetInt(string name, int defaultValue)
        {
            int value;
            return int.TryParse(GetRegistrySetting(name, null), NumberStyles.Integer, Invariant, out value) ? value : defaultValue;
        }

        private static void SetInt(string name, int value)
        {
            Set(name, value.ToString(Invariant));
        }

        private static bool GetBool(string name, bool defaultValue)
        {
            bool value;
            // bool.TryParse accepts "True" and "False" in any letter case, which covers what
            // SetBool writes.
            return bool.TryParse(GetRegistrySetting(name, null), out value) ? value : defaultValue;
        }

        private static void SetBool(string name, bool value)
        {
            Set(name, value.ToString(Invariant));
        }

        private static T GetEnum<T>(string name, T defaultValue) where T : struct
        {
            T value;
            // Enum.TryParse also accepts numeric text such as "7", and IsDefined then rejects a
            // number with no named member, so it reads as the default. This overload matches names
            // case-sensitively.
            return Enum.TryParse(GetRegistrySetting(name, null), out value) && Enum.IsDefined(typeof(T), value) ? value : defaultValue;
        }

        private static void SetEnum<T>(string name, T value) where T : struct
        {
            // Stores the member name rather than its number, and GetEnum reads it back by that
            // name.
            Set(name, value.ToString());
        }

        #endregion

        #region Program

        /// <summary>Set when a changed setting needs the program started again; not stored.</summary>
        public static bool IsRestartRequired { get; set; }

        /// <summary>Service mode lasts until the program ends; not stored.</summary>
        public static bool IsServiceModeEnabled
        {
            get { return _isServiceModeEnabled; }
            set
            {
                // Only an actual change notifies, as Set does for stored settings.
                if (_isServiceModeEnabled == value)
                    return;
                _isServiceModeEnabled = value;
                NotifySettingsUpdated();
            }
        }

        public static bool IsFirstRun
        {
            get { return GetBool("IsFirstRun", true); }
            set { SetBool("IsFirstRun", value); }
        }

        public static bool ShowConfirmationDialogOnQuit
        {
            get { return GetBool("ShowConfirmationDialogOnQuit", true); }
            set { SetBool("ShowConfirmationDialogOnQuit", value); }
        }

        /// <summary>
        /// Chooses the language file the language library loads at the next start.
        /// </summary>
        public static void SetLanguageFile(string languageFile)
        {
            // Written under its own registry path and not through Set, so no SettingsUpdated is
            // raised. The change is recorded only through IsRestartRequired.
            using (var key = Registry.CurrentUser.CreateSubKey(LanguageRegistryPath))
                key.SetValue("LanguageFile", languageFile ?? "");
            IsRestartRequired = true;
        }

        #endregion

        #region Window layout

        /// <summary>
        /// -1 is returned for each window or panel position and size that has never been stored.
        /// </summary>
        public static double MainWindowTop { get { return GetDouble("MainWindow\\Top", -1); } set { SetDouble("MainWindow\\Top", value); } }
        public static double MainWindowLeft { get { return GetDouble("MainWindow\\Left", -1); } set { SetDouble("MainWindow\\Left", value); } }
        public static double MainWindowWidth { get { return GetDouble("MainWindow\\Width", -1); } set { SetDouble("MainWindow\\Width", value); } }
        public static double MainWindowHeight { get { return GetDouble("MainWindow\\Height", -1); } set { SetDouble("MainWindow\\Height", value); } }
        public static bool MainWindowIsMaximized { get { return GetBool("MainWindow\\IsMaximized", true); } set { SetBool("MainWindow\\IsMaximized", value); } }
        public static double DataViewChartsWidth { get { return GetDouble("DataView\\ChartsWidth", -1); } set { SetDouble("DataView\\ChartsWidth", value); } }
        public static double DataViewSelectionPanelHeight { get { return GetDouble("DataView\\SelectionPanelHeight", -1); } set { SetDouble("DataView\\SelectionPanelHeight", value); } }

        #endregion

        #region General

        public static double GeneralDepthCalculationAltitudeWhenUndefined
        {
            get { return GetDouble("General\\DepthCalculationAltitudeWhenUndefined", Constants.DefaultDepthCalculationAltitudeWhenUndefined); }
            set { SetDouble("General\\DepthCalculationAltitudeWhenUndefined", value); }
        }

        public static LatitudeLongitudeFormat LatitudeLongitudeFormat
        {
            // Falls back to the enum's zero value when nothing valid is stored.
            get { return GetEnum("General\\LatitudeLongitudeFormat", default(LatitudeLongitudeFormat)); }
            set { SetEnum("General\\LatitudeLongitudeFormat", value); }
        }

        #endregion

        #region Charts

        public static SampleListType ChartsSampleListType
        {
            get { return GetEnum("Charts\\SampleListType", SampleListType.DownAndUp); }
            set { SetEnum("Charts\\SampleListType", value); }
        }

        public static bool ChartsIsAutoFitChartEnabled { get { return GetBool("Charts\\IsAutoFitChartEnabled", true); } set { SetBool("Charts\\IsAutoFitChartEnabled", value); } }
        public static bool ChartsIsShowSamplesEnabled { get { return GetBool("Charts\\IsShowSamplesEnabled", false); } set { SetBool("Charts\\IsShowSamplesEnabled", value); } }
        public static int ChartsAutoLoadMaxNumber { get { return GetInt("Charts\\AutoLoadMaxNumber", 5); } set { SetInt("Charts\\AutoLoadMaxNumber", value); } }
        public static int ChartsFontSize { get { return GetInt("Charts\\FontSize", 12); } set { SetInt("Charts\\FontSize", value); } }
        public static int ChartsPointSize { get { return GetInt("Charts\\PointSize", 3); } set { SetInt("Charts\\PointSize", value); } }
        public static double ChartsLineWidth { get { return GetDouble("Charts\\LineWidth", 1); } set { SetDouble("Charts\\LineWidth", value); } }

        public static int ChartsLayoutRows
        {
            // The stored row count is clamped to the range 1 to MaxNumberOfCharts.
            get { return Math.Max(1, Math.Min(Constants.MaxNumberOfCharts, GetInt("Charts\\LayoutRows", 1))); }
            set { SetInt("Charts\\LayoutRows", value); }
        }

        /// <summary>Rows times columns never exceeds <see cref="Constants.MaxNumberOfCharts"/>.</summary>
        public static int ChartsLayoutCols
        {
            // Columns are capped at MaxNumberOfCharts divided by the clamped row count, rounded
            // down by integer division, and are at least 1. Example with a maximum of 6: 4 rows
            // give 6 / 4 = 1, so a stored 3 reads as 1. With 2 rows the cap is 3.
            get { return Math.Max(1, Math.Min(Constants.MaxNumberOfCharts / ChartsLayoutRows, GetInt("Charts\\LayoutCols", 3))); }
            set { SetInt("Charts\\LayoutCols", value); }
        }

        public static bool ChartsCommonAxisIsHorizontal { get { return GetBool("Charts\\CommonAxisIsHorizontal", false); } set { SetBool("Charts\\CommonAxisIsHorizontal", value); } }

        public static ChartsAxisSynchronizationType ChartsAxisSynchronization
        {
            get { return GetEnum("Charts\\AxisSynchronization", ChartsAxisSynchronizationType.CommonAxisOnly); }
            set { SetEnum("Charts\\AxisSynchronization", value); }
        }

        public static ICtdMeasurement ChartsCommonAxisCtdMeasurement
        {
            // When FromId yields null for the stored id, or no id is stored, the common axis is
            // depth.
            get { return CtdMeasurementBase.FromId(GetRegistrySetting("Charts\\CommonAxisMeasurement", null)) ?? CtdDepthMeasurement.Instance; }
            set { Set("Charts\\CommonAxisMeasurement", value.Id); }
        }

        /// <summary>Measurements a chart can show against the common axis.</summary>
        public static IEnumerable<ICtdMeasurement> AvailablePlotMeasurements
        {
            get { return CtdMeasurementBase.All; }
        }

        /// <summary>
        /// Default measurement for each chart index in order: index 0 is temperature, 1 is
        /// salinity, and so on up to index 5.
        /// </summary>
        private static readonly ICtdMeasurement[] DefaultPlots =
            {
                CtdTemperatureMeasurement.Instance, CtdSalinityMeasurement.Instance, CtdSoundSpeedMeasurement.Instance,
                CtdConductivityMeasurement.Instance, CtdSpecificConductanceMeasurement.Instance, CtdDensityMeasurement.Instance
            };

        public static ICtdMeasurement GetPlotForChart(int chartIndex)
        {
            // A stored id wins. Otherwise chartIndex picks from DefaultPlots, so an index with
            // nothing stored must be 0 to 5, because the array holds six measurements.
            return CtdMeasurementBase.FromId(GetRegistrySetting("Charts\\Plot" + chartIndex.ToString(Invariant), null)) ?? DefaultPlots[chartIndex];
        }

        public static void SetPlotForChart(int chartIndex, ICtdMeasurement ctdMeasurement)
        {
            // Stored per chart position, so a plot choice stays with its chart slot.
            Set("Charts\\Plot" + chartIndex.ToString(Invariant), ctdMeasurement.Id);
        }

        #endregion

        #region Map

        /// <summary>
        /// The default replaces only a missing value; an empty stored string is returned as it is.
        /// </summary>
        public static string MapName { get { return GetRegistrySetting("Map\\Name", Map.BackgroundLayerHelper.DefaultMapName); } set { Set("Map\\Name", value); } }
        public static bool MapDisplayUpCastLocation { get { return GetBool("Map\\DisplayUpCastLocation", false); } set { SetBool("Map\\DisplayUpCastLocation", value); } }

        public static MapCoordinatesControlType MapCoordinatesControlType
        {
            get { return GetEnum("Map\\CoordinatesControlType", MapCoordinatesControlType.OneLine); }
            set { SetEnum("Map\\CoordinatesControlType", value); }
        }

        /// <summary>
        /// True while SettingsUpdated reports changed custom maps or images, so the map is built
        /// again even when its name stays.
        /// </summary>
        public static bool MapSettingsUpdated { get; set; }

        #endregion
    }
}
