namespace TalteVan.Loader {
    using System;
    using System.IO;

    public static class LoaderUtilities {
        /// <summary>
        /// Both arguments must parse as absolute URIs, or new Uri throws. Trailing separators are
        /// trimmed and case is ignored, so "C:\A\" and "c:/a" compare equal.
        /// </summary>
        public static bool ArePathsEqual(string path1, string path2) {
            string path1Full = Path.GetFullPath(new Uri(path1).LocalPath)
                                   .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            string path2Full = Path.GetFullPath(new Uri(path2).LocalPath)
                                   .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            return path1Full.Equals(path2Full, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
