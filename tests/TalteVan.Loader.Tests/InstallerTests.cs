/*
 * Tests the loader's installer and the loader program against device folders rooted in a temporary
 * folder. The static constructor sets TALTEVAN_FT2_ROOT before any GlobalPaths value is read, and
 * deletes the folder when the domain unloads or the process exits. The first test builds an
 * install source and checks that a source without the programs fails while leaving the old
 * installation in place. It then checks that a good source replaces the installation and writes
 * the autorun shortcut. The second test runs the loader executable under mono as a separate
 * process and checks that it promotes the pending upgrade and starts its firmware. The third test
 * checks how ArePathsEqual compares a file URI with a plain path.
 */
using System;
using System.Diagnostics;
using System.IO;
using TalteVan.Globals;
using Xunit;

namespace TalteVan.Loader.Tests
{
    public class InstallerTests
    {
        /// <summary>
        /// A new GUID per run keeps runs from sharing or clearing each other's folders.
        /// </summary>
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "TalteVanLoaderTests-" + Guid.NewGuid().ToString("N"));

        static InstallerTests()
        {
            // The device folders (GlobalPaths) are rooted here on a PC.
            Environment.SetEnvironmentVariable("TALTEVAN_FT2_ROOT", Root);
            // The same handler is registered for both events; the Directory.Exists check makes a
            // second call do nothing.
            EventHandler delete = (s, e) => { if (Directory.Exists(Root)) Directory.Delete(Root, true); };
            AppDomain.CurrentDomain.DomainUnload += delete;
            AppDomain.CurrentDomain.ProcessExit += delete;
        }

        /// <summary>
        /// Creates the parent folder before writing, so callers can name files in folders that do
        /// not exist yet.
        /// </summary>
        private static void Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        [Fact]
        public void BoardTestInstallReplacesTheFactoryInstallationAndSetsTheAutorun()
        {
            // The install source is the Apps folder with Loader and Firmware subfolders. Fonts
            // sits beside Apps under "USB HD", and the test expects the font to be installed from
            // there.
            var apps = Path.Combine(Root, "USB HD", "Apps");
            Write(Path.Combine(apps, "Loader", GlobalPaths.LoaderExeName), "loader");
            Write(Path.Combine(apps, "Firmware", GlobalPaths.FlowTrackerExeName), "firmware");
            Write(Path.Combine(Root, "USB HD", "Fonts", "tahoma.ttf"), "font");
            // This file marks the old factory installation, so the test can see whether it was
            // replaced.
            Write(Path.Combine(GlobalPaths.FactoryInstallationFolder, "stale.txt"), "old");

            // A source without the programs fails before the old installation is touched.
            var empty = Path.Combine(Root, "Empty");
            Directory.CreateDirectory(empty);
            // The empty source must throw IOException, and the stale file must still exist
            // afterwards.
            Assert.Throws<IOException>(() => Installer.PerformInitialInstallation(empty, true));
            Assert.True(File.Exists(Path.Combine(GlobalPaths.FactoryInstallationFolder, "stale.txt")));

            Installer.PerformInitialInstallation(apps, true);

            // After a good install the stale file is gone, and each program and the font are
            // copied with their contents.
            Assert.False(File.Exists(Path.Combine(GlobalPaths.FactoryInstallationFolder, "stale.txt")));
            Assert.Equal("loader", File.ReadAllText(Path.Combine(GlobalPaths.FactoryLoaderInstallationFolder, GlobalPaths.LoaderExeName)));
            Assert.Equal("firmware", File.ReadAllText(Path.Combine(GlobalPaths.FactoryFirmwareInstallationFolder, GlobalPaths.FlowTrackerExeName)));
            Assert.Equal("font", File.ReadAllText(Path.Combine(GlobalPaths.FontsFolder, "tahoma.ttf")));
            // The autorun shortcut's text must end with the factory loader path in quotes.
            Assert.EndsWith(@"\FT_FactoryInstallation\Loader\TalteVan.Loader.exe""", File.ReadAllText(GlobalPaths.AutoRunShortcutFile));
        }

        [Fact]
        public void TheFactoryLoaderPromotesThePendingUpgradeAndLaunchesItsFirmware()
        {
            // The loader program runs from its factory folder on the board's stand-ins (no key is
            // down, so no recovery mode); the firmware it launches notes where it was started from.
            var loaderFolder = GlobalPaths.FactoryLoaderInstallationFolder;
            Directory.CreateDirectory(loaderFolder);
            // Copies every file in the folder of the assembly that holds Installer into the
            // factory loader folder, so the loader and its libraries run from there. CodeBase is a
            // file URI, so it is turned into a local path first.
            foreach (var file in Directory.GetFiles(Path.GetDirectoryName(new Uri(typeof(Installer).Assembly.CodeBase).LocalPath)))
                File.Copy(file, Path.Combine(loaderFolder, Path.GetFileName(file)), true);
            var pendingFirmware = Path.Combine(GlobalPaths.PendingUpgradeInstallationFolder, "Firmware", GlobalPaths.FlowTrackerExeName);
            var launched = Path.Combine(Root, "launched.txt");
            // The firmware is a shell script that writes the path it was started with ($0) into
            // launched.txt; chmod makes it executable.
            Write(pendingFirmware, "#!/bin/sh\necho \"$0\" > '" + launched + "'\n");
            Process.Start("chmod", "+x '" + pendingFirmware + "'").WaitForExit();
            // A file in the current active upgrade folder, expected to be gone once the pending
            // upgrade is promoted.
            Write(Path.Combine(GlobalPaths.ActiveUpgradeInstallationFolder, "Firmware", "old.txt"), "old");

            // UseShellExecute must be false for the EnvironmentVariables set below to reach the
            // child process.
            var start = new ProcessStartInfo("mono", "'" + Path.Combine(loaderFolder, GlobalPaths.LoaderExeName) + "'") { UseShellExecute = false };
            start.EnvironmentVariables["TALTEVAN_FT2_ROOT"] = Root;
            // MONO_IOMAP=all lets mono map backslashes and letter case in paths.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var loader = Process.Start(start))
            {
                // A loader that stops shows a message box and waits.
                var exited = loader.WaitForExit(60000);
                // On a timeout the process is killed so it does not outlive the test; the
                // assertion below then fails.
                if (!exited)
                    loader.Kill();
                Assert.True(exited);
            }

            var activeFirmware = Path.Combine(GlobalPaths.ActiveUpgradeInstallationFolder, "Firmware", GlobalPaths.FlowTrackerExeName);
            // The pending folder must be gone after promotion, and the old active content
            // replaced.
            Assert.False(Directory.Exists(GlobalPaths.PendingUpgradeInstallationFolder));
            Assert.False(File.Exists(Path.Combine(GlobalPaths.ActiveUpgradeInstallationFolder, "Firmware", "old.txt")));
            // The firmware may write its file after the loader exits, so the test polls up to 100
            // times at 100 ms, about 10 seconds.
            for (var i = 0; i < 100 && !File.Exists(launched); i++)
                System.Threading.Thread.Sleep(100);
            // Trim drops the newline that echo adds; the script must have been started from the
            // active upgrade folder.
            Assert.Equal(Path.GetFullPath(activeFirmware), File.ReadAllText(launched).Trim());
        }

        [Fact]
        public void TheLoaderLocationMatchesItsCodeBaseUri()
        {
            // Program compares the assembly's CodeBase (a file URI) with the factory loader path.
            var path = Path.Combine(GlobalPaths.FactoryLoaderInstallationFolder, GlobalPaths.LoaderExeName);
            // A file URI of the path and the same path in upper case with a trailing slash are
            // expected to compare equal. The comparison therefore ignores the URI form, letter
            // case and a trailing slash.
            Assert.True(LoaderUtilities.ArePathsEqual(new Uri(path).AbsoluteUri, path.ToUpperInvariant() + "/"));
            // The loader under a different folder (the pending factory replacement) must not
            // match.
            Assert.False(LoaderUtilities.ArePathsEqual(new Uri(path).AbsoluteUri, Path.Combine(GlobalPaths.PendingFactoryInstallationReplacementFolder, "Loader", GlobalPaths.LoaderExeName)));
        }
    }
}
