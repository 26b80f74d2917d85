/*
 * Serves a directory listing to the desktop in pages. The optional parameters are path, start
 * index and maximum count. The sorted listing is cached in a static field between calls so later
 * pages read the same snapshot, and a start index of zero re-reads the directory. Null parameters
 * cancel the pending listing. Each reply is a "DIR:start/count/total" header followed by "name|UTC
 * time|size" lines, or "name|UTC time|FOLDER" for folders.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TalteVan.Globals;

namespace TalteVan.Framework.Communication.Desktop.Commands
{
    public static class DirCommand
    {
        #region Methods - Public

        public static void ProcessCommand(DesktopCommunicator communicator, string[] parameters, ref string pendingPartialCommand)
        {
            if (parameters == null)
            {
                // Cancel any pending calls
                _dirFiles = null;
                pendingPartialCommand = null;
                return;
            }

            if (parameters.Length > 3)
                throw new ArgumentException("Invalid parameters");

            // With no parameters the current "." path is listed; the admin flag goes to the path
            // resolution.
            string directory = CommunicationUtilities.GetFinalPath(parameters.Any() ? parameters[0] : ".", communicator.IsAdminModeOn);
            if (!Directory.Exists(directory))
                throw new ArgumentException("Invalid directory");

            int startIndex = 0;
            if (parameters.Length >= 2)
            {
                if (!GlobalUtilities.Int32TryParse(parameters[1], NumberFormatInfo.InvariantInfo, out startIndex) || startIndex < 0)
                    throw new ArgumentException("Invalid start_index");
            }

            int maxCount = int.MaxValue;
            if (parameters.Length >= 3)
            {
                if (!GlobalUtilities.Int32TryParse(parameters[2], NumberFormatInfo.InvariantInfo, out maxCount) || maxCount <= 0)
                    throw new ArgumentException("Invalid max_count");
            }

            // Set on every call that passes validation, so the caller's pending partial command
            // becomes DIR.
            pendingPartialCommand = "DIR";
            // The directory is only re-read here, so a nonzero start index pages through the
            // cached listing regardless of the path given in this call.
            if (startIndex == 0 || _dirFiles == null)
            {
                _dirFiles = Directory.GetFiles(directory);
                Array.Sort(_dirFiles);

                // Add folders as the first entries
                _dirFiles = Directory.GetDirectories(directory).OrderBy(f => f).Concat(_dirFiles).ToArray();
            }

            int count = 0;
            var entries = new List<string>();
            for (int i = startIndex; i < _dirFiles.Length; i++)
            {
                string entry;
                if (Directory.Exists(_dirFiles[i]))
                {
                    var info = new DirectoryInfo(_dirFiles[i]);
                    string fileName = Path.GetFileName(_dirFiles[i]);
                    DateTime lastWriteTime = info.LastWriteTime.ToUniversalTime();
                    entry = string.Format(CultureInfo.InvariantCulture, "{0}|{1}|FOLDER", fileName, lastWriteTime.ToString("yyyyMMdd-HHmmss.fff", DateTimeFormatInfo.InvariantInfo));
                }
                else
                {
                    var info = new FileInfo(_dirFiles[i]);
                    string fileName = Path.GetFileName(_dirFiles[i]);
                    DateTime lastWriteTime = info.LastWriteTime.ToUniversalTime();
                    long length = info.Length;
                    entry = string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}", fileName, lastWriteTime.ToString("yyyyMMdd-HHmmss.fff", DateTimeFormatInfo.InvariantInfo), length);
                }

                // Budget check: each entry already added counts as its length times 7 plus 5, and
                // the candidate counts as its plain length. The page stops once the total would
                // exceed 16000. Example: after two 30-character entries the cost is 2*(210+5) =
                // 430, so a 30-character candidate brings it to 460.
                if (entry.Length + entries.Sum(s => s.Length * 7 + 5) > 16000)
                    break;
                entries.Add(entry);

                count++;
                if (count >= maxCount)
                    break;
            }

            // The header is built after the loop because count is only known then; the next page
            // starts at start + count.
            entries.Insert(0, string.Format(CultureInfo.InvariantCulture, "DIR:{0}/{1}/{2}", startIndex, count, _dirFiles.Length));

            communicator.SendResponse(entries.OfType<object>().ToArray());
        }

        #endregion

        #region Fields

        /// <summary>
        /// Static, so the one cached listing is shared by every communicator and caller.
        /// </summary>
        private static string[] _dirFiles;

        #endregion
    }
}
