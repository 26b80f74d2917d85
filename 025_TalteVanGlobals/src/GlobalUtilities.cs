using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using TalteVan.Globals.Persistence;

namespace TalteVan.Globals
{
    /// <summary>
    /// Static helpers shared by the handheld and desktop programs. The file helpers wrap System.IO
    /// so the same calls serve the device and the PC.
    /// </summary>
    public static partial class GlobalUtilities
    {
        #region Paths and folders

        public static string PathCombine(string path1, string path2, params string[] pathRest)
        {
            var result = Path.Combine(path1, path2);
            foreach (var part in pathRest)
                result = Path.Combine(result, part);
            return result;
        }

        public static void CreateFolderIfMissing(string folderPath)
        {
            if (!Directory.Exists(folderPath))
                Directory.CreateDirectory(folderPath);
        }

        /// <summary>
        /// A file name without a folder part needs no folder, so nothing is created for it.
        /// </summary>
        public static void CreateFolderForFileIfNeeded(this string filePath)
        {
            var folderPath = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(folderPath))
                CreateFolderIfMissing(folderPath);
        }

        /// <summary>
        /// True when the file is gone afterwards, including when it was never there.
        /// </summary>
        public static bool TryDeleteFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                    File.Delete(filePath);
                return true;
            }
            catch (Exception e) when (IsCommonException(e))
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes the folder with everything in it. True when the folder is gone afterwards,
        /// including when it was never there.
        /// </summary>
        public static bool TryDeleteFolder(string folderPath)
        {
            try
            {
                if (Directory.Exists(folderPath))
                    Directory.Delete(folderPath, true);
                return true;
            }
            catch (Exception e) when (IsCommonException(e))
            {
                return false;
            }
        }

        /// <summary>
        /// The file system may report a deleted folder for a while after the delete returns, so this
        /// waits up to five seconds until it is gone; an IOException is thrown if it is still there.
        /// </summary>
        public static void DeleteFolderAndWaitForCompletion(string folderPath, bool recursive)
        {
            if (!Directory.Exists(folderPath))
                return;
            Directory.Delete(folderPath, recursive);
            for (var i = 0; i < 50 && Directory.Exists(folderPath); i++)
                Thread.Sleep(100);
            if (Directory.Exists(folderPath))
                throw new IOException("Could not delete " + folderPath);
        }

        public static void FileWriteAllText(string path, string contents)
        {
            File.WriteAllText(path, contents);
        }

        public static void FileWriteAllBytes(string path, byte[] bytes)
        {
            File.WriteAllBytes(path, bytes);
        }

        public static byte[] FileReadAllBytes(string path)
        {
            return File.ReadAllBytes(path);
        }

        #endregion

        #region Exceptions

        /// <summary>
        /// Errors that come from files, storage or stored data rather than from a fault in the
        /// program. Callers report or skip these and let every other exception through.
        /// </summary>
        public static bool IsCommonException(this Exception exception)
        {
            return exception is IOException
                   || exception is UnauthorizedAccessException
                   || exception is InvalidDataException
                   || exception is PersistenceException
                   || exception is NonfatalApplicationException;
        }

        #endregion

        #region Text, numbers and enums

        public static string ToUpperInvariant(string text)
        {
            return text.ToUpperInvariant();
        }

        /// <summary>
        /// Widens a float through its shortest decimal text, so 0.1f becomes 0.1 and not
        /// 0.100000001490116.
        /// </summary>
        public static double ToCleanDouble(this float value)
        {
            if (float.IsNaN(value) || float.IsInfinity(value))
                return value;
            return double.Parse(value.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        public static T[] EnumGetValues<T>()
        {
            return Enum.GetValues(typeof(T)).Cast<T>().ToArray();
        }

        /// <summary>
        /// The text shown for an enum value that has no translation of its own: its name with
        /// spaces between the words, e.g. "MajorEvents" gives "Major Events".
        /// </summary>
        public static string DefaultTranslate(this Enum enumValue)
        {
            return ConvertPascalCaseToStringWithSpaces(enumValue.ToString());
        }

        /// <summary>
        /// A space goes before each capital that starts a word: after a lower-case letter, or
        /// after a capital when a lower-case letter follows ("GPSData" gives "GPS Data").
        /// </summary>
        public static string ConvertPascalCaseToStringWithSpaces(string text)
        {
            var result = new StringBuilder();
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (i > 0 && char.IsUpper(c) && (char.IsLower(text[i - 1]) || (i + 1 < text.Length && char.IsLower(text[i + 1]) && char.IsUpper(text[i - 1]))))
                    result.Append(' ');
                result.Append(c);
            }
            return result.ToString();
        }

        /// <summary>
        /// A CSV cell holding a comma, quote or line break is put in quotes with its quotes doubled,
        /// e.g. Say "Hi" becomes "Say ""Hi""". Null gives an empty cell.
        /// </summary>
        public static string QuoteCsvFieldValueIfNeeded(string value)
        {
            if (value == null)
                return "";
            if (value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
                return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        #endregion

        #region Build information

        /// <summary>
        /// The time the program file was written, or null when it cannot be read.
        /// </summary>
        public static DateTime? GetExeBuildDate()
        {
            try
            {
                var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                return File.GetLastWriteTime(new Uri(assembly.GetName().CodeBase).LocalPath);
            }
            catch (Exception e) when (IsCommonException(e) || e is NotSupportedException || e is UriFormatException)
            {
                return null;
            }
        }

        /// <summary>
        /// For example "1.6.7 from 2018-05-04".
        /// </summary>
        public static string GetBuildVersionAndDateString()
        {
            var buildDate = GetExeBuildDate();
            return GlobalConstants.BuildVersion + (buildDate.HasValue ? " " + Localization.Lang.HH_About_VersionFrom + " " + buildDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : "");
        }

        #endregion

        #region Service access

        /// <summary>
        /// Compares the SHA-256 of the entered text with GlobalConstants.AdminPasswordHash. That
        /// hash ships empty, so no text is accepted until an administrator sets one.
        /// </summary>
        public static bool IsAdminPasswordValid(string password)
        {
            if (string.IsNullOrEmpty(GlobalConstants.AdminPasswordHash) || password == null)
                return false;
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(password));
                var hex = string.Concat(hash.Select(b => b.ToString("x2", CultureInfo.InvariantCulture)));
                return string.Equals(hex, GlobalConstants.AdminPasswordHash, StringComparison.OrdinalIgnoreCase);
            }
        }

        #endregion
    }
}
