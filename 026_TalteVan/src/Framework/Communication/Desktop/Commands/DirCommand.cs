/*
 * Answers a desktop DIR request with one page of a directory listing, so a client can fetch a
 * large directory over several calls. The listing is cached in a static field when the first page
 * is read and reused for later pages. Each page goes out as a header line followed by one
 * pipe-separated line per entry. The caller's pending partial command is set to DIR until a call
 * with null parameters clears it and the cache.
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
        /// <summary>
        /// Full paths of subfolders, then files, for the directory last listed from index 0; it is
        /// static, so every caller shares it.
        /// </summary>
        private static string[] _dirFiles;

        /// <exception cref="ArgumentException"/>
        public static void ProcessCommand(DesktopCommunicator communicator, string[] parameters, ref string pendingPartialCommand)
        {
            // Command resets
            if (parameters == null)
            {
                _dirFiles = null;
                pendingPartialCommand = null;
                return;
            }

            // Validate command
            if (parameters.Length > 3)
                throw new ArgumentException("Invalid parameters");
            // With no parameters the current directory is listed, and admin mode is passed on to
            // the path resolver.
            string directory = CommunicationUtilities.GetFinalPath(parameters.Any() ? parameters[0] : ".", communicator.IsAdminModeOn);
            if (!Directory.Exists(directory))
                throw new ArgumentException("Invalid directory");
            int startIndex = 0;
            if (parameters.Length >= 2)
                if (!GlobalUtilities.Int32TryParse(parameters[1], NumberFormatInfo.InvariantInfo, out startIndex) || startIndex < 0)
                    throw new ArgumentException("Invalid start_index");
            int maxCount = int.MaxValue;
            if (parameters.Length >= 3)
                if (!GlobalUtilities.Int32TryParse(parameters[2], NumberFormatInfo.InvariantInfo, out maxCount) || maxCount <= 0)
                    throw new ArgumentException("Invalid max_count");

            // Execute command
            pendingPartialCommand = "DIR";
            // A nonzero start index reuses the list from an earlier call without reading the disk
            // again.
            if (startIndex == 0 || _dirFiles == null)
            {
                _dirFiles = Directory.GetFiles(directory);
                Array.Sort(_dirFiles);
                // Folders come first, and each group is sorted by path.
                _dirFiles = Directory.GetDirectories(directory).OrderBy(f => f).Concat(_dirFiles).ToArray();
            }
            int nReturned = 0;
            List<string> response = new List<string>();
            for (int n = startIndex; n < _dirFiles.Length; n++)
            {
                string fileInfo;
                if (Directory.Exists(_dirFiles[n]))
                {
                    DirectoryInfo di = new DirectoryInfo(_dirFiles[n]);
                    string directoryName = Path.GetFileName(_dirFiles[n]);
                    fileInfo = string.Format(CultureInfo.InvariantCulture, "{0}|{1}|FOLDER", directoryName, di.LastWriteTime.ToUniversalTime().ToString("yyyyMMdd-HHmmss.fff", DateTimeFormatInfo.InvariantInfo));
                }
                else
                {
                    FileInfo fi = new FileInfo(_dirFiles[n]);
                    string fileName = Path.GetFileName(_dirFiles[n]);
                    fileInfo = string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}", fileName, fi.LastWriteTime.ToUniversalTime().ToString("yyyyMMdd-HHmmss.fff", DateTimeFormatInfo.InvariantInfo), fi.Length);
                }

                // Stops before the weighted size of the entries so far plus this one passes 16000,
                // so a page may hold fewer than max_count entries.
                if (fileInfo.Length + response.Sum(s => s.Length * 7 + 5) > 16000)
                    break;
                response.Add(fileInfo);
                nReturned++;
                if (nReturned >= maxCount)
                    break;
            }
            // The header gives the start index, entries returned and total, e.g. DIR:20/10/57,
            // from which the next start index, 30, follows.
            response.Insert(0, string.Format(CultureInfo.InvariantCulture, "DIR:{0}/{1}/{2}", startIndex, nReturned, _dirFiles.Length));
            communicator.SendResponse(response.OfType<object>().ToArray());
        }
    }
}
