using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TalteVan.Globals
{
    /// <summary>
    /// Helpers TalteVan.AppLogic calls (terminal, site photos, stationary ready check, QC warnings).
    /// </summary>
    public static partial class GlobalUtilities
    {
        /// <summary>
        /// Drops whole lines from the top until the text is at most maxLength characters long.
        /// </summary>
        public static string TruncateTopLines(string text, int maxLength)
        {
            while (text.Length > maxLength)
            {
                var lineEnd = text.IndexOf('\n');
                text = lineEnd < 0 ? text.Substring(text.Length - maxLength) : text.Substring(lineEnd + 1);
            }
            return text;
        }

        /// <summary>
        /// Returns the path unchanged when no existing path matches it, otherwise the first free
        /// "name_n.ext" (n = 1, 2, ...).
        /// </summary>
        public static string GetUniqueFileName(this string path, IEnumerable<string> existingPaths, bool caseSensitive)
        {
            var comparer = caseSensitive ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase;
            var existing = new HashSet<string>(existingPaths, comparer);
            if (!existing.Contains(path))
                return path;
            var extension = Path.GetExtension(path);
            var withoutExtension = path.Substring(0, path.Length - extension.Length);
            for (var n = 1; ; n++)
            {
                var candidate = withoutExtension + "_" + n.ToString(System.Globalization.NumberFormatInfo.InvariantInfo) + extension;
                if (!existing.Contains(candidate))
                    return candidate;
            }
        }

        /// <summary>
        /// Median of the values; the mean of the two middle values for an even count, NaN when empty.
        /// </summary>
        public static double Median(this IEnumerable<double> values)
        {
            var sorted = values.OrderBy(v => v).ToArray();
            if (sorted.Length == 0)
                return double.NaN;
            var middle = sorted.Length / 2;
            return sorted.Length % 2 == 1 ? sorted[middle] : (sorted[middle - 1] + sorted[middle]) / 2;
        }

        public static bool IsNullOrEmpty(this string text) => string.IsNullOrEmpty(text);

        /// <summary>
        /// Index of the first item that matches, or -1.
        /// </summary>
        public static int FirstIndexOf<T>(this IEnumerable<T> items, Func<T, bool> predicate)
        {
            var index = 0;
            foreach (var item in items)
            {
                if (predicate(item))
                    return index;
                index++;
            }
            return -1;
        }
    }
}
