using System;
using System.Globalization;
using System.IO;

namespace TalteVan.Globals
{
    /// <summary>
    /// Members the desktop FlowTracker program (TalteVan.FlowTracker) calls.
    /// </summary>
    public static partial class GlobalUtilities
    {
        /// <summary>
        /// Writes the error into the desktop program's CrashReports folder, where the main window
        /// finds it at the next start. The code tells where the error was caught.
        /// </summary>
        public static void SaveCrashReport(Exception exception, int code)
        {
            try
            {
                var folder = Path.Combine(GlobalConstants.ApplicationDataFolder, "CrashReports");
                CreateFolderIfMissing(folder);
                var path = Path.Combine(folder, "CrashReport_" + DateTime.UtcNow.ToString("yyyyMMdd_HHmmss_fff", CultureInfo.InvariantCulture) + ".txt");
                File.WriteAllText(path, DateTime.UtcNow.ToString("u", CultureInfo.InvariantCulture) + Environment.NewLine +
                                        GetBuildVersionAndDateString() + Environment.NewLine +
                                        "Code: " + code.ToString(CultureInfo.InvariantCulture) + Environment.NewLine + exception);
            }
            catch (Exception ex) when (IsCommonException(ex))
            {
                // A report that cannot be written is lost.
            }
        }

        /// <summary>
        /// True when the text is null, empty or equal to the value (e.g. a PropertyChanged name that
        /// is empty, meaning all properties, or the one property of interest).
        /// </summary>
        public static bool StringIsNullEmptyOrValue(string text, string value)
        {
            return string.IsNullOrEmpty(text) || text == value;
        }

        public static bool CompareByteArrays(byte[] first, byte[] second)
        {
            if (first.Length != second.Length)
                return false;
            for (int i = 0; i < first.Length; i++)
            {
                if (first[i] != second[i])
                    return false;
            }
            return true;
        }
    }
}
