using System;
using System.IO;
using System.Reflection;

namespace TalteVan.Clients.Wpf
{
    /// <summary>
    /// Paths of the running program.
    /// </summary>
    public static class WpfConstants
    {
        public static readonly string ApplicationExePath = Assembly.GetExecutingAssembly().Location;

        /// <summary>Holds the Languages and SupportFiles folders shipped with the program.</summary>
        public static readonly string ApplicationExeFolder = Path.GetDirectoryName(ApplicationExePath);

        /// <summary>The program's own settings and working files, per user.</summary>
        public static readonly string InternalDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TalteVan", "RSQ");
    }
}
