/*
 * Installs a signed firmware package: a ZIP archive with a 128-byte RSA signature appended. The
 * signature is split off, and the archive's SHA-1 hash is verified with an embedded public key
 * before anything is extracted. The archive contents then choose an emergency diagnostics tool, a
 * factory installation replacement or a normal pending upgrade. Files are extracted into a ".temp"
 * sibling folder, verified and moved into place. Finally the tool is launched and the application
 * closed, or the device is soft-reset.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.Framework.Upgrade
{
    public static class HandheldUpgrader
    {
        public static void PerformUpgrade(string inputFile)
        {
            // validate the signature
            var signature = new byte[128];
            // The split-off archive is written beside the input and deleted in the outer finally.
            var tempFile = inputFile + ".zip";

            try
            {
                // split up the signature and the ZIP file
                using (var destination = File.Create(tempFile))
                {
                    using (var source = File.OpenRead(inputFile))
                    {
                        var length = source.Length;
                        var buffer = new byte[1024];
                        var totalBytesSplit = 0;

                        // Copies everything but the last 128 bytes in 1 KB chunks; for example, a
                        // 10,300-byte file copies 10,172 bytes as nine full chunks plus 956 bytes.
                        while (totalBytesSplit < length - signature.Length)
                        {
                            var bytesToRead = (int)Math.Min(buffer.Length, length - signature.Length - totalBytesSplit);
                            var bytesRead = source.Read(buffer, 0, bytesToRead);
                            if (bytesToRead != bytesRead)
                                throw new IOException("Could not read input file");

                            destination.Write(buffer, 0, bytesRead);
                            totalBytesSplit += bytesRead;
                        }

                        // The trailing 128 bytes are the signature. A file shorter than 128 bytes
                        // skips the copy loop and fails here.
                        if (signature.Length != source.Read(signature, 0, signature.Length))
                            throw new IOException("Could not read file");

                        // Confirms the whole input was consumed.
                        if (source.Length != source.Position)
                            throw new IOException();
                    }
                }

                // validate signature
                using (var csp = new RSACryptoServiceProvider(1024) {PersistKeyInCsp = false})
                {
                    csp.ImportParameters(new RSAParameters
                    {
                        Exponent = Convert.FromBase64String("AQAB"),
                        Modulus =
                            Convert.FromBase64String(
                                "svyA2t7D2gWkT6idWcqMMXNIcOXMucpvzv5ReDpeHuPtw0iaTa5hLNEbsU31cuhcLDiifhGydAVAb3Q/LE3U4DzMSVSwwVngyQI3FuWoxZlMIepLvVans4BQFRbZPqR0lrep5gztCQET5y2I7X3EBuWuUIzo8QID/wCn06JFJa8=")
                    });

                    using (var stream = File.OpenRead(tempFile))
                    {
                        // A hash mismatch throws before the desktop check and before any folder is
                        // touched.
                        if (!csp.VerifyHash(new SHA1Managed().ComputeHash(stream), CryptoConfig.MapNameToOID("SHA1"), signature))
                            throw new ArgumentException("Firmware signature validation failed");
                    }
                }

                if (GlobalConstants.IsRunningOnDesktop)
                    throw new InvalidOperationException("Upgrade is not supported on Desktop");

                // figure out if this is an Emergency Diagnostics upgrade or a normal upgrade
                var isEmergencyDiagnostics = false;
                var isFactoryInstallationReplacement = false;
                // The first pass only classifies the package. It stops at the first
                // EmergencyDiagnostics.exe or Upgrade.cfg entry, so if both exist, whichever comes
                // first in the archive decides.
                using (var zip = new ZipInputStream(File.OpenRead(tempFile)))
                {
                    ZipEntry entry;
                    while ((entry = zip.GetNextEntry()) != null)
                    {
                        if (entry.IsFile && !string.IsNullOrEmpty(entry.Name))
                        {
                            if (string.Equals(entry.Name, "EmergencyDiagnostics.exe", StringComparison.OrdinalIgnoreCase))
                            {
                                isEmergencyDiagnostics = true;
                                break;
                            }

                            if (string.Equals(entry.Name, "Upgrade.cfg", StringComparison.OrdinalIgnoreCase))
                            {
                                // Reads the data of the current entry from the ZIP stream.
                                var configFileData = PortableIO.ReadAllBytes(zip);

                                var configText = Encoding.ASCII.GetString(configFileData, 0, configFileData.Length);

                                // Case-insensitive substring search anywhere in the config text.
                                isFactoryInstallationReplacement = GlobalUtilities.ToUpperInvariant(configText).Contains(GlobalUtilities.ToUpperInvariant("REPLACE_FACTORY_INSTALLATION"));
                                break;
                            }
                        }
                    }
                }

                // determine extraction location
                string installationFolder;

                if (isEmergencyDiagnostics)
                {
                    installationFolder = "/Temp/EmergencyDiagnostics";
                }
                else if (isFactoryInstallationReplacement)
                {
                    installationFolder = GlobalPaths.PendingFactoryInstallationReplacementFolder;
                }
                else
                {
                    installationFolder = GlobalPaths.PendingUpgradeInstallationFolder;
                }

                // Clears leftovers from earlier runs so extraction starts empty and the later
                // Directory.Move has no existing destination, which would make it throw.
                if (Directory.Exists(installationFolder)) GlobalUtilities.DeleteFolderAndWaitForCompletion(installationFolder, true);
                var temporaryInstallationFolder = installationFolder + ".temp";
                if (Directory.Exists(temporaryInstallationFolder)) GlobalUtilities.DeleteFolderAndWaitForCompletion(temporaryInstallationFolder, true);

                try
                {
                    // extract the firmware
                    Directory.CreateDirectory(temporaryInstallationFolder);
                    using (var zip = new ZipInputStream(File.OpenRead(tempFile)))
                    {
                        ZipEntry entry;
                        while ((entry = zip.GetNextEntry()) != null)
                        {
                            if (entry.IsFile && !string.IsNullOrEmpty(entry.Name))
                            {
                                var data = PortableIO.ReadAllBytes(zip);

                                var filePath = Path.Combine(temporaryInstallationFolder, entry.Name);
                                // Entry names may include subfolders, which are created under the
                                // temporary folder.
                                GlobalUtilities.CreateFolderForFileIfNeeded(filePath);

                                using (var destination = File.Create(filePath))
                                {
                                    destination.Write(data, 0, data.Length);
                                }
                            }
                        }
                    }

                    // Verification happens before the move, so an installation that fails it never
                    // appears at the target path.
                    GlobalUtilities.VerifyInstallation(temporaryInstallationFolder);

                    // move installation to the proper folder
                    Directory.Move(temporaryInstallationFolder, installationFolder);

                    // Emergency Diagnostics requires some special attention
                    if (isEmergencyDiagnostics)
                    {
                        // Starts the tool with no arguments, then closes the application and
                        // returns without a soft reset; both finally blocks still run.
                        System.Diagnostics.Process.Start(Path.Combine(installationFolder, "EmergencyDiagnostics.exe"), "");
                        GlobalUtilities.CloseApplication();
                        return;
                    }

                    if (isFactoryInstallationReplacement)
                    {
                        GlobalUtilities.VerifyInstallation(installationFolder);
                        // The autorun entry points to TalteVan.Loader.exe inside a subfolder of
                        // the new installation, named after the last segment of
                        // FactoryLoaderInstallationFolder.
                        GlobalUtilities.CreateAutorunFile(GlobalUtilities.PathCombine(installationFolder, Path.GetFileName(GlobalPaths.FactoryLoaderInstallationFolder), @"TalteVan.Loader.exe"));
                    }

                    // Factory replacements and normal upgrades both end with a soft reset.
                    GlobalHardwareControl.SoftReset(Lang.HH_Other_PerformingOperation);
                }
                finally
                {
                    // Removes a partial extraction after a failure; after a successful move the
                    // source folder no longer exists.
                    GlobalUtilities.TryDeleteFolder(temporaryInstallationFolder);
                }
            }
            finally
            {
                GlobalUtilities.TryDeleteFile(tempFile);
            }
        }
    }
}
