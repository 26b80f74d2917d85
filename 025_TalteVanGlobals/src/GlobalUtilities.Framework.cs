using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace TalteVan.Globals
{
    /// <summary>
    /// Helpers TalteVan.Framework calls (data files, exports, FlowTracker1 import, PC
    /// communication, handheld upgrade).
    /// </summary>
    public static partial class GlobalUtilities
    {
        /// <summary>
        /// Tolerance of DoublesAreEqual when none is given: values computed in different ways
        /// (e.g. 1 - 0.8 and 0.2) still count as equal.
        /// </summary>
        private const double DefaultDoubleEqualityTolerance = 1e-9;

        public static bool DoublesAreEqual(double value1, double value2)
        {
            return DoublesAreEqual(value1, value2, DefaultDoubleEqualityTolerance);
        }

        /// <summary>
        /// True when the values differ by no more than the tolerance (NaN equals nothing).
        /// </summary>
        public static bool DoublesAreEqual(double value1, double value2, double tolerance)
        {
            return value1 == value2 || Math.Abs(value1 - value2) <= tolerance;
        }

        public static bool DoublesAreAlmostEqual(double value1, double value2, double tolerance)
        {
            return DoublesAreEqual(value1, value2, tolerance);
        }

        public static bool DoubleTryParse(string text, IFormatProvider formatProvider, out double value)
        {
            return double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, formatProvider, out value);
        }

        public static bool Int32TryParse(this string text, IFormatProvider formatProvider, out int value)
        {
            return Int32TryParse(text, NumberStyles.Integer, formatProvider, out value);
        }

        public static bool Int32TryParse(this string text, NumberStyles styles, IFormatProvider formatProvider, out int value)
        {
            return int.TryParse(text, styles, formatProvider, out value);
        }

        public static double Pow2(this double value)
        {
            return value * value;
        }

        /// <summary>
        /// ToCleanDouble applied to each value.
        /// </summary>
        public static double[] ToCleanDouble(this float[] values)
        {
            return values.Select(v => v.ToCleanDouble()).ToArray();
        }

        /// <summary>
        /// The value, or the replacement where the value is NaN.
        /// </summary>
        public static float ReplaceNaN(this float value, float replacement)
        {
            return float.IsNaN(value) ? replacement : value;
        }

        /// <summary>
        /// Null for an empty text, the text itself otherwise.
        /// </summary>
        public static string EmptyToNull(this string text)
        {
            return string.IsNullOrEmpty(text) ? null : text;
        }

        /// <summary>
        /// True when the text is null or equals the value (e.g. a property-changed name that is
        /// null, meaning all properties, or the name of one property).
        /// </summary>
        public static bool IsNullOrValue(this string text, string value)
        {
            return text == null || text == value;
        }

        public static bool LongTryParse(string text, IFormatProvider formatProvider, out long value)
        {
            return long.TryParse(text, NumberStyles.Integer, formatProvider, out value);
        }

        public static bool StringIsNullOrWhiteSpace(this string text)
        {
            return string.IsNullOrWhiteSpace(text);
        }

        public static void Swap<T>(ref T value1, ref T value2)
        {
            var temporary = value1;
            value1 = value2;
            value2 = temporary;
        }

        /// <summary>
        /// The names of T's public instance properties that have a public setter, in declaration
        /// order.
        /// </summary>
        public static IList<string> GetSettablePublicProperties<T>()
        {
            return typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanWrite && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0)
                .Select(p => p.Name)
                .ToList();
        }

        public static string FileReadAllText(string path)
        {
            return File.ReadAllText(path, Encoding.UTF8);
        }

        /// <summary>
        /// Checks that an extracted installation holds a program to start: the FlowTracker
        /// program, the loader, or the emergency diagnostics program. Throws IOException if not.
        /// </summary>
        public static void VerifyInstallation(string installationFolder)
        {
            var programs = new[]
            {
                Path.Combine(installationFolder, GlobalPaths.FlowTrackerExeName),
                Path.Combine(installationFolder, Path.GetFileName(GlobalPaths.FactoryLoaderInstallationFolder), GlobalPaths.LoaderExeName),
                Path.Combine(installationFolder, GlobalPaths.EmergencyDiagnosticsFileName)
            };
            if (!Directory.Exists(installationFolder) || !programs.Any(p => File.Exists(p) && new FileInfo(p).Length > 0))
                throw new IOException("Installation verification failed: " + installationFolder);
        }

        /// <summary>
        /// Makes the device start the given program at boot: writes the Windows CE shortcut
        /// (&lt;length&gt;#"&lt;path&gt;") into the flash disk's AutoRun folder.
        /// </summary>
        public static void CreateAutorunFile(string programPath)
        {
            var target = "\"" + programPath.Replace('/', '\\') + "\"";
            CreateFolderForFileIfNeeded(GlobalPaths.AutoRunShortcutFile);
            File.WriteAllText(GlobalPaths.AutoRunShortcutFile, target.Length.ToString(CultureInfo.InvariantCulture) + "#" + target, Encoding.ASCII);
        }

        /// <summary>
        /// Ends the message loop, so the program's start code runs what it runs after closing
        /// (e.g. starting the board test).
        /// </summary>
        public static void CloseApplication()
        {
            System.Windows.Forms.Application.Exit();
        }

        /// <summary>
        /// Records an unexpected but handled error in the data folder's CrashReports folder, so it
        /// can be sent to support later.
        /// </summary>
        public static void SaveAssertReport(Exception exception)
        {
            try
            {
                var folder = Path.Combine(GlobalPaths.RootDataFolder, HandheldDataFolderOrganization.CrashesReportsFolderName);
                CreateFolderIfMissing(folder);
                var path = Path.Combine(folder, "AssertReport_" + DateTime.UtcNow.ToString("yyyyMMdd_HHmmss_fff", CultureInfo.InvariantCulture) + ".txt");
                File.WriteAllText(path, DateTime.UtcNow.ToString("u", CultureInfo.InvariantCulture) + Environment.NewLine + exception);
            }
            catch (Exception ex) when (IsCommonException(ex))
            {
                // A report that cannot be written is lost; the program goes on.
            }
        }
    }
}
