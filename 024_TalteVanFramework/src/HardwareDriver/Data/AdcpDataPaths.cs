using TalteVan.Globals;
using TalteVan.Globals.Tools.TemporaryStorage;

namespace TalteVan.Framework.HardwareDriver.Data
{
    /// <summary>
    /// Contains paths to data files created or partially created on an ADCP or other temporary file backup.
    /// </summary>
    public class AdcpDataPaths
    {
        /// <summary>
        /// Creates the files in the temporary storage area, for each file that is included.
        /// </summary>
        public static AdcpDataPaths CreateInTemporaryStorage(bool includeYdff = true, bool includeJsonLog = true)
        {
            // A path is requested only for each included file; an excluded file gets null.
            return new AdcpDataPaths(
                (string)(includeYdff ? TemporaryStorageManager.GetTemporaryFile() : null),
                (string)(includeJsonLog ? TemporaryStorageManager.GetTemporaryFile() : null));
        }

        public AdcpDataPaths(string ydffDataPath, string jsonLogDataPath)
        {
            YdffDataPath = ydffDataPath;
            JsonLogDataPath = jsonLogDataPath;
        }

        public string YdffDataPath { get; }

        public string JsonLogDataPath { get; }

        /// <summary>
        /// Null paths are skipped. By default, delete errors are ignored so that cleanup continues
        /// with the other file.
        /// </summary>
        public void DiscardFiles(bool ignoreErrors = true)
        {
            if (JsonLogDataPath != null)
            {
                PortableIO.DeleteFileIfPresent(JsonLogDataPath, ignoreErrors);
            }
            if (YdffDataPath != null)
            {
                PortableIO.DeleteFileIfPresent(YdffDataPath, ignoreErrors);
            }
        }
    }
}
