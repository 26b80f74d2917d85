/*
 * Checks settings and device handling that need no cast processing: tile request URIs and Mercator
 * conversion, custom maps kept in the settings, the language file format, and device listing and
 * commands. Tests that change persisted map settings restore the previous ones in a finally block,
 * and the language test writes only a temporary file. The device tests build a DeviceManager on a
 * CtdTestContext. The last one points it at a local folder through the TALRAREL_CTD_DEVICE
 * environment variable and polls while the device work runs in the background.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using Microsoft.Research.DynamicDataDisplay.Charts.Maps;
using Talrarel.Ctd.Devices;
using Talrarel.Ctd.Map;
using Talrarel.Ctd.Map.CoordinateConversions;
using Talrarel.Ctd.Messaging;
using Talrarel.Ctd.Ribbon.Devices;
using Talrarel.Ctd.Settings;
using Talrarel.Globals.Localization;
using Unity;
using Xunit;

namespace Talrarel.Ctd.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void TileAddressesAndCachePaths()
        {
            // The template uses the {S}, {Z}, {X}, {Y} and {Q} placeholders, with maximum zoom 18,
            // two subdomains and an attribution text.
            var layer = new TileLayer(new TileLayerConfiguration("Sea", "https://{S}.tiles.example/{Z}/{X}/{Y}.png?q={Q}", 18, new[] { "a", "b" }, "Someone"));
            // Level 1 holds four tiles; index (-1, 0) is the north-west one.
            Assert.Equal("https://a.tiles.example/1/0/0.png?q=0", layer.CreateRequestUri(new TileIndex(-1, 0, 1)));
            // Both asserts fit column = x + n / 2 and row = n / 2 - 1 - y, with n = 2 to the power
            // of the level. At level 2, n = 4, so x = 1 gives 3 and y = -1 gives 2; at level 1,
            // (-1, 0) gives (0, 0).
            Assert.Equal("https://b.tiles.example/2/3/2.png?q=31", layer.CreateRequestUri(new TileIndex(1, -1, 2)));
            Assert.Equal("Someone", layer.MapDataProvidedByMessage);

            var p = D3Mercator.GeographicToD3Mercator(new Point(13, 45));
            // A round trip through D3Mercator gives the latitude back to nine decimals.
            Assert.Equal(45, D3Mercator.D3MercatorToGeographic(p).Y, 9);
            // The Web Mercator latitude limit maps onto itself.
            Assert.Equal(WebMercator.MaxLatitude, D3Mercator.LatitudeToD3Mercator(WebMercator.MaxLatitude), 9);
            Assert.InRange(p.Y, 23.8, 23.9);
        }

        [Fact]
        public void CustomMapsAreKeptInTheSettings()
        {
            // Custom maps are persisted settings, so the current ones are saved here and put back
            // in finally.
            var saved = MapSettings.GetAllCustomMaps();
            try
            {
                MapSettings.SaveAllCustomMaps(new[]
                    {
                        new TileLayerConfiguration("Sea chart", "https://{S}.example/{Q}", 19, new[] { "a", "b" }, null),
                        new TileLayerConfiguration("bad/name", "https://example/{Q}", 19, null, null),
                        new TileLayerConfiguration("Shallow", "https://example/{Q}", 3, null, null)
                    });
                // Entries with a bad name or a zoom level out of 5 to 50 are skipped.
                var maps = MapSettings.GetAllCustomMaps();
                Assert.Equal(new[] { "Sea chart" }, maps.Select(m => m.LayerName));
                // Subdomains survive the save and reload, in order.
                Assert.Equal(new[] { "a", "b" }, maps[0].Subdomains);
                Assert.IsType<TileLayer>(MapSettings.GetMapByName("Sea chart"));
                // The offline map name resolves to the built-in offline layer, and the no-map name
                // to null.
                Assert.IsType<OfflineMapLayer>(MapSettings.GetMapByName(BackgroundLayerHelper.OfflineMapName));
                Assert.Null(MapSettings.GetMapByName(BackgroundLayerHelper.NoMapName));
                // Splitting drops line breaks, tabs and the empty entries they leave.
                Assert.Equal(new[] { "x", "y" }, MapSettings.SplitSubdomainsString("x\r\n\ty\n"));
            }
            finally
            {
                MapSettings.SaveAllCustomMaps(saved);
            }
        }

        [Fact]
        public void ImportedLanguageIsWrittenAndReadBack()
        {
            // A unique temporary file, removed in finally whether the test passes or not.
            string file = Path.Combine(Path.GetTempPath(), "ctd-test-" + Guid.NewGuid().ToString("N") + ".lang");
            try
            {
                // Translation data is CSV: a CultureName line, then one id and its text per line.
                var translation = Lang.ParseTranslationData("CultureName,de\r\nCommon_Device,Gerät\r\n");
                Lang.ExportToCsv(file, translation);
                var again = Lang.ParseTranslationData(File.ReadAllText(file));
                Assert.Equal("de", again.CultureName);
                // The non-ASCII translated text must survive writing and reading back.
                Assert.Equal("Gerät", again.Single(f => f.Id == "Common_Device").TranslatedValue);
                // An id missing from the input is exported with the program's current text for
                // that id.
                Assert.Equal(Lang.Common_Devices, again.Single(f => f.Id == "Common_Devices").TranslatedValue);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void DevicesAreAddedAndRemoved()
        {
            using (var context = new CtdTestContext())
            using (var deviceManager = new DeviceManager(context.DatabaseConnector, new Logger(), context.CtdFileManager, Path.Combine(context.Folder, "Backup")))
            {
                var ribbon = new DevicesRibbonGroupModel(context.DatabaseConnector, deviceManager);
                // Typed in lower case; the asserts expect the serial number listed in upper case.
                ribbon.NewDeviceSerialNumber = "cc-1001";
                Assert.True(ribbon.AddNewDevice());
                Assert.Equal(new[] { "CC-1001" }, ribbon.Devices);
                // A listed serial number, or one with other characters, cannot be added again.
                Assert.False(ribbon.AddNewDevice());
                ribbon.NewDeviceSerialNumber = "cc/1";
                // A slash makes the serial number invalid.
                Assert.False(ribbon.IsNewDeviceSerialNumberValid);

                var device = deviceManager.Devices.Single();
                Assert.True(deviceManager.GetDeviceIsListed(device.Id));
                // The device is listed but not active, since nothing is connected for it.
                Assert.False(deviceManager.GetDeviceIsActive(device.Id));
                ribbon.RemoveDeviceSerialNumber = "CC-1001";
                // The device drops off the ribbon list and is then reported as not listed.
                ribbon.RemoveDevice();
                Assert.Empty(ribbon.Devices);
                Assert.False(deviceManager.GetDeviceIsListed(device.Id));

                // Device commands go through the instrument connection; a device that is not
                // connected takes none.
                deviceManager.FormatMemory(device);
                // A command to a disconnected device leaves it not busy.
                Assert.False(device.IsBusy);
            }
        }

        [Fact]
        public void DeviceFolderIsRepairedDownloadedConfiguredAndFormatted()
        {
            using (var context = new CtdTestContext())
            {
                // The device stand-in's memory: two casts and a serial number, no firmware.
                string memory = Directory.CreateDirectory(Path.Combine(context.Folder, "Device")).FullName;
                // serial.txt supplies the device's serial number.
                File.WriteAllText(Path.Combine(memory, "serial.txt"), "CC3003\n");
                // Two generated casts on consecutive days are moved into the folder, so only the
                // folder holds them.
                foreach (string cast in new[] { 7, 8 }.Select(day => context.WriteRawCast("CC3003", new DateTime(2024, 3, day, 10, 0, 0, DateTimeKind.Utc))))
                    File.Move(cast, Path.Combine(memory, Path.GetFileName(cast)));
                string firmware = Path.Combine(context.Folder, "new.ctdfw");
                File.WriteAllText(firmware, "CTD firmware 1.25");
                // The variable makes the DeviceManager built below read this folder as the
                // device's memory. It is cleared in finally so later tests are unaffected.
                Environment.SetEnvironmentVariable("TALRAREL_CTD_DEVICE", memory);
                var logger = context.Container.Resolve<Logger>();
                int downloaded = 0;
                // Counts every logged message; the downloads below are expected to log two in all.
                logger.MessageLogged += (s, e) => downloaded++;
                try
                {
                    // As Program.Main makes it.
                    using (var deviceManager = new DeviceManager(context.DatabaseConnector, logger, context.CtdFileManager, Path.Combine(context.Folder, "Downloaded Files Backup")))
                    {
                        // Polls a condition every 100 ms for up to 10 seconds and returns its
                        // final value, so a timeout fails the assert rather than the wait.
                        Func<Func<bool>, bool> wait = done => { for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(100); return done(); };
                        // With no firmware file in the folder, the device is found but kept out of
                        // Devices.
                        Assert.True(wait(() => deviceManager.DevicesWithoutFirmware.Count == 1));
                        Assert.Empty(deviceManager.Devices);
                        // Upgrading from the firmware file moves the device into Devices, listed
                        // and active.
                        deviceManager.UpgradeFirmware(deviceManager.DevicesWithoutFirmware[0].Id, firmware);
                        Assert.True(wait(() => deviceManager.DevicesWithoutFirmware.Count == 0 && deviceManager.Devices.Any(d => d.IsActive)));
                        var device = deviceManager.Devices.Single();
                        Assert.Equal("CC3003", device.SerialNumber);
                        Assert.True(device.IsListed);
                        // The firmware file's text ends in 1.25, and the version is expected as
                        // 125.
                        Assert.Equal(125, device.DeviceStatus.FirmwareVersion);
                        // Both casts in the folder count as new.
                        Assert.Equal(2, device.DeviceStatus.NewFilesCount);

                        deviceManager.DownloadNewFiles(device);
                        Assert.True(wait(() => !device.IsBusy));
                        // A second download finds nothing new. The database still holds each of
                        // the two casts once, and the message count stays at 2.
                        deviceManager.DownloadNewFiles(device);
                        Assert.True(wait(() => !device.IsBusy));
                        using (var db = context.DatabaseConnector.GetCtdDatabaseModel())
                            Assert.Equal(new[] { "cc3003_20240307100000", "cc3003_20240308100000" }, db.CtdFiles.Select(f => f.FileName).OrderBy(n => n));
                        Assert.Equal(2, downloaded);
                        Assert.Equal(0, device.DeviceStatus.NewFilesCount);

                        // Configuration is written as string pairs and read back from DeviceStatus
                        // once the device is idle.
                        deviceManager.WriteConfiguration(device, new Dictionary<string, string> { { "SamplesPerSecond", "5" } });
                        Assert.True(wait(() => !device.IsBusy));
                        Assert.Equal("5", device.DeviceStatus.Configuration["SamplesPerSecond"]);
                        // Formatting empties the memory, so no files are left.
                        deviceManager.FormatMemory(device);
                        Assert.True(wait(() => !device.IsBusy));
                        Assert.Equal(0, device.DeviceStatus.FilesCount);
                    }
                }
                finally
                {
                    // Cleared even when an assert fails, so the setting cannot leak into later
                    // tests.
                    Environment.SetEnvironmentVariable("TALRAREL_CTD_DEVICE", null);
                }
            }
        }
    }
}
