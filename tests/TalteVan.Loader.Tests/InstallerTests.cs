using System;
using System.IO;
using TalteVan.Globals;
using Xunit;

namespace TalteVan.Loader.Tests
{
    public class InstallerTests
    {
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "TalteVanLoaderTests-" + Guid.NewGuid().ToString("N"));

        static InstallerTests()
        {
            // The device folders (GlobalPaths) are rooted here on a PC.
            Environment.SetEnvironmentVariable("TALTEVAN_FT2_ROOT", Root);
            EventHandler delete = (s, e) => { if (Directory.Exists(Root)) Directory.Delete(Root, true); };
            AppDomain.CurrentDomain.DomainUnload += delete;
            AppDomain.CurrentDomain.ProcessExit += delete;
        }

        private static void Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        [Fact]
        public void BoardTestInstallReplacesTheFactoryInstallationAndSetsTheAutorun()
        {
            var apps = Path.Combine(Root, "USB HD", "Apps");
            Write(Path.Combine(apps, "Loader", GlobalPaths.LoaderExeName), "loader");
            Write(Path.Combine(apps, "Firmware", GlobalPaths.FlowTrackerExeName), "firmware");
            Write(Path.Combine(Root, "USB HD", "Fonts", "tahoma.ttf"), "font");
            Write(Path.Combine(GlobalPaths.FactoryInstallationFolder, "stale.txt"), "old");

            // A source without the programs fails before the old installation is touched.
            var empty = Path.Combine(Root, "Empty");
            Directory.CreateDirectory(empty);
            Assert.Throws<IOException>(() => Installer.PerformInitialInstallation(empty, true));
            Assert.True(File.Exists(Path.Combine(GlobalPaths.FactoryInstallationFolder, "stale.txt")));

            Installer.PerformInitialInstallation(apps, true);

            Assert.False(File.Exists(Path.Combine(GlobalPaths.FactoryInstallationFolder, "stale.txt")));
            Assert.Equal("loader", File.ReadAllText(Path.Combine(GlobalPaths.FactoryLoaderInstallationFolder, GlobalPaths.LoaderExeName)));
            Assert.Equal("firmware", File.ReadAllText(Path.Combine(GlobalPaths.FactoryFirmwareInstallationFolder, GlobalPaths.FlowTrackerExeName)));
            Assert.Equal("font", File.ReadAllText(Path.Combine(GlobalPaths.FontsFolder, "tahoma.ttf")));
            Assert.EndsWith(@"\FT_FactoryInstallation\Loader\TalteVan.Loader.exe""", File.ReadAllText(GlobalPaths.AutoRunShortcutFile));
        }

        [Fact]
        public void TheLoaderLocationMatchesItsCodeBaseUri()
        {
            // Program compares the assembly's CodeBase (a file URI) with the factory loader path.
            var path = Path.Combine(GlobalPaths.FactoryLoaderInstallationFolder, GlobalPaths.LoaderExeName);
            Assert.True(LoaderUtilities.ArePathsEqual(new Uri(path).AbsoluteUri, path.ToUpperInvariant() + "/"));
            Assert.False(LoaderUtilities.ArePathsEqual(new Uri(path).AbsoluteUri, Path.Combine(GlobalPaths.PendingFactoryInstallationReplacementFolder, "Loader", GlobalPaths.LoaderExeName)));
        }
    }
}
