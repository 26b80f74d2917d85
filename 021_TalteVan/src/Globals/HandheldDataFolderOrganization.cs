namespace TalteVan.Globals
{
    /// <summary>
    /// These hold bare folder names, not paths, so callers combine them with a base location
    /// themselves. The data folder is expected to hold the uploads, data files and crash reports
    /// folders, and the settings folder the configuration templates.
    /// </summary>
    public static class HandheldDataFolderOrganization
    {
        /// <summary>
        /// Folder name which contains all the handheld software's data including crash reports, 
        /// discharge measurements, etc.
        /// </summary>
        public const string FlowTrackerRootDataFolderName = "FT_Data";

        /// <summary>
        /// Name of the folder where data should be placed when users wish to upload measurements to their field stations
        /// </summary>
        public const string UploadsFolderName = "Uploads";

        /// <summary>
        /// Name of the folder where raw, uploadable measurement data files are placed
        /// </summary>
        public const string DataFilesFolderName = "DataFiles";

        /// <summary>
        /// Name of the folder containing crash logs created by the handheld software
        /// </summary>
        public const string CrashesReportsFolderName = "CrashReports";

        /// <summary>
        /// Root folder for persistently storing user settings.
        /// </summary>
        public const string FlowTrackerRootSettingsFolderName = "FT_Settings";

        /// <summary>
        /// Folder containing the list of configurations available for new measurement configuration selection.
        /// </summary>
        public const string ConfigurationTemplatesFolderName = "ConfigurationTemplates";

    }
}
