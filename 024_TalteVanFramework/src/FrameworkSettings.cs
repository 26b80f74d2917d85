/*
 * Holds process-wide framework settings as static members, along with air pressure calibration
 * rules and handheld identity. The static constructor loads handheld info with no configuration
 * source, then builds the supported battery list from the serial number found at that time.
 * UpdateHandheldInfo re-reads the factory configuration file and CPU serial and stores a
 * configuration callback. GetHandheldInfo copies the cached identity and calls that callback each
 * time. SupportedBatteries is readonly, so a later UpdateHandheldInfo does not change it.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using TalteVan.Framework.BatteriesData;
using TalteVan.Framework.Data;
using TalteVan.Framework.Handheld;
using TalteVan.Framework.Utilities;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;

namespace TalteVan.Framework
{
    public static class FrameworkSettings
    {
        public const int MaxNumberOfTemplates = 100;
        /// <summary>
        /// Used as the serial number when the factory file is absent or has no SERIALNUMBER line.
        /// </summary>
        public const string MissingHandheldSerialNumberReplacement = "serial_not_set";
        public const double AirPressureChangeSuspiciousMeasurementTrigger = 0.1;

        /// <summary>
        /// Read by HardwareManager.Beep on every call.
        /// </summary>
        public static BeeperUsage BeeperUsage = BeeperUsage.MajorEvents;
        public static GpsMode GpsMode = GpsMode.AlwaysOn;

        public static bool EnableDiagnostics { get; internal set; }
        public static bool RunBoardTestOnClose { get; internal set; }
        public static bool UsePressureSensor { get; set; }
        public static double ProbeOffsetFromWadingRodBottom { get; set; }
        public static TimeSpan AirPressureCalibrationPeriod { get; set; }

        public static PressureReading LastAirPressureReading { get; set; }

        public static double LastAirPressureOrNan
        {
            get
            {
                // Read once into a local, so the null check and the Pressure read use the same
                // reading even if the property is replaced meanwhile.
                var reading = LastAirPressureReading;
                return reading != null ? reading.Pressure : Double.NaN;
            }
        }

        public static readonly ReadOnlyCollection<Battery> SupportedBatteries;

        private static HandheldInfo _handheldInfoCached;
        private static Func<PropertyBag> _getHandheldConfigurationFunc;

        /// <summary>
        /// Fixed choices of 5, 10, 15, 20, 30, 45 and 60 minutes.
        /// </summary>
        public static readonly ReadOnlyCollection<TimeSpan> AirPressureCalibrationPeriodOptions =
            new ReadOnlyCollection<TimeSpan>(new[] { 5, 10, 15, 20, 30, 45, 60 }.Select(m => TimeSpan.FromMinutes(m))
                .ToArray());

        public static bool IsAirPressureCalibrationRequired()
        {
            if (!UsePressureSensor)
            {
                return false;
            }
            // Calibration is due with no reading, when the period has elapsed, or when the reading
            // time lies in the future; e.g. reading at 10:00 UTC with a 15-minute period is due
            // after 10:15.
            return LastAirPressureReading == null ||
                   LastAirPressureReading.Time.Add(AirPressureCalibrationPeriod) < DateTime.UtcNow ||
                   (LastAirPressureReading.Time > DateTime.UtcNow);
        }

        public static bool CanSkipPressureCalibration()
        {
            // Skipping is allowed until 60 minutes past the due time, e.g. 10:00 reading plus 15
            // minutes plus 60 gives 11:15; UsePressureSensor is not checked here.
            return LastAirPressureReading != null &&
                   LastAirPressureReading.Time.Add(AirPressureCalibrationPeriod)
                       .AddMinutes(60) > DateTime.UtcNow;
        }

        static FrameworkSettings()
        {
            // Null makes the configuration callback return null until UpdateHandheldInfo is called
            // with a real one.
            UpdateHandheldInfo(null);
            SupportedBatteries = Batteries.GetSupportedBatteries(_handheldInfoCached.SerialNumber);
        }

        public static void UpdateHandheldInfo(Func<PropertyBag> getHandheldConfigurationFunc)
        {
            // The callback is stored first, so it stays replaced even if parsing below throws and
            // the cached info is left unchanged.
            _getHandheldConfigurationFunc = getHandheldConfigurationFunc ?? (() => null);

            var handheldSerialNumber = MissingHandheldSerialNumberReplacement;
            if (File.Exists(GlobalPaths.FactoryConfigurationSettingsFile))
            {
                using (var sr = new StreamReader(GlobalPaths.FactoryConfigurationSettingsFile))
                {
                    string settingLine;
                    while ((settingLine = sr.ReadLine()) != null)
                    {
                        if (GlobalUtilities.StringIsNullOrWhiteSpace(settingLine))
                        {
                            continue;	//skip blank lines
                        }
                        var separatorPos = settingLine.IndexOf(':');
                        // Rejects a missing colon (-1), a colon as first character, or a colon as
                        // last character; for "A:", length 2, position 1 is above 0, so it throws.
                        if (separatorPos < 1 || separatorPos > settingLine.Length - 2)
                        {
                            throw new IOException("Invalid factory configuration file");
                        }
                        // The name is uppercased, so "SerialNumber" and "SERIALNUMBER" match
                        // alike.
                        var settingName = GlobalUtilities.ToUpperInvariant(settingLine.Substring(0, separatorPos).Trim());
                        var settingValue = settingLine.Substring(separatorPos + 1).Trim();
                        if (GlobalUtilities.StringIsNullOrWhiteSpace(settingName) || GlobalUtilities.StringIsNullOrWhiteSpace(settingValue))
                        {
                            throw new IOException("Invalid factory configuration file");
                        }
                        // Other names are accepted and ignored; if SERIALNUMBER repeats, the last
                        // value wins.
                        switch (settingName)
                        {
                            case "SERIALNUMBER":
                                handheldSerialNumber = settingValue;
                                break;
                        }
                    }
                }
            }

            var handheldBoardsInfo = "n/a";
            var cpuSerial = GlobalHardwareControl.GetCpuSerialNumber();
            // Boards info and software version are fixed values here; only the serial numbers and
            // OS string vary.
            _handheldInfoCached = new HandheldInfo(handheldSerialNumber, cpuSerial, handheldBoardsInfo, "2.0", Environment.OSVersion + "/.NET " + Environment.Version, null);
        }

        public static HandheldInfo GetHandheldInfo()
        {
            // Builds a new instance each call so the configuration part is fetched fresh from the
            // stored callback.
            return new HandheldInfo(_handheldInfoCached.SerialNumber, _handheldInfoCached.CpuSerialNumber,
                _handheldInfoCached.BoardsInfo, _handheldInfoCached.SoftwareVersion, _handheldInfoCached.OperatingSystem,
                _getHandheldConfigurationFunc());
        }
    }
}
