using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ICSharpCode.SharpZipLib.Zip;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.Controls.MessageBox;

namespace TalteVan.UI
{
    /// <summary>
    /// A static class with useful helper functions to for general UI work.
    /// </summary>
    public static class UIUtilities
    {
        #region Color Helpers

        /// <summary>
        /// Converts an unsigned integer to a color using the upper byte as an "alpha" channel.
        /// </summary>
        /// <param name="argb"></param>
        /// <returns></returns>
        public static Color ToColor (this uint argb)
        {
            // The shifts take the top byte as alpha, then red, green and blue; for example
            // 0x80FF0000 gives a half-transparent red with alpha 0x80.
            return Color.FromArgb ((byte)((argb >> 24) & 0xFF),
                                   (byte)((argb >> 16) & 0xFF),
                                   (byte)((argb >> 8) & 0xFF),
                                   (byte)((argb >> 0) & 0xFF));
        }

        /// <summary>
        /// Convers an integer to a color using the upper byte as an "alpha" channel.  If the
        /// value fits in the lower three bytes, the upper byte is set to 0xFF so the color
        /// is fully opaque.
        /// </summary>
        /// <param name="argb"></param>
        /// <returns></returns>
        public static Color ToColor (this int argb)
        {
            // Any value up to 0xFFFFFF, including zero and every negative int, gets 0xFF000000
            // ORed in, so 0x00FF00 becomes opaque green. Values above that keep their own top byte
            // as alpha.
            return ((uint) (((argb <= 0xFFFFFF) ? 0xFF000000 : 0) | argb)).ToColor ();
        }

        #endregion

        /// <summary>
        /// Returns the amount of margin to compensate for when resizing an WPF window frame
        /// if the mode is touch and the window has ResizeMode="CanResizeWithGrip" instead of any resize mode.
        /// </summary>
        /// <returns></returns>
        public static double GetWindowFrameCompensationMargin ()
        {
            // In touch mode the frame margin is 8 device units divided by the UI scale; at a scale
            // of 2.0 that is 4.0. Otherwise no compensation is applied.
            return AppSettings.IsTouchModeEnabled
                ? 8.0 / AppSettings.Scale
                : 0.0;
        }

        /// <summary>
        /// Sets the MaxLength property for the internal text box in a ComboBox.
        /// </summary>
        /// <param name="comboBox"></param>
        /// <param name="maxLength"></param>
        public static void SetMaxTextLength (this ComboBox comboBox, int maxLength)
        {
            // The editable text box exists only after the template has been applied, so calling
            // this before then finds nothing. The cast throws if the named part is present but is
            // not a TextBox.
            var tb = (TextBox)comboBox.Template.FindName ("PART_EditableTextBox", comboBox);
            // A missing template part, such as a non-editable template, leaves the combo box
            // untouched.
            if (tb != null)
            {
                tb.MaxLength = maxLength;
            }
        }

        /// <summary>
        /// A static global method for converting a number of bytes to a kilobyte or megabyte sizes
        /// and returning the size string with the correct abbreviation in the current culture.
        /// 
        /// Rounds the values up instead of truncating them.
        /// </summary>
        /// <param name="numberOfBytes"></param>
        /// <returns></returns>
        public static string FormatByteSize (long numberOfBytes)
        {
            // Anything under 1 MiB is shown in kilobytes and everything else in megabytes. Zero
            // bytes gives "0" kilobytes and negative values also take this branch.
            if (numberOfBytes < 1024 * 1024)
            {
                // Rounding up means 1 byte shows as 1 KB and 1025 bytes as 2 KB.
                var kilobytes = Math.Ceiling (numberOfBytes / 1024.0);

                return kilobytes.ToString ("F0", NumberFormatInfo.CurrentInfo) +
                       Lang.SS_Common_Kilobyte_Abbreviation;
            }
            else
            {
                // The megabyte count is also rounded up, so 1,048,577 bytes shows as 2 MB.
                var megabytes = Math.Ceiling (numberOfBytes / (1024.0 * 1024.0));

                return megabytes.ToString ("F0", NumberFormatInfo.CurrentInfo) +
                       Lang.SS_Common_Megabyte_Abbreviation;
            }
        }

        /// <summary>
        /// This function takes a progress percentage and a TimeSpan and attempts
        /// to format the string with an appropriate number of decimal places using the current
        /// UI culture.
        /// </summary>
        /// <param name="progressPercent"></param>
        /// <param name="timeSinceStart"></param>
        /// <returns></returns>
        public static string FormatProgressPercent (double progressPercent, TimeSpan timeSinceStart)
        {
            // The decimal count grows with the seconds spent per percent of progress. For example,
            // 10 s at 5% gives log10(16), about 1.2, which becomes one decimal place. A progress
            // of 0 gives infinity and a progress of 0 with 0 seconds gives NaN, both handled
            // below.
            double decimalCount = Math.Log10 (8.0 * timeSinceStart.TotalSeconds / progressPercent);

            //If the result is NaN or inifinity, just default to zero decimal places
            //If the result is negative (which it can be if the update rate is greater than once per 
            //second), just default to 0 decimal places
            //If the result is more than 10, go back to zero 
            if (Double.IsNaN (decimalCount) ||
                Double.IsInfinity (decimalCount) ||
                decimalCount < 0 ||
                decimalCount > 10)
            {
                decimalCount = 0;
            }

            // The decimal count is truncated toward zero. The precision digit is formatted with
            // the invariant culture so the format string stays "F<digit>", while the number itself
            // uses the current culture.
            return progressPercent.ToString ("F" + ((int)decimalCount).ToString (NumberFormatInfo.InvariantInfo),
                                             NumberFormatInfo.CurrentInfo) +
                   "%";
        }

        #region Bug Report Email

        /// <summary>
        /// This function uses the Mapi client helper to allow users to send us bug reports
        /// through their own mail client.
        /// 
        /// The 32-bit Mapi client is tried first, then the 64-bit one.
        /// </summary>
        /// <param name="subject"></param>
        /// <param name="message"></param>
        /// <param name="attachment"></param>
        /// <returns></returns>
        public static async Task<bool> SendBugReportsEmail
            (string subject, string message, string attachment)
        {
            //Avoid any possibility of command line injection by disallowing quotes in the parameters
            if ("bugreport@taltevan.com".Contains("\"") ||
                subject.Contains("\"") ||
                message.Contains("\"") ||
                attachment.Contains("\""))
            {
                // A parameter containing a quote would break the quoted argument string built
                // below, so the send is refused outright. A null parameter throws here instead.
                return false;
            }

            // Two attempts are made: first the 32-bit helper, then the 64-bit helper.
            for (int i = 0; i < 2; i++)
            {
                // Any failure to start a helper, such as a missing executable, is swallowed so
                // that the other helper is still tried.
                try
                {
                    //Attempt to call the Mapi client to send a bug reports email
                    var executable = Path.Combine (GlobalConstants.ApplicationExeFolder,
                                                   "MapiClient",
                                                   (i == 0
                                                        ? "TalteVan.MapiClient32bit.exe"
                                                        : "TalteVan.MapiClient64bit.exe"));
                    // Each value is wrapped in double quotes so that spaces in the subject,
                    // message or path stay inside one argument.
                    var args = String.Format ("\"{0}\" \"{1}\" \"{2}\" \"{3}\"",
                                              "bugreport@taltevan.com",
                                              subject,
                                              message,
                                              attachment);

                    // Process.Start can return null when no new process is started. The
                    // dereference that follows then throws and is caught as a failed attempt.
                    var process = Process.Start (executable, args);

                    // The wait runs on a worker thread so the UI thread is not blocked while the
                    // mail client is open.
                    await Task.Run (() => { process.WaitForExit (); });

                    //If Mapi sent the email successfully, just return true and exit.
                    if (process.ExitCode == 0)
                    {
                        // Only an exit code of 0 counts as sent. Any other code falls through to
                        // the next helper.
                        return true;
                    }
                }
                catch { }
            }

            // Both helpers failed, or neither reported success, so the caller falls back to its
            // manual path.
            return false;
        }

        #endregion

        #region Crash Report Email

        /// <summary>
        /// This function saves binary crash logs as a ZIP archive to the current
        /// users temporary file folder, and emails it using the Mapi client.
        /// </summary>
        public static async Task EmailCrashReports (Window parent,
                                                    string description,
                                                    string[] fileNames,
                                                    byte[][] reports)
        {
            // Each file name is paired by index with the report at the same index, so the two
            // arrays must be the same length.
            if (fileNames.Length != reports.Length)
            {
                throw new ArgumentException ("EmailCrashReports: invalid parameters");
            }

            //Add a date/timestamp suffix to the description
            description += "_" +
                           DateTime
                               .Now
                               .ToString ("yyyyMMdd-HHmmss", DateTimeFormatInfo.InvariantInfo);

            //Save the reports to a ZIP archive
            var zippedReportBytes = new MemoryStream ();

            // Disposing the zip stream finishes the archive. ToArray is read only after this
            // block, so the bytes include the central directory.
            using (var zip = new ZipOutputStream (zippedReportBytes))
            {
                for (var i = 0; i < fileNames.Length; ++i)
                {
                    // Entry names are taken as given. Two identical names would produce duplicate
                    // entries in the archive.
                    zip.PutNextEntry (new ZipEntry (fileNames[i]));
                    zip.Write (reports[i], 0, reports[i].Length);
                }
            }

            //Make sure we don't leave any previously generated crash report files in the temporary
            //folder
            foreach (var crashFile in Directory.GetFiles (Path.GetTempPath (),
                                                          "CrashReports_FlowTracker2_*.*"))
            {
                // Earlier archives matching the same prefix are removed so the temporary folder
                // holds only the newest report. A file locked by another process makes Delete
                // throw and stops the whole method.
                File.Delete (crashFile);
            }

            //Write the file out to a zip file
            var fileName = Path.Combine (Path.GetTempPath (), "CrashReports_FlowTracker2_" + description + ".zip");

            GlobalUtilities.FileWriteAllBytes (fileName, zippedReportBytes.ToArray ());

            //Send the bug report with the zip file attached
            if (!await SendBugReportsEmail ("(crash reports) FlowTracker2_" + description,
                                            "If possible, please provide additional information and attach sample files or screenshots to help us reproduce the problem.",
                                            fileName))
            {
                // Copying the path to the clipboard lets the user attach the archive by hand when
                // neither mail helper succeeded.
                Clipboard.SetText (fileName);

                // The manual message repeats the recipient address and the archive path because no
                // mail was sent automatically.
                MessageBoxEx.Show (parent,
                                   Lang.PC_Device_CrashReportsManualEmailInformation + "\r\n\r\n" +
                                   Lang.SS_Common_EmailAddress + ": bugreport@taltevan.com\r\n\r\n" +
                                   Lang.PC_Device_CrashReportsManualEmailAttachment + ": " + fileName,
                                   Lang.SS_Common_Error,
                                   MessageBoxIcon.Error);
            }
        }

        #endregion
    }
}
