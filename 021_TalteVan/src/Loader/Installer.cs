/*
 * Installs the application from a source folder. The existing factory installation folder is
 * replaced with a full copy, an autorun entry for the loader is created, and a sibling Fonts
 * folder is copied when present. On a normal install the storage card is then formatted and the
 * device soft-reset. Messages depend on whether the loader is running from the pending replacement
 * location. Board-test installs skip the warning, the format and the restart.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TalteVan.Globals;

namespace TalteVan.Loader
{
    public static class Installer
    {
        public static void PerformInitialInstallation(string sourceFolder)
        {
            PerformInitialInstallation(sourceFolder, false);
        }
        public static void PerformInitialInstallation(string sourceFolder, bool boardTestInstall)
        {
            GlobalUtilities.VerifyInstallation(sourceFolder);

            // True for board-test installs, or when this assembly's path equals pending
            // replacement folder, loader folder name, then TalteVan.Loader.exe. Only when it is
            // false does the user see the warning and result messages.
            bool wasRunningAtInstallLocation =
                boardTestInstall 
                || LoaderUtilities.ArePathsEqual(
                    Assembly.GetExecutingAssembly().GetName().CodeBase,
                    GlobalUtilities.PathCombine(
                        GlobalPaths.PendingFactoryInstallationReplacementFolder,
                        Path.GetFileName(GlobalPaths.FactoryLoaderInstallationFolder),
                        "TalteVan.Loader.exe"));
            if (!wasRunningAtInstallLocation)
            {
                MessageBox.Show("FlowTracker Setup.\r\n\r\nSD card will be formatted and all data will be lost.");
            }

            //Perform the installation
            if (Directory.Exists(GlobalPaths.FactoryInstallationFolder))
            {
                Directory.Delete(GlobalPaths.FactoryInstallationFolder, true);
            }
            CopyAll(sourceFolder, GlobalPaths.FactoryInstallationFolder);

            GlobalUtilities.VerifyInstallation(GlobalPaths.FactoryInstallationFolder);
            GlobalUtilities.CreateAutorunFile(Path.Combine(GlobalPaths.FactoryLoaderInstallationFolder, "TalteVan.Loader.exe"));

            //Copy fonts folder, if it exists.
            string appFolder = Path.GetDirectoryName(sourceFolder);
            // Fonts are looked up beside the source folder: for a source of \SD\App\Install, the
            // folder is \SD\App\Fonts.
            if (appFolder != null)
            {
                string fontFolder = Path.Combine(appFolder, "Fonts");
                if (Directory.Exists(fontFolder))
                {
                    if (Directory.Exists(GlobalPaths.FontsFolder))
                    {
                        Directory.Delete(GlobalPaths.FontsFolder, true);
                    }
                    CopyAll(fontFolder, GlobalPaths.FontsFolder);
                }
            }

            if (!boardTestInstall)
            {
                string formatResult = GlobalHardwareControl.FormatStorageDrive();
                if (!wasRunningAtInstallLocation)
                {
                    // A non-null result is the format error text; when running at the install
                    // location it is not shown, and the reset still follows.
                    if (formatResult != null)
                    {
                        MessageBox.Show(formatResult);
                    }
                    else
                    {
                        GlobalHardwareControl.FlushDisks();
                        MessageBox.Show("Application installed successfully...");
                    }
                }

                //Restart
                GlobalHardwareControl.SoftReset("Restarting");
            }
        }

        private static void CopyAll(string sourceFolder, string destinationFolder)
        {
            // Walks the tree breadth-first and rebuilds each file's path relative to sourceFolder
            // under destinationFolder. For example, source \A\src and file \A\src\x\f.dll give
            // destination\x\f.dll. Folders holding no files are not recreated.
            var foldersToProcess = new Queue<string>();
            foldersToProcess.Enqueue(sourceFolder);
            while (foldersToProcess.Any())
            {
                string currentFolder = foldersToProcess.Dequeue();
                foreach (var file in Directory.GetFiles(currentFolder))
                {
                    string destinationFilePath =
                        Path.Combine(destinationFolder, Path.GetFullPath(file).Substring(Path.GetFullPath(sourceFolder).Length + 1));
                    GlobalUtilities.CreateFolderForFileIfNeeded(destinationFilePath);
                    File.Copy(file, destinationFilePath);
                }
                foreach (var subFolder in Directory.GetDirectories(currentFolder))
                {
                    foldersToProcess.Enqueue(subFolder);
                }
            }
        }
    }
}
