/*
 * Names of the data and settings root folders on the handheld and of several folders they contain.
 */
namespace TalteVan.Globals
{
    public static class HandheldDataFolderOrganization
    {
        public const string FlowTrackerRootDataFolderName = "FT_Data";

        public const string UploadsFolderName = "Uploads";
        public const string DataFilesFolderName = "DataFiles";
        public const string CrashesReportsFolderName = "CrashReports";

        public const string FlowTrackerRootSettingsFolderName = "FT_Settings";
        public const string ConfigurationTemplatesFolderName = "ConfigurationTemplates";
    }
}
