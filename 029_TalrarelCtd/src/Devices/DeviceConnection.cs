// Stand-in for the instrument connection to a CTD device, hardware these machines lack. The
// device's memory is the folder the TALRAREL_CTD_DEVICE environment variable names: its .ctd
// files are the casts, serial.txt holds the serial number, firmware.ctdfw the firmware image (none
// there: a device without firmware; the version is the first "1.23" in the image),
// configuration.ini the written "name=value" settings and downloaded.txt the casts downloaded.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Talrarel.Ctd.Devices
{
    internal sealed class DeviceConnection
    {
        private readonly string _folder;

        private DeviceConnection(string serialNumber, string folder)
        {
            SerialNumber = serialNumber;
            _folder = folder;
        }

        public string SerialNumber { get; private set; }

        /// <summary>Devices connected now, with or without firmware.</summary>
        public static IList<DeviceConnection> FindConnectedDevices()
        {
            string folder = System.Environment.GetEnvironmentVariable("TALRAREL_CTD_DEVICE");
            if (folder == null || !File.Exists(Path.Combine(folder, "serial.txt")))
                return new DeviceConnection[0];
            return new[] { new DeviceConnection(File.ReadAllText(Path.Combine(folder, "serial.txt")).Trim(), folder) };
        }

        public DeviceStatusImmutable ReadStatus()
        {
            string firmware = Path.Combine(_folder, "firmware.ctdfw");
            Match version = Regex.Match(File.Exists(firmware) ? Encoding.ASCII.GetString(File.ReadAllBytes(firmware)) : "", @"(\d{1,3})\.(\d\d)");
            var drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(_folder)));
            var configuration = File.Exists(Path.Combine(_folder, "configuration.ini")) ? File.ReadAllLines(Path.Combine(_folder, "configuration.ini"))
                                    .Select(l => l.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
            return new DeviceStatusImmutable(version.Success ? int.Parse(version.Groups[1].Value) * 100 + int.Parse(version.Groups[2].Value) : 0,
                                             Casts().Count(), NewCasts().Count(), (int)(100 * drive.AvailableFreeSpace / drive.TotalSize),
                                             DeviceOperation.None, 0, configuration);
        }

        /// <summary>Reads the files not downloaded yet into the folder; returns their paths.</summary>
        public IList<string> DownloadNewFiles(string folder)
        {
            var paths = new List<string>();
            foreach (string cast in NewCasts())
            {
                paths.Add(Path.Combine(folder, Path.GetFileName(cast)));
                File.Copy(cast, paths.Last(), true);
                File.AppendAllText(Path.Combine(_folder, "downloaded.txt"), Path.GetFileName(cast) + "\n");
            }
            return paths;
        }

        public void FormatMemory()
        {
            foreach (string cast in Casts())
                File.Delete(cast);
            File.Delete(Path.Combine(_folder, "downloaded.txt"));
        }

        public void UpgradeFirmware(byte[] firmware)
        {
            File.WriteAllBytes(Path.Combine(_folder, "firmware.ctdfw"), firmware);
        }

        public void ResetFactoryDefaults()
        {
            File.Delete(Path.Combine(_folder, "configuration.ini"));
        }

        public void WriteConfiguration(IDictionary<string, string> values)
        {
            var configuration = ReadStatus().Configuration.ToDictionary(p => p.Key, p => p.Value);
            foreach (var value in values)
                configuration[value.Key] = value.Value;
            File.WriteAllLines(Path.Combine(_folder, "configuration.ini"), configuration.Select(p => p.Key + "=" + p.Value));
        }

        private IEnumerable<string> Casts()
        {
            return Directory.GetFiles(_folder).Where(f => Path.GetExtension(f).ToLowerInvariant() == ".ctd").OrderBy(f => f);
        }

        private IEnumerable<string> NewCasts()
        {
            string list = Path.Combine(_folder, "downloaded.txt");
            var downloaded = File.Exists(list) ? File.ReadAllLines(list) : new string[0];
            return Casts().Where(c => !downloaded.Contains(Path.GetFileName(c))).ToList();
        }
    }
}
