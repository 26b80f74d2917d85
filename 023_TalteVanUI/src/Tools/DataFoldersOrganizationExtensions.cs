namespace TalteVan.UI.Tools
{
    using System;
    using System.Globalization;
    using System.Linq;

    using TalteVan.Framework.Data;
    using TalteVan.Globals;
    using TalteVan.Localization;

    /// <summary>
    /// Extension methods for <see cref="DataFoldersOrganization"/>.
    /// </summary>
    public static class DataFoldersOrganizationExtensions
    {
        /// <summary>
        /// Translates the specified <see cref="DataFoldersOrganization"/> value.
        /// </summary>
        /// <param name="enumValue">The enum value.</param>
        /// <returns>Translated enum value.</returns>
        public static String Translate(this DataFoldersOrganization enumValue)
        {
            // Values without a specific resource string fall back to the generic enum translation.
            switch (enumValue)
            {
                case DataFoldersOrganization.SiteName:
                    return Lang.HH_Enums_DataFoldersOrganization_SiteName;
                case DataFoldersOrganization.SiteNumber:
                    return Lang.HH_Enums_DataFoldersOrganization_SiteNumber;
                case DataFoldersOrganization.Month:
                    return Lang.HH_Enums_DataFoldersOrganization_Month;
                default:
                    return enumValue.DefaultTranslate();
            }
        }

        /// <summary>
        /// Builds the folder name a data file is filed under. Blank site names or numbers fall back
        /// to "---", which is also the name for any unhandled value, so such files share one
        /// folder.
        /// </summary>
        public static string GetFolderName(this DataFoldersOrganization enumValue, DataFile dataFile)
        {
            string folderName;

            switch (enumValue)
            {
                case DataFoldersOrganization.SiteName:
                    folderName = dataFile.Properties.SiteName.StringIsNullOrWhiteSpace() ? "---" : dataFile.Properties.SiteName.Trim();
                    break;

                case DataFoldersOrganization.SiteNumber:
                    folderName = dataFile.Properties.SiteNumber.StringIsNullOrWhiteSpace() ? "---" : dataFile.Properties.SiteNumber.Trim();
                    break;

                case DataFoldersOrganization.Month:
                    // Start time is converted to local time before taking the month, so a file
                    // started near midnight at month end is filed by the local calendar, e.g.
                    // "2024-03".
                    folderName = dataFile.Properties.StartTime.UtcToLocalTime().ToString("yyyy-MM", DateTimeFormatInfo.InvariantInfo);
                    break;

                default:
                    folderName = "---";
                    break;
            }

            // Don't allow files with an extension, because it can be confused with a file name with extension (e.g. "8.1" can be confused with the file "8.1.txt").
            folderName = folderName.Replace(".", "_");

            // These windows and/or pocket pc filenames are not allowed (e.g. 'AUX1' or 'CON').
            var reservedFileNames = GlobalUtilities.GetReservedFileNames();
            // Match is a prefix test, so "CONGO" is changed as well as "CON". Inserting "_" at
            // index 2 turns "AUX1" into "AU_X1"; this assumes every matched name has at least two
            // characters.
            if (reservedFileNames.Any(n => folderName.StartsWith(n, StringComparison.OrdinalIgnoreCase)))
            {
                folderName = folderName.Insert(2, "_");
            }

            return folderName;
        }
    }
}
