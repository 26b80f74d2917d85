/*
 * Loader entry point that chooses between recovery mode and launching the firmware. After setting
 * up the hardware, it opens the recovery screen if the service key is held. Otherwise it waits for
 * the drives and either runs the initial installation, when it is not running from the factory
 * loader path, or promotes a pending upgrade and starts the upgraded or factory firmware
 * executable. Any exception is shown in a message box, and the hardware is deinitialised on every
 * exit from the try block.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TalteVan.Framework;
using TalteVan.Globals;
using TalteVan.Globals.HardwareLibraryMappings;

namespace TalteVan.Loader
{
    internal static class Program
    {
        /// <summary>
        /// P/Invoke into the platform's coredll.dll for the key-state query used by
        /// IsServiceKeyDown.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("coredll.dll")]
        private static extern uint GetAsyncKeyState(int vKey);

        [MTAThread]
        private static void Main()
        {
            // When a directory named "/USB HD" exists, the loader returns at once without touching
            // the hardware.
            if (Directory.Exists("/USB HD"))
            {
                return;
            }
            try
            {
                // As in the firmware's HardwareManager: a desktop has no board to set up.
                if (!GlobalConstants.IsRunningOnDesktop)
                {
                    GlobalHardwareControl.Initialize();
                    HardwareBridge.MainboardLcdBrightness = 100;
                }
                HardwareBridge.MainboardTranslateButtonsToWindowsKeys = false;
                FrameworkSettings.UpdateHandheldInfo(null);

                if (IsServiceKeyDown())
                {
                    // Read after the service-key check: if Button8 is the pressed button, recovery
                    // mode starts with Bluetooth disabled.
                    var disableBluetooth = (HardwareBridge.MainboardCurrentlyPressedButton == MainboardButtonCode.Button8);
                    try
                    {
                        // Waits only 3 s and ignores all errors here, so the recovery screen opens
                        // even when storage is not mounted.
                        WaitForDrivesToGetMounted(3);
                        GlobalPaths.CreateMainFolders();
                    }
                    catch
                    {
                    }
                    Application.Run(new RecoveryModeView(disableBluetooth));
                }
                else
                {
                    if (!WaitForDrivesToGetMounted())
                    {
                        throw new IOException("Could not mount drives");
                    }
                    GlobalPaths.CreateMainFolders();
                    var exeDir = GlobalConstants.ApplicationExeFolder;
                    // Compares the loader's own location with the factory loader path to decide
                    // between first installation and normal start.
                    if (!LoaderUtilities.ArePathsEqual(Assembly.GetExecutingAssembly().GetName().CodeBase, Path.Combine(GlobalPaths.FactoryLoaderInstallationFolder, GlobalPaths.LoaderExeName)))
                    {
                        // Outside the factory path, the loader's folder must still carry the same
                        // folder name as the factory loader folder, otherwise startup stops with
                        // an error.
                        if (!string.Equals(Path.GetFileName(exeDir), Path.GetFileName(GlobalPaths.FactoryLoaderInstallationFolder), StringComparison.OrdinalIgnoreCase))
                        {
                            throw new ArgumentException("Incorrect loader location");
                        }
                        Installer.PerformInitialInstallation(Path.GetDirectoryName(exeDir));
                    }
                    else
                    {
                        GlobalUtilities.TryDeleteFolder(GlobalPaths.PendingFactoryInstallationReplacementFolder);
                        var factoryPath = Path.Combine(GlobalPaths.FactoryFirmwareInstallationFolder, GlobalPaths.FlowTrackerExeName);
                        var activeUpgradePath = GlobalUtilities.PathCombine(GlobalPaths.ActiveUpgradeInstallationFolder, Path.GetFileName(GlobalPaths.FactoryFirmwareInstallationFolder), GlobalPaths.FlowTrackerExeName);
                        var pendingUpgradeRunPath = GlobalUtilities.PathCombine(GlobalPaths.PendingUpgradeInstallationFolder, Path.GetFileName(GlobalPaths.FactoryFirmwareInstallationFolder), GlobalPaths.FlowTrackerExeName);
                        // A pending upgrade is promoted only if its firmware executable exists.
                        // The active folder is deleted first, and a failed delete aborts before
                        // the move.
                        if (File.Exists(pendingUpgradeRunPath))
                        {
                            if (!GlobalUtilities.TryDeleteFolder(GlobalPaths.ActiveUpgradeInstallationFolder))
                            {
                                throw new IOException("Cannot delete folder: " + GlobalPaths.ActiveUpgradeInstallationFolder);
                            }
                            Directory.Move(GlobalPaths.PendingUpgradeInstallationFolder, GlobalPaths.ActiveUpgradeInstallationFolder);
                        }
                        // Hardware is released before the firmware process starts; the finally
                        // block calls DeInitialize again on this path.
                        GlobalHardwareControl.DeInitialize();
                        if (File.Exists(activeUpgradePath))
                        {
                            Process.Start(activeUpgradePath, "");
                        }
                        else
                        {
                            Process.Start(factoryPath, "");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                GlobalHardwareControl.DeInitialize();
            }
        }

        private static bool WaitForDrivesToGetMounted()
        {
            return WaitForDrivesToGetMounted(10);
        }

        /// <summary>
        /// Polls every 50 ms until the drives report mounted or the timeout passes. It then checks
        /// once more, so the result reflects the state at the deadline. With 10 s this is at most
        /// about 200 polls.
        /// </summary>
        private static bool WaitForDrivesToGetMounted(int seconds)
        {
            var timeout = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < timeout && !GlobalPaths.AreDrivesMounted())
            {
                Thread.Sleep(50);
            }
            return GlobalPaths.AreDrivesMounted();
        }

        private static bool IsServiceKeyDown()
        {
            // Any non-zero result for virtual key 0x12 counts as pressed; otherwise mainboard
            // Button5 is checked.
            if (GetAsyncKeyState(18) != 0) //0x12 (VK_MENU)
            {
                // Key down
                return true;
            }
            return (HardwareBridge.MainboardCurrentlyPressedButton == MainboardButtonCode.Button5);
        }
    }
}
