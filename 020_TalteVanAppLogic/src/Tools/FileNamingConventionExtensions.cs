/*
 * Turns the user's file naming and folder organization choices into names for a session. Both
 * extension methods follow the same rules: null or blank site fields become "---" and other fields
 * are trimmed. Dates use the invariant culture and the local clock at the time of the call. Each
 * result passes through PortableIO's file-name cleanup, and any remaining dots are then replaced
 * by '_'.
 */
using System;
using System.Globalization;
using TalteVan.Framework.Data;
using TalteVan.Globals;

namespace TalteVan.AppLogic.Tools
{
    public static class FileNamingConventionExtensions
    {
        /// <summary>
        /// Builds a session file name (without extension) from the site information and the local
        /// time of the call. Blank site fields become "---"; characters not allowed in file names
        /// and dots become '_'.
        /// </summary>
        public static string GetFileName(this FileNamingConvention enumValue, SiteInformation siteInformation)
        {
            // The ?. on siteInformation means a null SiteInformation gives "---" for every field
            // instead of throwing.
            string Field(string value) => string.IsNullOrWhiteSpace(value) ? "---" : value.Trim();
            var siteName = Field(siteInformation?.SiteName);
            var stationNumber = Field(siteInformation?.StationNumber);
            var measurementNumber = Field(siteInformation?.MeasurementNumber);
            // The clock is read once, so the date and date-time variants always agree, even at
            // midnight.
            var localNow = DateTime.Now;
            var date = localNow.ToString("yyyyMMdd", DateTimeFormatInfo.InvariantInfo);
            // The invariant culture keeps the digits and the separators the same whatever the
            // device's regional settings are.
            var dateTime = localNow.ToString("yyyyMMdd-HHmmss", DateTimeFormatInfo.InvariantInfo);

            string result;
            switch (enumValue)
            {
                case FileNamingConvention.SiteName: result = siteName; break;
                case FileNamingConvention.SiteNameDate: result = siteName + "_" + date; break;
                case FileNamingConvention.SiteNameDateTime: result = siteName + "_" + dateTime; break;
                case FileNamingConvention.DateSiteName: result = date + "_" + siteName; break;
                case FileNamingConvention.DateTimeSiteName: result = dateTime + "_" + siteName; break;
                case FileNamingConvention.StationNumber: result = stationNumber; break;
                case FileNamingConvention.StationNumberDate: result = stationNumber + "_" + date; break;
                case FileNamingConvention.StationNumberDateTime: result = stationNumber + "_" + dateTime; break;
                case FileNamingConvention.DateStationNumber: result = date + "_" + stationNumber; break;
                case FileNamingConvention.DateTimeStationNumber: result = dateTime + "_" + stationNumber; break;
                case FileNamingConvention.StationNumberMeasurementNumber: result = stationNumber + "_" + measurementNumber; break;
                case FileNamingConvention.StationNumberMeasurementNumberDate: result = stationNumber + "_" + measurementNumber + "_" + date; break;
                // Any convention not listed, including values added later, falls back to the
                // date-time alone.
                default: result = dateTime; break;
            }
            // The dot replacement runs after the cleanup. A site named " Bridge 2.1 " is trimmed
            // and becomes "Bridge 2_1".
            return PortableIO.InputStringToProperFileNameWithoutExtension(result).Replace(".", "_");
        }
    }

    public static class DataFoldersOrganizationExtensions
    {
        /// <summary>
        /// Folder a finished session is filed under; blank site fields become "---".
        /// </summary>
        public static string GetFolderName(this DataFoldersOrganization enumValue, SiteInformation siteInformation)
        {
            // The same blank-field rule as GetFileName, so the file and folder names of a session
            // match.
            string Field(string value) => string.IsNullOrWhiteSpace(value) ? "---" : value.Trim();
            string result;
            switch (enumValue)
            {
                case DataFoldersOrganization.SiteName: result = Field(siteInformation?.SiteName); break;
                case DataFoldersOrganization.StationNumber: result = Field(siteInformation?.StationNumber); break;
                // This reads the clock separately from GetFileName, so a folder and a file named
                // near the turn of a month may differ.
                case DataFoldersOrganization.YearAndMonth: result = DateTime.Now.ToString("yyyy-MM", DateTimeFormatInfo.InvariantInfo); break;
                case DataFoldersOrganization.StationNumberMeasurementNumber: result = Field(siteInformation?.StationNumber) + "_" + Field(siteInformation?.MeasurementNumber); break;
                case DataFoldersOrganization.StationNumberMeasurementNumberDate:
                    result = Field(siteInformation?.StationNumber) + "_" + Field(siteInformation?.MeasurementNumber) + "_" + DateTime.Now.ToString("yyyyMMdd", DateTimeFormatInfo.InvariantInfo);
                    break;
                // Values not listed all share the single "---" folder.
                default: result = "---"; break;
            }
            // The same cleanup as for file names, so a site "v1.2" is filed under "v1_2".
            return PortableIO.InputStringToProperFileNameWithoutExtension(result).Replace(".", "_");
        }
    }
}
