using System;
using System.Collections.ObjectModel;
using System.Linq;
using TalteVan.AppLogic.Tools;
using TalteVan.Framework.Data;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;

namespace TalteVan.AppLogic
{
    /// <summary>
    /// Application settings shared by the screens. They are read from the settings folder on first
    /// use and written by Save, which also raises SettingsChanged. LocalSettings holds per-screen
    /// values (dialog choices) in the same file.
    /// </summary>
    public static partial class AppLogicSettings
    {
        private const string SettingsName = nameof(AppLogicSettings);

        static AppLogicSettings()
        {
            PropertyBag settings;
            try
            {
                settings = SettingsManager.LoadSettings(SettingsName);
            }
            catch (Exception e) when (PlatformUtilities.IsCommonException(e))
            {
                settings = new PropertyBag();
            }

            FileNamingConvention = settings.GetEnum(nameof(FileNamingConvention), FileNamingConvention.SiteNameDateTime);
            DataFoldersOrganization = settings.GetEnum(nameof(DataFoldersOrganization), DataFoldersOrganization.SiteName);
            SoftwareUpdateCheckFrequency = settings.GetEnum(nameof(SoftwareUpdateCheckFrequency), SoftwareUpdateCheckFrequency.Weekly);
            IsCrashReportingEnabled = settings.GetBool(nameof(IsCrashReportingEnabled), true);
            DisconnectFromInstrumentAfterEachOperation = settings.GetBool(nameof(DisconnectFromInstrumentAfterEachOperation), false);
            AllowCompassCalibrationsOutsideMeasurementSession = settings.GetBool(nameof(AllowCompassCalibrationsOutsideMeasurementSession), false);
            AllowSimulatedConnections = settings.GetBool(nameof(AllowSimulatedConnections), false);
            ShowDiagnosticParameters = settings.GetBool(nameof(ShowDiagnosticParameters), false);
            PreserveManualChartScalesWhenSwitchingBetweenTransects = settings.GetBool(nameof(PreserveManualChartScalesWhenSwitchingBetweenTransects), false);
            MovingBoatEdgeDataCollectionCountValidSamplesOnly = settings.GetBool(nameof(MovingBoatEdgeDataCollectionCountValidSamplesOnly), false);
            MovingBoatAllowHighlightRecords = settings.GetBool(nameof(MovingBoatAllowHighlightRecords), false);
            MovingBoatSynchronizedChartsXAxes = settings.GetBool(nameof(MovingBoatSynchronizedChartsXAxes), true);
            MovingBoatShowQCWarnings = settings.GetBool(nameof(MovingBoatShowQCWarnings), true);
            MovingBoatShowSummaryPanel = settings.GetBool(nameof(MovingBoatShowSummaryPanel), true);
            MovingBoatSummaryReportShowQCWarningsOnCharts = settings.GetBool(nameof(MovingBoatSummaryReportShowQCWarningsOnCharts), true);
            MovingBoatSideBarManualOrderingEnabled = settings.GetBool(nameof(MovingBoatSideBarManualOrderingEnabled), false);
            NetworkRtkSendGga = settings.GetBool(nameof(NetworkRtkSendGga), false);
            StationaryDefaultAveragingInterval = settings.GetInt(nameof(StationaryDefaultAveragingInterval), 40);
            DataStorageLocation = settings.GetString(nameof(DataStorageLocation), null);
            LastSoftwareUpdateCheck = settings.GetDateTime(nameof(LastSoftwareUpdateCheck), DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc));
            CloudMainApplicationName = settings.GetString(nameof(CloudMainApplicationName), "");
            CloudLatestVersion = settings.GetString(nameof(CloudLatestVersion), "0.0");
            CloudSoftwareDownloadUrl = settings.GetString(nameof(CloudSoftwareDownloadUrl), "");
            CloudManualUrl = settings.GetString(nameof(CloudManualUrl), "");
            CloudManualCreationDate = settings.GetString(nameof(CloudManualCreationDate), "");
            CloudConfigurationFileModifiedDate = settings.GetString(nameof(CloudConfigurationFileModifiedDate), "");
            LocalManualCreationDate = settings.GetString(nameof(LocalManualCreationDate), "");
            var processes = settings.GetStringArray(nameof(EnabledDataCollectionProcesses), null)?
                .Select(p => Enum.TryParse(p, out DataCollectionProcess process) ? (DataCollectionProcess?)process : null)
                .Where(p => p != null).Select(p => p.Value).ToArray();
            EnabledDataCollectionProcesses = new ReadOnlyCollection<DataCollectionProcess>(
                processes != null && processes.Any() ? processes : GlobalUtilities.EnumGetValues<DataCollectionProcess>().ToArray());
            LocalSettings = settings.GetPropertyBag(nameof(LocalSettings), new PropertyBag());
        }

        public static event EventHandler SettingsChanged;

        public static FileNamingConvention FileNamingConvention { get; set; }
        public static DataFoldersOrganization DataFoldersOrganization { get; set; }
        public static SoftwareUpdateCheckFrequency SoftwareUpdateCheckFrequency { get; set; }
        public static bool IsCrashReportingEnabled { get; set; }
        public static bool DisconnectFromInstrumentAfterEachOperation { get; set; }
        public static bool AllowCompassCalibrationsOutsideMeasurementSession { get; set; }
        public static bool AllowSimulatedConnections { get; set; }
        public static bool ShowDiagnosticParameters { get; set; }
        public static bool PreserveManualChartScalesWhenSwitchingBetweenTransects { get; set; }
        public static bool MovingBoatEdgeDataCollectionCountValidSamplesOnly { get; set; }
        public static bool MovingBoatAllowHighlightRecords { get; set; }
        public static bool MovingBoatSynchronizedChartsXAxes { get; set; }
        public static bool MovingBoatShowQCWarnings { get; set; }
        public static bool MovingBoatShowSummaryPanel { get; set; }
        public static bool MovingBoatSummaryReportShowQCWarningsOnCharts { get; set; }
        public static bool MovingBoatSideBarManualOrderingEnabled { get; set; }
        public static bool NetworkRtkSendGga { get; set; }
        public static int StationaryDefaultAveragingInterval { get; set; }

        /// <summary>
        /// Folder for recorded and saved sessions; null until the user chooses one.
        /// </summary>
        public static string DataStorageLocation { get; set; }

        public static DateTime LastSoftwareUpdateCheck { get; set; }

        /// <summary>
        /// Values last received from the update server; the server address itself is configured by
        /// the host.
        /// </summary>
        public static string CloudMainApplicationName { get; set; }
        public static string CloudLatestVersion { get; set; }
        public static string CloudSoftwareDownloadUrl { get; set; }
        public static string CloudManualUrl { get; set; }
        public static string CloudManualCreationDate { get; set; }
        public static string CloudConfigurationFileModifiedDate { get; set; }
        public static string LocalManualCreationDate { get; set; }

        public static ReadOnlyCollection<DataCollectionProcess> EnabledDataCollectionProcesses { get; private set; }

        public static PropertyBag LocalSettings { get; }

        public static void SetEnabledDataCollectionProcesses(DataCollectionProcess[] processes)
        {
            EnabledDataCollectionProcesses = new ReadOnlyCollection<DataCollectionProcess>(processes.ToArray());
        }

        public static void Save()
        {
            var settings = new PropertyBag();
            settings.SetEnum(nameof(FileNamingConvention), FileNamingConvention);
            settings.SetEnum(nameof(DataFoldersOrganization), DataFoldersOrganization);
            settings.SetEnum(nameof(SoftwareUpdateCheckFrequency), SoftwareUpdateCheckFrequency);
            settings.SetBool(nameof(IsCrashReportingEnabled), IsCrashReportingEnabled);
            settings.SetBool(nameof(DisconnectFromInstrumentAfterEachOperation), DisconnectFromInstrumentAfterEachOperation);
            settings.SetBool(nameof(AllowCompassCalibrationsOutsideMeasurementSession), AllowCompassCalibrationsOutsideMeasurementSession);
            settings.SetBool(nameof(AllowSimulatedConnections), AllowSimulatedConnections);
            settings.SetBool(nameof(ShowDiagnosticParameters), ShowDiagnosticParameters);
            settings.SetBool(nameof(PreserveManualChartScalesWhenSwitchingBetweenTransects), PreserveManualChartScalesWhenSwitchingBetweenTransects);
            settings.SetBool(nameof(MovingBoatEdgeDataCollectionCountValidSamplesOnly), MovingBoatEdgeDataCollectionCountValidSamplesOnly);
            settings.SetBool(nameof(MovingBoatAllowHighlightRecords), MovingBoatAllowHighlightRecords);
            settings.SetBool(nameof(MovingBoatSynchronizedChartsXAxes), MovingBoatSynchronizedChartsXAxes);
            settings.SetBool(nameof(MovingBoatShowQCWarnings), MovingBoatShowQCWarnings);
            settings.SetBool(nameof(MovingBoatShowSummaryPanel), MovingBoatShowSummaryPanel);
            settings.SetBool(nameof(MovingBoatSummaryReportShowQCWarningsOnCharts), MovingBoatSummaryReportShowQCWarningsOnCharts);
            settings.SetBool(nameof(MovingBoatSideBarManualOrderingEnabled), MovingBoatSideBarManualOrderingEnabled);
            settings.SetBool(nameof(NetworkRtkSendGga), NetworkRtkSendGga);
            settings.SetInt(nameof(StationaryDefaultAveragingInterval), StationaryDefaultAveragingInterval);
            if (DataStorageLocation != null)
                settings.SetString(nameof(DataStorageLocation), DataStorageLocation);
            settings.SetDateTime(nameof(LastSoftwareUpdateCheck), DateTime.SpecifyKind(LastSoftwareUpdateCheck, DateTimeKind.Utc));
            settings.SetString(nameof(CloudMainApplicationName), CloudMainApplicationName);
            settings.SetString(nameof(CloudLatestVersion), CloudLatestVersion);
            settings.SetString(nameof(CloudSoftwareDownloadUrl), CloudSoftwareDownloadUrl);
            settings.SetString(nameof(CloudManualUrl), CloudManualUrl);
            settings.SetString(nameof(CloudManualCreationDate), CloudManualCreationDate);
            settings.SetString(nameof(CloudConfigurationFileModifiedDate), CloudConfigurationFileModifiedDate);
            settings.SetString(nameof(LocalManualCreationDate), LocalManualCreationDate);
            settings.SetStringArray(nameof(EnabledDataCollectionProcesses), EnabledDataCollectionProcesses.Select(p => p.ToString()).ToArray());
            settings.SetPropertyBag(nameof(LocalSettings), LocalSettings);
            SettingsManager.SaveSettings(SettingsName, settings);

            SettingsChanged?.Invoke(null, EventArgs.Empty);
        }
    }
}
