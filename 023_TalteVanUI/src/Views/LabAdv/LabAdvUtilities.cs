/*
 * Shared helpers for the LabADV views. GetProbeCommunicator checks that the configured serial port
 * opens, then builds a communicator from the configuration. That step reads ProbeFirmwarePath,
 * which extracts the firmware from the newest archive into the application data folder on first
 * use and caches the resulting path under a lock. The file also builds collision-free log file
 * names, converts SNR to amplitude using per-beam noise levels, and holds matching colour and name
 * lists for beams and axes.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using TalteVan.Framework.Communication.Probe;
using TalteVan.Framework.Data.Probe;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.Views.LabAdv.Data;

namespace TalteVan.UI.Views.LabAdv
{
    public static class LabAdvUtilities
    {
        public static ProbeCommunicator GetProbeCommunicator(LabAdvConfiguration configuration, Action<string, int> driverMessageCallback)
        {
            // ProbeFirmwarePath is evaluated here, so a missing archive or firmware entry throws
            // IOException before the port is ever opened.
            var communicatorDependencies = new ProbeCommunicatorPlatformDependencies(configuration.SerialPortNumber, ProbeFirmwarePath, driverMessageCallback);
            
            // Try to open port now, to make sure that it exists before couple of async calls are pressed after this auxiliary method returns the new instance
            var comStream = communicatorDependencies.OpenProbePort();
            // Only the dependencies object is passed on; the probing stream is closed right away.
            communicatorDependencies.ClosePort(comStream);

            return new ProbeCommunicator(communicatorDependencies)
            {
                Salinity = configuration.Salinity,
                Temperature = configuration.TemperatureOverride,
                SoundSpeed = configuration.SoundSpeedOverride,
                SamplingRate = configuration.SamplingRate,
                VelocityRange = configuration.VelocityRange
            };
        }

        /// <summary>
        /// Guards _probeFirmwarePath so that concurrent first readers extract and write the
        /// firmware once.
        /// </summary>
        private static readonly object SyncLock = new object();

        public static string ProbeFirmwarePath
        {
            get
            {
                lock (SyncLock)
                {
                    if (_probeFirmwarePath != null) return _probeFirmwarePath;

                    // Picks the archive path that sorts highest as a string, so "fw_9" wins over
                    // "fw_10".
                    string firmwareArchivePath = Directory.GetFiles(Path.Combine(GlobalConstants.ApplicationExeFolder, @"Handheld"), "*.ft_firmware").OrderByDescending(n => n).FirstOrDefault();
                    // Nothing is cached on failure, so the next read searches again.
                    if (firmwareArchivePath == null) throw new IOException("Handheld firmware not found");

                    using (var archive = new ZipInputStream(File.OpenRead(firmwareArchivePath)))
                    {
                        ZipEntry entry;
                        while ((entry = archive.GetNextEntry()) != null)
                        {
                            // Backslashes are normalized and the prefix test ignores case; the
                            // first file entry under Firmware/ProbeFirmware/ is the only one used,
                            // because the loop returns after it.
                            if (!entry.IsFile || string.IsNullOrEmpty(entry.Name) || !entry.Name.Replace("\\", "/").StartsWith("Firmware/ProbeFirmware/", StringComparison.OrdinalIgnoreCase)) continue;

                            byte[] data;
                            // The entry is read until its end, so an unknown stored size or a
                            // short Read call still yields the whole entry.
                            using (var entryData = new MemoryStream())
                            {
                                var buffer = new byte[4096];
                                int read;
                                while ((read = archive.Read(buffer, 0, buffer.Length)) > 0) entryData.Write(buffer, 0, read);
                                data = entryData.ToArray();
                            }

                            string newPath = GlobalUtilities.PathCombine(GlobalConstants.ApplicationDataFolder, "ProbeFirmware", Path.GetFileName(entry.Name));
                            GlobalUtilities.CreateFolderForFileIfNeeded(newPath);

                            // The file is rewritten only when its bytes differ from the archive
                            // entry, so an unchanged firmware file is left untouched.
                            bool shouldCopy = true;
                            if (File.Exists(newPath))
                            {
                                var existingData = File.ReadAllBytes(newPath);
                                shouldCopy = !GlobalUtilities.CompareByteArrays(existingData, data);
                            }
                            if (shouldCopy) GlobalUtilities.FileWriteAllBytes(newPath, data);

                            // The path is cached only after a successful extraction.
                            _probeFirmwarePath = newPath;
                            return _probeFirmwarePath;
                        }
                    }

                    // Reached when the archive has no file entry under the firmware folder.
                    throw new IOException("Probe firmware file not found");
                }
            }
        }

        public const int NumberOfRealTimeSamplesToDisplay = 200;

        public const string LicenseFileExtension = ".labadv_license";
        public const string ConfigurationFileExtension = ".labadv_config";
        public static readonly string LastConfigurationPath = Path.Combine(GlobalConstants.ApplicationDataFolder, "LabADV", "LastConfiguration" + ConfigurationFileExtension);

        private static string _probeFirmwarePath;

        /// <summary>
        /// Returns the first path that does not exist yet. The name is the local time formatted as
        /// yyyyMMdd-HHmmss, plus "_1", "_2" and so on up to "_9999" when needed.
        /// </summary>
        public static string GetLogFileName(string folder, string extension, DateTime? timeForName = null)
        {
            // The default is UTC; ToLocalTime converts it. A Local-kind value passes through
            // unchanged, and an Unspecified one is treated as UTC.
            if (timeForName == null) timeForName = DateTime.UtcNow;

            string namePart = timeForName.Value.ToLocalTime().ToString("yyyyMMdd-HHmmss", CultureInfo.InvariantCulture);

            for (int i = 0; i < 10000; i++)
            {
                string newPath = Path.Combine(folder, namePart + (i == 0 ? "" : ("_" + i.ToString(NumberFormatInfo.InvariantInfo))) + extension);
                if (!File.Exists(newPath)) return newPath;
            }

            // Thrown after 10000 candidates are all taken.
            throw new IOException();
        }

        public static double SnrToAmplitude(double snr, Framework.Data.Probe.ProbeInfo probeInfo, int beamIndex)
        {
            // Divides SNR by 0.43 and adds the beam's nominal noise level. For example, snr 4.3
            // with noise level 20 gives 10 + 20 = 30. A beam index at or past NumberOfBeams gives
            // NaN.
            return (snr / 0.43) + (beamIndex >= probeInfo.NumberOfBeams ? Double.NaN : probeInfo.NominalBeamStatistics[beamIndex].NoiseLevel);
        }

        public static readonly ReadOnlyCollection<Color> BeamColors = new ReadOnlyCollection<Color>(new[] { Color.Red, Color.Blue, Color.Green, });
        /// <summary>
        /// Index-aligned with BeamColors: index 0 is red and is named with the localized beam text
        /// followed by "1", with no separator added.
        /// </summary>
        public static readonly ReadOnlyCollection<string> BeamNames = new ReadOnlyCollection<string>(Enumerable.Range(1, 3).Select(bn => Lang.SS_Common_Beam + bn.ToString(NumberFormatInfo.InvariantInfo)).ToArray());

        /// <summary>
        /// Index-aligned with XyzNames, so X is red, Y blue and Z green.
        /// </summary>
        public static readonly ReadOnlyCollection<Color> XyzColors = new ReadOnlyCollection<Color>(new[] { Color.Red, Color.Blue, Color.Green, });
        public static readonly ReadOnlyCollection<string> XyzNames = new ReadOnlyCollection<string>(new[] { "X", "Y", "Z" });
    }
}
