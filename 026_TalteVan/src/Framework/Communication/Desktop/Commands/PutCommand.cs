/*
 * Receives a file sent by the desktop as base64, either whole or as chunks, and writes it to a
 * ".temp" file beside the target path. ProcessCommand checks and places the path, writes the data,
 * and replies "PARTIAL:written/total" or "DONE". Finished files go to ProcessUploadedFile. Chunk
 * progress lives in two static fields shared across calls, so one file's chunks must arrive in
 * order before another upload starts. Calling ProcessCommand with null parameters resets that
 * state, and any failure does the same before the exception is rethrown.
 */
using System;
using System.IO;
using System.Linq;
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.Framework.Communication.Desktop.Commands
{
    public static class PutCommand
    {
        /// <summary>
        /// Relative paths are placed here, and a reset deletes every file in this folder.
        /// </summary>
        private static readonly string UploadsFolderPath = GlobalPaths.RootDataFolder + "/Uploads";

        /// <summary>
        /// Full target path, without ".temp", of the chunked upload in progress. It is null when no
        /// upload is pending.
        /// </summary>
        private static string _putPendingFileName;
        /// <summary>
        /// Total length declared by the first chunk. Every later chunk must repeat it.
        /// </summary>
        private static long _putPendingFileTotalLength;

        /// <summary>
        /// Parameters are a path and data for a whole upload, or a path, a "PARTIAL:offset/total"
        /// token and data for a chunk. Null parameters reset instead: they delete the pending temp
        /// file and the Uploads folder's contents, then clear the pending state and
        /// pendingPartialCommand.
        /// </summary>
        public static void ProcessCommand(DesktopCommunicator communicator, string[] parameters, ref string pendingPartialCommand)
        {
            if (parameters == null)
            {
                if (_putPendingFileName != null)
                    GlobalUtilities.TryDeleteFile(_putPendingFileName + ".temp");

                foreach (string uploadedFile in Directory.GetFiles(UploadsFolderPath))
                {
                    GlobalUtilities.TryDeleteFile(uploadedFile);
                }
                _putPendingFileName = null;
                _putPendingFileTotalLength = 0;
                pendingPartialCommand = null;
                return;
            }

            try
            {
                if (parameters.Length < 2 || parameters.Length > 3)
                    throw new ArgumentException("Invalid parameters");
                bool isPartialUpload = parameters.Length == 3;

                string path = CommunicationUtilities.NormalizePath(parameters[0]);

                // For callers outside admin mode, every character at or above 128 becomes '_'
                // before the access check, so the check sees the same path that is written.
                if (!communicator.IsAdminModeOn)
                    path = new string(path.Select(c => c < 128 ? c : '_').ToArray());
                if (!communicator.IsAdminModeOn)
                    CommunicationUtilities.VerifyUserPathAccessRights(path);

                if (!path.StartsWith("/"))
                    path = UploadsFolderPath + "/" + path;

                byte[] bytesToWrite;
                try
                {
                    // The data is the last parameter, at index 2 for a chunk and index 1
                    // otherwise. Bad base64 and an empty payload are both reported as invalid
                    // parameters.
                    bytesToWrite = Convert.FromBase64String(parameters[isPartialUpload ? 2 : 1]);
                }
                catch (FormatException)
                {
                    throw new ArgumentException("Invalid parameters");
                }
                if (bytesToWrite.Length == 0)
                    throw new ArgumentException("Invalid parameters");

                // A request for a different path, compared ignoring case, abandons the pending
                // chunked upload and wipes the Uploads folder.
                if (_putPendingFileName != null && !string.Equals(_putPendingFileName, path, StringComparison.InvariantCultureIgnoreCase))
                    ProcessCommand(communicator, null, ref pendingPartialCommand); // This cancels pending upload.

                pendingPartialCommand = "PUT";

                if (!isPartialUpload)
                {
                    try
                    {
                        var fileStream = File.Create(path + ".temp");
                        try
                        {
                            fileStream.Write(bytesToWrite, 0, bytesToWrite.Length);
                        }
                        finally
                        {
                            if (fileStream != null)
                                fileStream.Dispose();
                        }
                    }
                    catch (Exception exception)
                    {
                        GlobalUtilities.TryDeleteFile(path + ".temp");
                        throw new ArgumentException("Could not write file - " + GlobalUtilities.GetCompactFrameworkDisplayInfo(exception), exception);
                    }
                    // "DONE" goes out before the file is processed, so a processing failure
                    // surfaces only as the exception that follows.
                    communicator.SendResponse("DONE");

                    try
                    {
                        ProcessUploadedFile(path);
                    }
                    catch (Exception exception)
                    {
                        throw new ArgumentException("Could not process uploaded file - " + GlobalUtilities.GetCompactFrameworkDisplayInfo(exception), exception);
                    }

                    return;
                }
                else
                {
                    string[] partialParameters;
                    long offset;
                    long totalLength;

                    // The "PARTIAL:" prefix matches ignoring case, and the rest must split on '/'
                    // into exactly an offset and a total.
                    if ("PARTIAL:" != GlobalUtilities.ToUpperInvariant(parameters[1].Substring(0, "PARTIAL:".Length)))
                        throw new ArgumentException("Invalid parameters");
                    partialParameters = parameters[1].Remove(0, "PARTIAL:".Length).Split(new char[] { '/' });
                    if (partialParameters.Length != 2)
                        throw new ArgumentException("Invalid parameters");
                    if (!GlobalUtilities.LongTryParse(partialParameters[1], System.Globalization.NumberFormatInfo.InvariantInfo, out totalLength) || totalLength < 0)
                        throw new ArgumentException("Invalid parameters");
                    // Outside admin mode the total is capped at 524288000 bytes, which is 500 MiB.
                    if (totalLength > 524288000L && !communicator.IsAdminModeOn)
                        throw new ArgumentException("File size too big");

                    // The offset must fall inside the file, and the chunk must not run past the
                    // total. With a total of 1000, an offset of 900 accepts at most 100 bytes.
                    if (!GlobalUtilities.LongTryParse(partialParameters[0], System.Globalization.NumberFormatInfo.InvariantInfo, out offset) || offset < 0
                        || offset >= totalLength)
                        throw new ArgumentException("Invalid parameters");

                    if (offset + bytesToWrite.Length > totalLength)
                        throw new ArgumentException("Invalid parameters");

                    // An offset of 0 always starts over, discarding any earlier pending upload,
                    // even one for the same path.
                    if (offset == 0)
                        ProcessCommand(communicator, null, ref pendingPartialCommand);

                    if (_putPendingFileName == null)
                    {
                        // Without a pending upload, the chunk must be the first one. Any old
                        // target and temp file are removed before the state is recorded.
                        if (!GlobalUtilities.TryDeleteFile(path) || !GlobalUtilities.TryDeleteFile(path + ".temp"))
                            throw new ArgumentException("Could not delete existing file");
                        if (offset != 0)
                            throw new ArgumentException("Invalid parameters");

                        _putPendingFileName = path;
                        _putPendingFileTotalLength = totalLength;

                        try
                        {
                            var fileStream = File.Create(path + ".temp");
                            try
                            {
                                fileStream.Write(bytesToWrite, 0, bytesToWrite.Length);
                            }
                            finally
                            {
                                if (fileStream != null)
                                    fileStream.Dispose();
                            }
                        }
                        catch (Exception exception)
                        {
                            throw new ArgumentException("Could not write file - " + GlobalUtilities.GetCompactFrameworkDisplayInfo(exception), exception);
                        }
                    }
                    else
                    {
                        // A later chunk must name the same path and total as the first one.
                        if (_putPendingFileName == null || GlobalUtilities.ToUpperInvariant(_putPendingFileName) != GlobalUtilities.ToUpperInvariant(path) || _putPendingFileTotalLength != totalLength)
                            throw new ArgumentException("Invalid parameters");
                        try
                        {
                            var fileStream = File.OpenWrite(path + ".temp");
                            try
                            {
                                // The temp file's length must equal the offset, so chunks must
                                // arrive strictly in sequence with no gaps or repeats. The
                                // ArgumentException it throws is rethrown unchanged below.
                                if (fileStream.Length != offset)
                                    throw new ArgumentException("Invalid parameters");
                                fileStream.Seek(offset, SeekOrigin.Begin);
                                fileStream.Write(bytesToWrite, 0, bytesToWrite.Length);
                            }
                            finally
                            {
                                if (fileStream != null)
                                    fileStream.Dispose();
                            }
                        }
                        catch (ArgumentException) { throw; }
                        catch (Exception exception)
                        {
                            throw new ArgumentException("Could not write file - " + GlobalUtilities.GetCompactFrameworkDisplayInfo(exception), exception);
                        }
                    }

                    // Progress comes from the temp file's actual size. With a total of 1000,
                    // chunks of 400 and 600 bytes get the replies "PARTIAL:400/1000" and then
                    // "DONE".
                    long currentLength = new FileInfo(path + ".temp").Length;
                    if (currentLength != _putPendingFileTotalLength)
                        communicator.SendResponse(String.Format("PARTIAL:{0}/{1}", currentLength, totalLength));
                    else
                    {
                        communicator.SendResponse("DONE");

                        try
                        {
                            ProcessUploadedFile(path);
                        }
                        catch (Exception exception)
                        {
                            throw new ArgumentException("Could not process uploaded file - " + GlobalUtilities.GetCompactFrameworkDisplayInfo(exception), exception);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure resets the state, deleting the temp file and the uploads, then
                // rethrows so the caller still sees the error.
                ProcessCommand(communicator, null, ref pendingPartialCommand);
                throw;
            }
        }

        /// <summary>
        /// Paths outside the Uploads folder replace their target by moving the temp file over it.
        /// Inside Uploads, only ".ft_firmware" files are acted on.
        /// </summary>
        private static void ProcessUploadedFile(string path)
        {
            string tempPath = path + ".temp";
            if (!path.StartsWith(UploadsFolderPath + "/"))
            {
                GlobalUtilities.TryDeleteFile(path);
                File.Move(tempPath, path);
                return;
            }

            if (path.EndsWith(".ft_firmware", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    GlobalHardwareControl.SendSystemNotification(Lang.HH_FirmwareUpgrade_InstallingPleaseWait, 30000);
                    // The upgrade reads the ".temp" file directly. A failure is shown as a
                    // notification and is not thrown to the caller.
                    Framework.Upgrade.HandheldUpgrader.PerformUpgrade(tempPath);
                }
                catch (Exception exception)
                {
                    GlobalHardwareControl.SendSystemNotification(Lang.HH_FirmwareUpgrade_UpgradeFailed + ": " + GlobalUtilities.GetCompactFrameworkDisplayInfo(exception), 3000);
                }
                return;
            }
            
            try
            {
                // Any other file type in Uploads just triggers an error notification, and its temp
                // file stays until the next reset.
                GlobalHardwareControl.SendSystemNotification(Lang.HH_UploadedFileError, 3000);
            }
            catch (Exception exception)
            {
                GlobalHardwareControl.SendSystemNotification(Lang.HH_UploadedFileError + ": " + GlobalUtilities.GetCompactFrameworkDisplayInfo(exception), 3000);
            }
        }
    }
}
