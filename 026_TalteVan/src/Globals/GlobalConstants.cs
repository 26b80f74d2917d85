using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace TalteVan.Globals
{
    public static partial class GlobalConstants
    {
        public const string BuildVersion = "1.6.7";
        public const string CompanyName = "TalteVan";
        public const string Copyright = "Copyright © TalteVan 2018";
        public const string Website = "www.company.example";
        public const string SupportEmail = "support@company.example";
        public const string BugReportsEmail = "bugreport@company.example";
        public const string Phone = "+1-555-0100";
        public const string MainApplicationName = "FlowTracker2";
        public const string NeutralResourcesLanguageAttribute = "en-US";
        public const double DefaultSamplingRate = 2;

        /// <summary>
        /// SHA-256 (hex) of the administrator password that IsAdminPasswordValid accepts. Empty, so
        /// no password is accepted until an administrator sets this.
        /// </summary>
        public static readonly string AdminPasswordHash = "";

        /// <summary>
        /// Settings live on the storage card, so this path is only usable after the drives have
        /// mounted.
        /// </summary>
        public static readonly string ApplicationSettingsFolder = Path.Combine(GlobalPaths.StorageCardPath, "FT_Settings");
        /// <summary>
        /// Takes the running assembly's location, so in the loader it points at the loader's own
        /// folder.
        /// </summary>
        public static readonly string ApplicationExeFolder = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
        public static readonly string FlowTrackerExePath = Path.Combine(ApplicationExeFolder, GlobalPaths.FlowTrackerExeName);
        public static readonly bool IsRunningOnDesktop = GlobalPaths.IsRunningOnDesktop;

        /// <summary>
        /// Min date the application may need. At any time it may be more correct to have a clock that is too fast instead of too slow (in case the clock is already more correct)
        /// Upgrading the PocketAgent from outside the sonde where its date/time mechanism is unavailable to synchronize
        ///  is one reason why this logic is preferable compared to basing it on the previous recorded timestamp
        /// </summary>
        public static readonly DateTime MinAcceptableCurrentDate = (GlobalUtilities.GetExeBuildDate() ?? new DateTime(2015, 10, 1)).AddDays(-1);

        /// <summary>
        /// Max acceptable date - detection of glitched time
        /// </summary>
        public static readonly DateTime MaxAcceptableCurrentDate = new DateTime(2099, 12, 31);

        /// <summary>
        /// Invariant culture keeps formatting the same whatever the device locale.
        /// </summary>
        public static readonly CultureInfo CurrentCulture = CultureInfo.InvariantCulture;
        public static readonly DateTime MinAcceptableUtcTime = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    }
}
