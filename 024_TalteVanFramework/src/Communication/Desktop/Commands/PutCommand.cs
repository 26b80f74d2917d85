using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.Framework.Communication.Desktop.Commands
{
    /// <summary>
    /// Handles PUT requests, single-part or multi-part. Only one multi-part upload can be pending
    /// at a time, because its name and total length are kept in static fields.
    /// </summary>
    public static class PutCommand
    {
        private static readonly string UploadsFolderPath = GlobalPaths.RootDataFolder + "/" + "Uploads";

        /// <summary>
        /// Target path of the multi-part upload in progress, or null when none is pending. Data is
        /// collected in this path plus ".temp".
        /// </summary>
        private static string _putPendingFileName;
        /// <summary>
        /// Total length declared by the client in its first chunk. Every later chunk must declare
        /// the same value.
        /// </summary>
        private static long _putPendingFileTotalLength;

        /// <summary>
        /// Interrupts an in-progress file upload and cleans up all temporary files, or starts a file transfer.
        /// </summary>
        /// <exception cref="ArgumentException">If request causes errors</exception>
        public static void ProcessCommand(DesktopCommunicator communicator, string[] parameters, ref string pendingPartialCommand)
        {
            // A null parameter array is the cancel request. It is also used internally whenever a
            // transfer is replaced or fails.
            if (parameters == null) // Cancel/cleanup pending PUT command
            {
                // Cancel any partial request
                if (_putPendingFileName != null)
                    GlobalUtilities.TryDeleteFile(_putPendingFileName + ".temp");
                
                // Delete any partial uploaded files
                foreach (string file in Directory.GetFiles(UploadsFolderPath))
                    GlobalUtilities.TryDeleteFile(file);

                // These are reset only after the temp files are gone, so a later chunk can never
                // resume a transfer whose data was deleted.
                _putPendingFileName = null;
                _putPendingFileTotalLength = 0;
                pendingPartialCommand = null;
                return;
            }

            // On any failure the catch below cancels the pending transfer, so a bad chunk discards
            // the whole upload rather than leaving a half-written temp file to resume.
            try
            {
                // Two parameters are path and data (single part). Three are path,
                // "PARTIAL:offset/total" and data.
                if ((parameters.Length < 2) || (parameters.Length > 3))
                    throw new ArgumentException("Invalid parameters");
                
                bool supportsMultiPart = (parameters.Length == 3);

                // Unless in admin mode, force every character in the specified path to 7-bit to avoid invalid file names on the device.
                // Also sanitize any bad characters if the client side didn't.
                string path = CommunicationUtilities.NormalizePath(parameters[0]);
                // Characters at or above 128 become '_', so "Été.lang" is stored as "_t_.lang". In
                // admin mode the name is kept as given.
                if (!communicator.IsAdminModeOn)
                    path = new string(path.Select(c => (c < 128) ? c : '_').ToArray());

                // Only allow file uploads to the user's working directory or the 'Uploads' folder unless in admin mode
                if (!communicator.IsAdminModeOn)
                    CommunicationUtilities.VerifyUserPathAccessRights(path);

                // If no full path specified, use uploads folder
                if (!path.StartsWith("/"))
                    path = UploadsFolderPath + "/" + path;

                // Get the base64-encoded data; decode it
                byte[] buffer;
                try
                {
                    // The data is in the last parameter, which is the third in multi-part mode and
                    // the second otherwise.
                    buffer = Convert.FromBase64String(parameters[supportsMultiPart ? 2 : 1]);
                }
                catch (FormatException)
                {
                    throw new ArgumentException("Invalid parameters");
                }
                // Empty payloads are rejected, so every accepted chunk makes the temp file grow. A
                // later chunk at the same offset as an earlier one is then caught by the length
                // check.
                if (buffer.Length == 0)
                    throw new ArgumentException("Invalid parameters");

                // If multi-part, if this is not the next part of the pending operation, cancel pending operation and start a new one
                if ((_putPendingFileName != null) && (String.Compare(_putPendingFileName, path, StringComparison.InvariantCultureIgnoreCase) != 0))
                    ProcessCommand(communicator, null, ref pendingPartialCommand);

                // Set next pending command; if completing command, will be set to nothing after this command
                // In case of import failure, next request may be PUT too
                pendingPartialCommand = "PUT";

                // Single part (backwards compatibility)
                if (!supportsMultiPart)
                {
                    // The data goes to the ".temp" file, not to the final path.
                    // ProcessUploadedFile then moves or parses it from there.
                    try
                    {
                        using (FileStream fsTemp = File.Create(path + ".temp"))
                            fsTemp.Write(buffer, 0, buffer.Length);
                    }
                    catch (Exception ex)
                    {
                        // The partial ".temp" file is removed here, because the cancel in the
                        // outer catch deletes only under the uploads folder.
                        GlobalUtilities.TryDeleteFile(path + ".temp");
                        throw new ArgumentException("Could not write file - " + GlobalUtilities.GetCompactFrameworkDisplayInfo(ex), ex);
                    }

                    // Indicate next pending command isn't PUT. Even in case of failure while processing uploaded file, client may send other command next
                    communicator.SendResponse("DONE");
                
                    try
                    {
                        // DONE has already been sent, so a processing error still reaches the
                        // caller as an exception after the client was told the transfer finished.
                        ProcessUploadedFile(path);
                    }
                    catch (Exception ex)
                    {
                        throw new ArgumentException("Could not process uploaded file - " + GlobalUtilities.GetCompactFrameworkDisplayInfo(ex), ex);
                    }
                    return;
                }

                // Multi-part
                else
                {
                    // Verify params
                    if (parameters[1].ToUpperInvariant().Substring(0, "PARTIAL:".Length) != "PARTIAL:")
                        throw new ArgumentException("Invalid parameters");
                    // For "PARTIAL:1024/4096", lengthDetail is {"1024", "4096"}: start offset 1024
                    // of a 4096-byte file.
                    string[] lengthDetail = parameters[1].Remove(0, "PARTIAL:".Length).Split('/');
                    if (lengthDetail.Length != 2)
                        throw new ArgumentException("Invalid parameters");

                    // Get file length
                    long fileTotalLength;
                    // A zero total length gets past this check, but the offset check below then
                    // rejects it, since startOffset must be less than fileTotalLength.
                    if (!GlobalUtilities.LongTryParse(lengthDetail[1], NumberFormatInfo.InvariantInfo, out fileTotalLength) || (fileTotalLength < 0))
                        throw new ArgumentException("Invalid parameters");
                    // The non-admin limit is 500 MiB, which is 524,288,000 bytes.
                    if ((fileTotalLength > 500 * 1024 * 1024) && !communicator.IsAdminModeOn) // Too big and not admin
                        throw new ArgumentException("File size too big");
                    
                    // Get start offset
                    long startOffset;
                    if (!GlobalUtilities.LongTryParse(lengthDetail[0], NumberFormatInfo.InvariantInfo, out startOffset) || (startOffset < 0) || (startOffset >= fileTotalLength))
                        throw new ArgumentException("Invalid parameters");
                    // A chunk may not run past the declared end. With total 4096 and offset 4000,
                    // at most 96 bytes are accepted.
                    if ((startOffset + buffer.Length) > fileTotalLength)
                        throw new ArgumentException("Invalid parameters");

                    // A transfer starting from 0 cancels any pending transfer
                    if (startOffset == 0)
                        ProcessCommand(communicator, null, ref pendingPartialCommand);

                    // Starting new multi-part transfer
                    if (_putPendingFileName == null)
                    {
                        // Delete any existing files
                        if (!GlobalUtilities.TryDeleteFile(path))
                            throw new ArgumentException("Could not delete existing file");
                        // If deleting either the old target or the old temp file fails, the
                        // transfer stops here, so stale data is never appended to.
                        if (!GlobalUtilities.TryDeleteFile(path + ".temp"))
                            throw new ArgumentException("Could not delete existing file");

                        // A new transfer has to start at offset 0. A chunk at a non-zero offset
                        // with nothing pending means the state was lost, so the client must start
                        // again.
                        if (startOffset != 0)
                            throw new ArgumentException("Invalid parameters");

                        // Write initial chunk to .temp file
                        _putPendingFileName = path;
                        // The pending state is set before the write. If the write fails, the outer
                        // catch clears it again.
                        _putPendingFileTotalLength = fileTotalLength;
                        try
                        {
                            using (FileStream fsTemp = File.Create(path + ".temp"))
                                fsTemp.Write(buffer, 0, buffer.Length);
                        }
                        catch (Exception ex)
                        {
                            throw new ArgumentException("Could not write file - " + GlobalUtilities.GetCompactFrameworkDisplayInfo(ex), ex);
                        }
                    }

                    // Resuming interrupted multi-part transfer
                    else
                    {
                        // Verify transfer identifiers
                        if ((_putPendingFileName == null) || (GlobalUtilities.ToUpperInvariant(_putPendingFileName) != GlobalUtilities.ToUpperInvariant(path)) || (_putPendingFileTotalLength != fileTotalLength))
                            throw new ArgumentException("Invalid parameters");

                        // Write chunk to end of .temp file
                        try
                        {
                            // OpenWrite keeps the existing content. The length check below makes
                            // sure chunks join end to end with no gap or overlap.
                            FileStream fsTemp = File.OpenWrite(path + ".temp");
                            try
                            {
                                // The chunk offset must equal the bytes already stored. A repeated
                                // or skipped chunk is rejected, and the whole upload is cancelled.
                                if (fsTemp.Length != startOffset) // Improper zero-length append
                                    throw new ArgumentException("Invalid parameters");

                                fsTemp.Seek(startOffset, SeekOrigin.Begin); // Seek to end of temp file
                                fsTemp.Write(buffer, 0, buffer.Length);
                            }
                            finally { fsTemp.Dispose(); }
                        }
                        catch (ArgumentException) { throw; }
                        catch (Exception ex) { throw new ArgumentException("Could not write file - " + GlobalUtilities.GetCompactFrameworkDisplayInfo(ex), ex); }
                    }

                    // Progress comes from the size of the file on disk, not from a counter, so the
                    // reply always matches what was actually written.
                    long lengthReceived = new FileInfo(path + ".temp").Length;
                
                    if (lengthReceived != _putPendingFileTotalLength) // Prepare for more chunks (pending command is set to "PUT" already)
                        communicator.SendResponse(String.Format("PARTIAL:{0}/{1}", lengthReceived, fileTotalLength));
                    else // Done (pending command will be set to none after this command)
                    {
                        // DONE is sent before processing because a firmware upgrade may shut the
                        // device down before a later reply could be sent.
                        communicator.SendResponse("DONE");
                    
                        try
                        {
                            ProcessUploadedFile(path);
                        }
                        catch (Exception ex)
                        {
                            throw new ArgumentException("Could not process uploaded file - " + GlobalUtilities.GetCompactFrameworkDisplayInfo(ex), ex);
                        }
                    }
                }
            }
            catch
            {
                // Pending state and temp files are cleared before the exception is passed on, so
                // the next PUT starts from a clean state.
                ProcessCommand(communicator, null, ref pendingPartialCommand);
                throw;                  
            }
        }

        /// <summary>
        /// Finishes a completed upload. Files outside the uploads folder are just renamed into
        /// place. Files inside it are installed according to their extension.
        /// </summary>
        private static void ProcessUploadedFile(string path)
        {
            string tempPath = path + ".temp";
                
            // Move file out of uploads dir (if not there, do nothing)
            if (!path.StartsWith(UploadsFolderPath + "/"))
            {
                // Move fails if the target already exists, so an existing target is deleted first.
                GlobalUtilities.TryDeleteFile(path);
                File.Move(tempPath, path);
                return;
            }

            // In uploads dir; parse contents and move to another location if valid
            if (path.EndsWith(".ft_firmware", StringComparison.OrdinalIgnoreCase))
            {
                // Firmware errors are only shown to the user, not thrown, so the caller sees
                // success once the upgrade has been attempted.
                try
                {
                    // Inform the user the installation is starting.
                    GlobalHardwareControl.SendSystemNotification(Lang.HH_FirmwareUpgrade_InstallingPleaseWait, 30 * 1000);

                    // The amount of time to inform the user of the installation is intentionally short... if the
                    // upgrade is successful, the handheld will cleanly shut down before this is removed.
                    Upgrade.HandheldUpgrader.PerformUpgrade(tempPath);
                }
                catch (Exception ex)
                {
                    GlobalHardwareControl.SendSystemNotification(Lang.HH_FirmwareUpgrade_UpgradeFailed + ": " + GlobalUtilities.GetCompactFrameworkDisplayInfo(ex), 3000);
                }
            }
            else
            {
                try
                {
                    // Templates are stored under the uploaded file name without its extension, in
                    // the folder for the data collection mode set inside the file.
                    if (path.EndsWith(Utilities.ConfigurationTemplatesManager.TemplateFileExtension, StringComparison.OrdinalIgnoreCase))
                    {
                        var template = new Data.DataFile(new Globals.Persistence.PropertyBag(tempPath));
                        Utilities.ConfigurationTemplatesManager.Save(Path.GetFileNameWithoutExtension(path), template);
                        GlobalHardwareControl.SendSystemNotification(Lang.HH_UploadedTemplateFileProcessed, 3 * 1000);
                    }
                    else if (path.EndsWith(".lang", StringComparison.OrdinalIgnoreCase))
                    {
                        // Parse file to test validity - will throw exception if anything wrong
                        Lang.ParseTranslationData(GlobalUtilities.FileReadAllText(tempPath));
                        // The language data is parsed first, so an invalid file is never copied.
                        // An existing custom language file with the same name is overwritten.
                        var languageFile = Path.Combine(LangOperations.CustomLanguagesFolder, Path.GetFileName(path));
                        GlobalUtilities.CreateFolderForFileIfNeeded(languageFile);
                        File.Copy(tempPath, languageFile, true);
                        GlobalHardwareControl.SendSystemNotification(Lang.HH_UploadedLanguageFileProcessed, 3 * 1000);
                    }
                    else
                        GlobalHardwareControl.SendSystemNotification(Lang.HH_UploadedFileError, 3 * 1000);
                }
                catch (Exception ex)
                {
                    GlobalHardwareControl.SendSystemNotification(Lang.HH_UploadedFileError + ": " + GlobalUtilities.GetCompactFrameworkDisplayInfo(ex), 3 * 1000);
                }
            }
        }
    }
}
