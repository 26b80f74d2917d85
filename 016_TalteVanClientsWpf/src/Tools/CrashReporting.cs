using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf.Tools
{
    /// <summary>
    /// Errors that ended the program are kept in the CrashReports folder of the program's data
    /// folder until the user sends them to support.
    /// </summary>
    public static class CrashReporting
    {
        private static readonly string CrashReportsFolder = Path.Combine(WpfConstants.InternalDataFolder, "CrashReports");

        /// <summary>The support address of the program's feedback mail.</summary>
        private const string SupportAddress = "support@vendor.example";

        public static void SaveCrashReport(Exception exception)
        {
            try
            {
                Directory.CreateDirectory(CrashReportsFolder);
                var path = Path.Combine(CrashReportsFolder, "CrashReport_" + DateTime.UtcNow.ToString("yyyyMMdd_HHmmss_fff", CultureInfo.InvariantCulture) + ".txt");
                File.WriteAllText(path, DateTime.UtcNow.ToString("u", CultureInfo.InvariantCulture) + Environment.NewLine + Environment.OSVersion + Environment.NewLine + exception);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                // A report that cannot be written is lost.
            }
        }

        public static bool CrashReportsExist()
        {
            return Directory.Exists(CrashReportsFolder) && Directory.EnumerateFiles(CrashReportsFolder).Any();
        }

        /// <summary>
        /// Packs the reports into one archive in the temporary folder, removes them from the
        /// program's folder, and opens a mail to support that names the archive to attach (a mail
        /// link cannot attach files itself). The path is also put on the clipboard.
        /// </summary>
        public static async Task EmailCrashReports(Window owner)
        {
            var archive = Path.Combine(Path.GetTempPath(), "CrashReports_RSQ_" + DateTime.Now.ToString("yyyyMMdd-HHmmss", CultureInfo.InvariantCulture) + ".zip");
            var reports = Directory.GetFiles(CrashReportsFolder);
            using (var zip = ZipFile.Open(archive, ZipArchiveMode.Create))
            {
                foreach (var report in reports)
                    zip.CreateEntryFromFile(report, Path.GetFileName(report));
            }
            foreach (var report in reports)
                File.Delete(report);

            Clipboard.SetText(archive);
            try
            {
                Process.Start("mailto:" + SupportAddress + "?subject=" + Uri.EscapeDataString("RSQ crash reports") + "&body=" + Uri.EscapeDataString(archive));
            }
            catch (Exception)
            {
                // No mail program: the archive path is shown instead.
                await MessageBoxEx.ShowAsync(owner, SupportAddress + "\r\n\r\n" + archive, Lang.Common_Information, icon: MessageBoxIcon.Information);
            }
        }
    }
}
