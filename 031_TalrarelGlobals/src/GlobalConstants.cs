using System;
using System.IO;
using System.Reflection;

namespace Talrarel.Globals
{
    public static partial class GlobalConstants
    {
        /// <summary>
        /// The folder the program runs from, ending with a separator (file names are appended to
        /// it directly).
        /// </summary>
        public static readonly string MainApplicationExeFolder = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// The running program's own folder under the user's application data (each program
        /// keeps its settings and caches apart).
        /// </summary>
        public static readonly string MainApplicationDataFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TalteVan",
            (Assembly.GetEntryAssembly() ?? typeof(GlobalConstants).Assembly).GetName().Name);

        /// <summary>
        /// The files database of the files the user picked one by one (the folder scan keeps its
        /// own cache in the scanned folder).
        /// </summary>
        public static readonly string MainApplicationSelectedFilesCache = Path.Combine(MainApplicationDataFolder, "SelectedFilesCache.dat");

        /// <summary>
        /// The instrument's time base: its clock and sample times count from here, and a time equal
        /// to it means "never set".
        /// </summary>
        public static readonly DateTime UswMinDate = new DateTime(2000, 1, 1);
    }
}
