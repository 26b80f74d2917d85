/*
 * Tells whether two paths name the same place: each is converted through Uri to a full local path,
 * trailing separators are trimmed, and case is ignored.
 */
using System;
using System.IO;

namespace TalteVan.Loader
{
    public static class LoaderUtilities
    {
        public static bool ArePathsEqual(string path1, string path2)
        {
            // new Uri needs an absolute path or URI; a relative one throws UriFormatException.
            var fullPath1 = Path.GetFullPath(new Uri(path1).LocalPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            var fullPath2 = Path.GetFullPath(new Uri(path2).LocalPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return string.Equals(fullPath1, fullPath2, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
