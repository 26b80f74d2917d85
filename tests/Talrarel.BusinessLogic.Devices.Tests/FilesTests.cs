/*
 * Tests firmware-file parsing, workspace files and the files database, all on files written into a
 * temporary folder for each test. FolderTests creates a uniquely named folder under the system
 * temp path in its constructor and deletes it with everything inside in Dispose. xUnit builds a
 * new test-class instance for each test and disposes it afterwards, so tests do not share files.
 * NewConfiguration writes a minimal property bag to config.iqc and loads it back as a
 * DeviceConfiguration, and the configuration and export tests build on it too. WriteCache prepares
 * the FilesCache.dat that FilesDatabase reads when it scans the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip;
using Talrarel.BusinessLogic.FileStorage;
using Talrarel.Globals;
using Talrarel.Globals.Persistence;
using Talrarel.Globals.Structures;
using Xunit;

namespace Talrarel.BusinessLogic.Devices.Tests
{
    /// <summary>
    /// A folder of its own for each test's files.
    /// </summary>
    public abstract class FolderTests : IDisposable
    {
        /// <summary>
        /// The N format gives the GUID as 32 hex digits without hyphens, so each instance gets its
        /// own folder name.
        /// </summary>
        protected readonly string _folder = Path.Combine(Path.GetTempPath(), "iqtests-" + Guid.NewGuid().ToString("N"));

        protected FolderTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // The recursive flag removes the files and subfolders a test wrote, because a
            // non-recursive delete throws on a folder that is not empty.
            Directory.Delete(_folder, true);
        }
    }

    /// <summary>
    /// Firmware files, workspace files and the files database, on files the tests write.
    /// </summary>
    public class FilesTests : FolderTests
    {

        /// <summary>
        /// A saved configuration with the keys that have no default; the channel's survey points
        /// (y, z, z2) and instrument position given.
        /// </summary>
        internal static DeviceConfiguration NewConfiguration(string folder, ChannelType channelType = ChannelType.Irregular, PositionYzz2[] shape = null, PositionYzz2 instrument = default(PositionYzz2))
        {
            var channel = new PropertyBag();
            channel.AddValue("ChannelType", channelType);
            channel.AddValue("SurveyOrigin", default(SurveyOrigin));
            channel.AddValue("ChannelInstrumentPosition", instrument);
            // A null shape becomes an empty point array, so the key is always present.
            channel.AddValue("ChannelCustomShape", shape ?? new PositionYzz2[0]);
            foreach (var key in new[] { "ChannelTopWidth", "ChannelBottomWidth", "ChannelDepth", "ChannelPipeDiameter", "ChannelPipeWidth", "ChannelPipeHeight" })
                channel.AddValue(key, 1.0);
            channel.AddValue("AreaEquations", new PropertyBag[0]);
            var bag = new PropertyBag();
            // The Elite option is on here, and the mean-velocity and MATLAB sub-type tests depend
            // on it.
            bag.AddValue("IsEliteOptionEnabled", true);
            bag.AddValue("ChannelShapeConfiguration", channel);
            bag.AddValue("FlowSettingsConfiguration", new PropertyBag());
            // Every call writes to the same config.iqc in the given folder.
            var path = Path.Combine(folder, "config.iqc");
            bag.SaveToFile(path);
            // The configuration is loaded back from the file, so it goes through the same reading
            // path as any saved configuration.
            return new DeviceConfiguration(path);
        }

        [Fact]
        public void FirmwarePackageGivesTheBoardsVariantFirstAndDropsTheOtherBoards()
        {
            var path = Path.Combine(_folder, "IQ_3300.yfz");
            // Disposing the ZipOutputStream finishes the archive and closes the file before it is
            // parsed.
            using (var zip = new ZipOutputStream(File.Create(path)))
            {
                foreach (var name in new[] { "IQ_3301.yfw", "IQ_3300-I-6.yfw", "readme.txt", "IQ_3300-I-7.yfw" })
                {
                    // Each entry's third byte is the length of its name, so the returned data
                    // shows which entry it came from. For example, IQ_3300-I-7.yfw gives 15.
                    var data = new byte[] { 1, 2, (byte)name.Length };
                    zip.PutNextEntry(new ZipEntry(name) { Size = data.Length });
                    zip.Write(data, 0, data.Length);
                }
            }

            var files = UpgradeFirmwareFileInfo.ParseFirmwareFile(path, InstrumentBoardVersion.I7);

            // Asked for the I7 board, the parser puts the I-7 variant first and the board-neutral
            // IQ_3301 after it. It drops the I-6 variant and the readme, and it reports each name
            // with an upper-case extension.
            Assert.Equal(new[] { "IQ_3300-I-7.YFW", "IQ_3301.YFW" }, files.Select(f => f.FileName));
            Assert.Equal(new byte[] { 1, 2, 15 }, files[0].FileData);
            Assert.Equal(3300, files[0].FileVersion);
        }

        [Fact]
        public void FirmwareFileNamesGiveVersionAndBoard()
        {
            var old = new UpgradeFirmwareFileInfo("IQ_1309.yfw", null);
            var unsplit = new UpgradeFirmwareFileInfo("IQ_3300.yfw", null);
            var bad = new UpgradeFirmwareFileInfo("IQ_beta.yfw", null);
            // A name with only a number parses to that version. 1309 maps to the I6-and-earlier
            // board, while 3300 gives Unknown, and a non-numeric version gives -1.
            Assert.Equal(Tuple.Create(1309, InstrumentBoardVersion.I6AndEarlier), Tuple.Create(old.FileVersion, old.InstrumentBoardVersion));
            Assert.Equal(Tuple.Create(3300, InstrumentBoardVersion.Unknown), Tuple.Create(unsplit.FileVersion, unsplit.InstrumentBoardVersion));
            Assert.Equal(-1, bad.FileVersion);

            var wrongBoard = Path.Combine(_folder, "IQ_3300-I-6.yfw");
            File.WriteAllBytes(wrongBoard, new byte[] { 7 });
            // A single firmware file for another board is refused with IOException, and so is a
            // path that was never created.
            Assert.Throws<IOException>(() => UpgradeFirmwareFileInfo.ParseFirmwareFile(wrongBoard, InstrumentBoardVersion.I7));
            Assert.Throws<IOException>(() => UpgradeFirmwareFileInfo.ParseFirmwareFile(Path.Combine(_folder, "flow.bin"), InstrumentBoardVersion.I7));
        }

        [Fact]
        public void WorkspaceFileKeepsTheEditedSettingsBesideTheDataFile()
        {
            var configuration = NewConfiguration(_folder);
            configuration.WaterSalinity = 35;
            configuration.FlowSettingsConfiguration.UseReverseFlow = true;
            var workspace = new WorkspaceFile(configuration, false) { SoundSpeedRatio = 1.02 };
            var path = GlobalUtilities.GetWorkspaceFilePath(Path.Combine(_folder, "site.iq"));
            workspace.SaveToFile(path);

            var read = new WorkspaceFile(path);

            // The workspace path is the data file's path with its extension changed to .ywp, in
            // the same folder.
            Assert.Equal(Path.Combine(_folder, "site.ywp"), path);
            // Salinity, the reverse-flow flag inside the nested flow settings and the sound-speed
            // ratio set on the workspace all survive the save and reload.
            Assert.Equal(Tuple.Create(false, 35.0, 1.02, true), Tuple.Create(read.UseSiteMemory, read.WaterSalinity, read.SoundSpeedRatio, read.FlowSettingsConfiguration.UseReverseFlow));
        }

        [Fact]
        public void WorkspaceFileWithoutNewerKeysTakesTheDefaults()
        {
            var configuration = NewConfiguration(_folder);
            var path = Path.Combine(_folder, "old.ywp");
            // The saved workspace is then rewritten with only the two nested bags, which leaves
            // the file without the newer keys.
            new WorkspaceFile(configuration, false).SaveToFile(path);
            var bag = PropertyBag.OpenExisting(path);
            var trimmed = new PropertyBag();
            trimmed.AddValue("ChannelShapeConfiguration", bag.GetPropertyBag("ChannelShapeConfiguration"));
            trimmed.AddValue("FlowSettingsConfiguration", bag.GetPropertyBag("FlowSettingsConfiguration"));
            trimmed.SaveToFile(path);

            var read = new WorkspaceFile(path);

            // Each missing key falls back to its default. UseSiteMemory comes back true even
            // though the saved workspace was built with false, because that key was removed.
            Assert.Equal(Tuple.Create(true, 20.0, IqTemperatureMode.Measured, IqSoundSpeedMode.Computed, 0.0),
                Tuple.Create(read.UseSiteMemory, read.WaterTemperature, read.WaterTemperatureMode, read.WaterSoundSpeedMode, read.SoundSpeedRatio));
        }

        /// <summary>
        /// Each entry is a relative path and a serial number, and the other cached fields are
        /// fixed, so entries differ only in file and serial.
        /// </summary>
        private void WriteCache(params string[][] entries)
        {
            var cache = new PropertyBag();
            cache.AddValue("Files", entries.Select(e =>
            {
                var file = new PropertyBag();
                file.AddValue("RelativePath", e[0]);
                file.AddValue("IqType", IqType.OpenChannel);
                file.AddValue("IsEliteOptionEnabled", false);
                file.AddValue("IsAnalogOutputOptionEnabled", true);
                file.AddValue("SerialNumber", e[1]);
                file.AddValue("SiteName", "Weir");
                file.AddValue("IqStandardSettingsFileName", "f");
                file.AddValue("OperatorName", "");
                return file;
            }).ToList());
            cache.SaveToFile(Path.Combine(_folder, "FilesCache.dat"));
        }

        [Fact]
        public void FolderScanKeepsCachedFilesDropsRemovedOnesAndSkipsUnreadableNewOnes()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "Dev1"));
            File.WriteAllText(Path.Combine(_folder, "Dev1", "a.iq"), "");
            File.WriteAllText(Path.Combine(_folder, "Dev1", "b.iq"), "");
            // Not in the cache: parsing it needs the Components3 server, which is absent here.
            File.WriteAllText(Path.Combine(_folder, "Dev1", "new.iq"), "not a data file");
            // a.iq and b.iq exist and are cached. gone.iq is cached under Dev2 but has no file,
            // and new.iq exists without a cache entry.
            WriteCache(new[] { Path.Combine("Dev1", "a.iq"), "SN1" }, new[] { Path.Combine("Dev1", "b.iq"), "sn1" }, new[] { Path.Combine("Dev2", "gone.iq"), "SN2" });

            // The callback returns false, so the scan runs to the end; CancelledFolderScanThrows
            // passes a callback that returns true.
            var database = new FilesDatabase(_folder, () => false);

            Assert.True(database.IsReady);
            // Only the two files that are both cached and present remain. The missing one is
            // dropped, and the unreadable new one is skipped rather than failing the scan.
            Assert.Equal(new[] { Path.Combine("Dev1", "a.iq"), Path.Combine("Dev1", "b.iq") }, database.Files.Select(f => f.RelativePath).OrderBy(p => p));
            // SN1 and sn1 give a single serial number, and SN2 went away with its removed file.
            Assert.Single(database.SerialNumbers);
            // A second database built on the same folder finds the same two files, and the cache
            // on disk now lists only those two.
            Assert.Equal(2, new FilesDatabase(_folder, () => false).Files.Count);
            Assert.Equal(2, PropertyBag.OpenExisting(Path.Combine(_folder, "FilesCache.dat")).GetPropertyBagList("Files").Count);
        }

        [Fact]
        public void CancelledFolderScanThrows()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "Dev1"));
            // With a cancel callback that returns true, the constructor throws
            // TaskCanceledException instead of returning a database.
            Assert.Throws<TaskCanceledException>(() => new FilesDatabase(_folder, () => true));
        }
    }
}
