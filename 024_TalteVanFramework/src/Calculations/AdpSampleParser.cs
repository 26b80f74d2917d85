using System;
using System.Collections.ObjectModel;
using System.Linq;
using CALDAREX.Systems.Rs2;
using AdpSample = CALDAREX.Systems.Rs2.AdpSample;
using TalteVan.Framework.Calculations.AdpProfileResolution.Adp;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.HardwareDriver.C4Lib;
using TalteVan.Framework.HardwareDriver.Data;
using TalteVan.Globals;
using TalteVan.Units;

namespace TalteVan.Framework.Calculations
{
    /// <summary>
    /// Provides a portable .NetStandard library implementation that converts
    /// raw C4 ADP (Acoustic Doppler Profiler) samples into processed samples.
    /// </summary>
    public class AdpSampleParser
    {
        #region Members

        private readonly AdpProfileResolution.AdpProfileResolver _profileResolver;
        private readonly int _vbBeamSetId;
        private readonly int[] _btBeamSetIds;
        private readonly double _meanMagneticField;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the session information.
        /// </summary>
        public AdcpSessionInfo SessionInfo { get; }

        #endregion

        #region Constructors

        /// <inheritdoc />
        /// <summary>
        /// Constructs an instance of the ADP sample parser using the session information.
        /// </summary>
        /// <param name="sessionInfo">The session information.</param>
        public AdpSampleParser(AdcpSessionInfo sessionInfo)
        {
            SessionInfo = sessionInfo;
            _profileResolver = new AdpProfileResolution.AdpProfileResolver(SessionInfo);
            _vbBeamSetId = SessionInfo
                .RawData
                .GetPropertyBag("SensorConfiguration")
                .GetPropertyBag("Cfg")
                .GetPropertyBag("vbCfg")
                .GetInt("beamSetId");
            // Two bottom-track configurations are read, keyed "0" and "1" with invariant
            // formatting, to match the bt_0 and bt_1 records.
            _btBeamSetIds = Enumerable
                .Range(0, 2)
                .Select(ix => SessionInfo
                    .RawData
                    .GetPropertyBag("SensorConfiguration")
                    .GetPropertyBag("Cfg")
                    .GetPropertyBag("btCfg")
                    .GetPropertyBag(ix.ToString(System.Globalization.NumberFormatInfo.InvariantInfo))
                    .GetInt("beamSetId"))
                .ToArray();
            // A missing CompassCalInfo bag gives NaN, which then carries through into every
            // magnetic field error.
            _meanMagneticField = SessionInfo
                .RawData
                .GetPropertyBag("SensorConfiguration")
                .GetPropertyBag("CompassCalInfo", null)
                ?.GetDouble("meanMagneticField") ?? double.NaN;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Processes the C4 ADP sample.  This is the main sample processing step when using a C4 processor.
        /// </summary>
        /// <param name="c4AdpSample">The raw C4 sample.</param>
        /// <param name="previousProcessedSample">The previous processed sample, or null if there was no previous sample.</param>
        /// <param name="stationaryProfileTypeLock">The stationary profile type lock.</param>
        /// <returns>The processed ADP sample.</returns>
        // ReSharper disable once UnusedMember.Global
        public RiverSample ProcessAdpSample(AdpSample c4AdpSample, RiverSample previousProcessedSample, ProfileType stationaryProfileTypeLock)
        {
            // Parse the C4 profiles to get the BT and/or BL profiles.
            _profileResolver.ResolveProfile(AdpSampleProfilesParser.ParseSample(c4AdpSample), out AdpData profData, out var beamProfiles, stationaryProfileTypeLock);
            // Parse other statistics and create a data structure to hold them.
            var btData = CreateBottomTrackDataFromC4BottomTrack(c4AdpSample);
            var sensorData = CreateSensorDataFromC4Sensors(c4AdpSample.sensors);
            var compassData = CreateCompassDataFromC4Compass(c4AdpSample.compass, sensorData);
            var vbData = CreateVerticalBeamDataFromC4VerticalBeam(c4AdpSample.vb, c4AdpSample.vbProfile);
            // Create a GPS data objects.
            var rawGps = RawGpsDataFromAdvSampleGenerator.GenerateRawGpsData(c4AdpSample);
            CreateGpsDataStructuresFromC4Sample(c4AdpSample, previousProcessedSample, out var gpsSum, out var gga, out var vtg, out var gpsCombinedDataRecords);
            // Correct the vertical beam and bottom track ranges for pitch and roll.
            _profileResolver.ComputePitchRollCorrectedRanges(compassData.Pitch, compassData.Roll, vbData.Range, btData.Range, out var vbRange, out var corRange);
            // The range standard deviation is scaled by the same ratio as the corrected range. The
            // raw standard deviation here is the NaN set at creation, so the result stays NaN; a
            // zero raw range would also give NaN or infinity.
            vbData = new VbData(vbData.PingCount, vbData.GoodPingCount, vbData.BeamSetId, vbRange, vbData.RangeStdDev * vbRange / vbData.Range, vbData.Contrast, vbData.Strength);
            btData = new BtData(btData.PingCount, btData.GoodPingCount, btData.BeamSetId, new ReadOnlyCollection<double>((corRange)), btData.Velocity, btData.VelocityStdDev, btData.Contrast, btData.Strength, btData.RecoveredFraction, btData.PingType);
            // Create the final sample structure to hold all of the data.
            return new RiverSample(
                (int)c4AdpSample.sampleNumber,
                DateTime.SpecifyKind(c4AdpSample.sampleTime, DateTimeKind.Utc),
                DateTime.SpecifyKind(c4AdpSample.actualTime, DateTimeKind.Utc),
                profData,
                btData,
                gpsSum,
                gga,
                vtg,
                sensorData,
                vbData,
                compassData,
                null,
                beamProfiles,
                new ReadOnlyCollection<GpsCombinedDataRecord>(gpsCombinedDataRecords),
                rawGps);
        }

        #endregion

        #region Private Methods

        #region Create structures from C4.

        /// <summary>
        /// Generates a SensorData structure from a C4 sample.
        /// </summary>
        /// <param name="c4Sensors">The C4 Sensors record.</param>
        private static SensorData CreateSensorDataFromC4Sensors(AdpSample.Sensors c4Sensors)
        {
            // Use dry sensors temperature
            double temperatureInDegC = MeasurementTypeImplementations.TemperatureMeasurementType.CelsiusUnit.ConvertToBaseUnit(Math.Round(c4Sensors.temperature_C, 4));
            // Inputs are rounded, to 4 places for temperature and 3 elsewhere, before being
            // converted to base units.
            double salinityInPsu = MeasurementTypeImplementations.SalinityMeasurementType.PracticalSalinityScaleUnit.ConvertToBaseUnit(Math.Round(c4Sensors.salinity_ppt, 3));
            double speedOfSoundInMPerS = MeasurementTypeImplementations.SpeedMeasurementType.MetersPerSecondUnit.ConvertToBaseUnit(Math.Round(c4Sensors.soundSpeed_mps, 3));
            double batteryVoltageInVolt = MeasurementTypeImplementations.VoltageMeasurementType.VoltUnit.ConvertToBaseUnit(Math.Round(c4Sensors.battery_V, 3));
            return new SensorData(temperatureInDegC, salinityInPsu, batteryVoltageInVolt, speedOfSoundInMPerS);
        }

        /// <summary>
        /// Generates a Compass data structure from the C4 compass data structure.
        /// Requires the parsed sensor data to determine the best temperature to use
        /// in computing the magnetic field.
        /// </summary>
        /// <param name="c4Compass">The C4 sample.</param>
        /// <param name="parsedSensorData">The parsed sensor data structure.</param>
        private CompassData CreateCompassDataFromC4Compass(AdpSample.Compass c4Compass, SensorData parsedSensorData)
        {
            return new CompassData(
                MeasurementTypeImplementations.AngleMeasurementType.DegreeUnit.ConvertToBaseUnit(Math.Round(c4Compass.heading_deg, 3)),  // Heading
                MeasurementTypeImplementations.AngleMeasurementType.DegreeUnit.ConvertToBaseUnit(Math.Round(c4Compass.pitch_deg, 3)),  // Pitch
                MeasurementTypeImplementations.AngleMeasurementType.DegreeUnit.ConvertToBaseUnit(Math.Round(c4Compass.roll_deg, 3)),  // Roll
                0, // Heading standard deviation (not used)
                0, // Pitch standard deviation (not used)
                0, // Roll standard deviation (not used)
                Math.Abs(c4Compass.magM - _meanMagneticField) / _meanMagneticField,  // Magnetic field error
                parsedSensorData.Temperature,  // Temperature
                new XyzData(c4Compass.rawAcc.Select(C4Helper.ShortWithBadDataToDouble).ToArray()),  // Raw acceleration
                new XyzData(c4Compass.rawMag.Select(C4Helper.ShortWithBadDataToDouble).ToArray()),  // Raw magnetometer
                c4Compass.magM);  // Magnetic field strength
        }

        /// <summary>
        /// Generates a vertical beam data structure from the C4 sample.
        /// </summary>
        /// <param name="c4VerticalBeam">The C4 vertical beam.</param>
        /// <param name="c4VerticalBeamCells">The C4 vertical beam cells.</param>
        private VbData CreateVerticalBeamDataFromC4VerticalBeam(AdpSample.VB c4VerticalBeam, AdpSample.VbProfile[] c4VerticalBeamCells)
        {
            // Convert the C4 data to our data structure format
            return new VbData(
                (int)c4VerticalBeam.pings,
                (int)c4VerticalBeam.goodPings,
                _vbBeamSetId,
                MeasurementTypeImplementations.LengthMeasurementType.MeterUnit.ConvertToBaseUnit(c4VerticalBeam.range_m.ToCleanDouble()),
                double.NaN,
                MeasurementTypeImplementations.SnrMeasurementType.DecibelUnit.ConvertToBaseUnit(Math.Round(c4VerticalBeam.contrast_dB, 3)),
                MeasurementTypeImplementations.SnrMeasurementType.DecibelUnit.ConvertToBaseUnit(Math.Round(c4VerticalBeam.strength_dB, 3)));
        }

        /// <summary>
        /// Generates a BT data structure from the C4 BT record.
        /// </summary>
        /// <param name="adpSample">The C4 sample.</param>
        private BtData CreateBottomTrackDataFromC4BottomTrack(AdpSample adpSample)
        {
            var btList = new[] { adpSample.bt_0, adpSample.bt_1 };
            var goodPings = btList
                .Select(bt => bt.goodPings.Select(v => (int)v).ToArray())
                .ToArray()
                .Select(gp =>
                {
                    if (gp.Length == 4)
                    {
                        // With four beams the good-ping count is the second-lowest beam value.
                        // Example: counts {10, 3, 8, 9} sort to {3, 8, 9, 10}, giving 8, so one
                        // weak beam does not set the count. Any other beam count gives 0.
                        return gp.OrderBy(v => v).Skip(1).First();
                    }
                    return 0;
                })
                .ToArray();
            // Only the first bottom-track record is reported. Good pings are still computed for
            // both, and the beam-set id comes from the matching configuration index.
            const int btIndex = 0;
            var bt = btList[btIndex];
            return new BtData(
                (int)bt.pings,
                goodPings[btIndex],
                _btBeamSetIds[btIndex],
                new ReadOnlyCollection<double>(MeasurementTypeImplementations.LengthMeasurementType.MeterUnit.ConvertToBaseUnit(bt.range_m.ToCleanDouble())),
                new ReadOnlyCollection<double>(MeasurementTypeImplementations.SpeedMeasurementType.MetersPerSecondUnit.ConvertToBaseUnit(bt.vel_mps.ToCleanDouble())),
                new ReadOnlyCollection<double>(MeasurementTypeImplementations.SpeedMeasurementType.MetersPerSecondUnit.ConvertToBaseUnit(bt.velStd_mps.ToCleanDouble())),
                new ReadOnlyCollection<double>(MeasurementTypeImplementations.SnrMeasurementType.DecibelUnit.ConvertToBaseUnit(bt.contrast_dB.Select(v => Math.Round(v,3)).ToArray())),
                new ReadOnlyCollection<double>(MeasurementTypeImplementations.SnrMeasurementType.DecibelUnit.ConvertToBaseUnit(bt.strength_dB.Select(v => Math.Round(v,3)).ToArray())),
                new ReadOnlyCollection<double>(MeasurementTypeImplementations.FractionMeasurementType.PercentUnit.ConvertToBaseUnit(bt.recoveredWidth_pct.Select(v => Math.Round(v,2)).ToArray())),
                (BtPingType)bt.quality);
        }

        /// <inheritdoc />
        /// <summary>
        /// TalteVan provides a specialized GPS quality value that can be used to create the GGA quality value.
        /// </summary>
        /// <remarks>
        /// The TalteVan ADP device provides a GPS quality value in the ADP packets.  This value is the FAA
        /// quality value that is supported by the VTG NMEA messages.  ADPs do not provide a native GGA quality
        /// value, but can combine the native ADP GPS quality value and the GPS position measurement age
        /// to generate a replacement for the native GGA quality value.
        /// </remarks>
        /// <param name="c4Sample">The input C4 sample record.</param>
        /// <param name="gpsRecord">The individual GPS record that has the native TalteVan GPS quality value.</param>
        /// <returns>GPS quality to help generate as proxy for a legacy NMEA GGA value.</returns>
        public static int GetGgaQualityFromTalteVanGpsQuality(AdpSample c4Sample, AdpSample.GpsRecord gpsRecord)
        {
            // A fix without both coordinates reports GGA quality 0, whatever the device quality
            // is.
            if (double.IsNaN(gpsRecord.latitude_deg) || double.IsNaN(gpsRecord.longtitude_deg))
            {
                return 0;
            }
            return c4Sample.gps.quality;
        }

        /// <inheritdoc />
        /// <summary>
        /// TalteVan provides a specialized GPS quality value that can be used to create the VTG FAA mode.
        /// </summary>
        /// <remarks>
        /// The TalteVan ADP device provides a GPS quality value in the ADP packets.  This value is the FAA
        /// quality value that is supported by the VTG NMEA messages.
        /// </remarks>
        /// <param name="c4Sample">The input C4 sample record.</param>
        /// <param name="gpsRecord">The individual GPS record that has the native TalteVan GPS quality value.</param>
        /// <returns>FAA mode to help generate as proxy for a legacy NMEA VTG value.</returns>
        public static char GetVtgFaaModeFromTalteVanGpsQuality(AdpSample c4Sample, AdpSample.GpsRecord gpsRecord)
        {
            // Missing north or east velocity gives mode 'N' before the device quality is checked.
            if (gpsRecord.velocityNed_mps == null || double.IsNaN(gpsRecord.velocityNed_mps[0]) || double.IsNaN(gpsRecord.velocityNed_mps[1]))
            {
                return 'N'; // Too much error or no data
            }
            switch (c4Sample.gps.quality)
            {
                case 1:
                    return 'A';
                case 2:
                case 3:
                case 4:
                case 5:
                    return 'D'; // Differential mode
                case 6:
                case 8:
                    return 'E'; // Estimate float or simulate mode
                default:
                    return 'N';
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Computes the course over ground.
        /// </summary>
        /// <param name="gpsRecord">The input GPS record from which to compute the course.</param>
        /// <returns>The course over ground W.r.t True North.</returns>
        public static double GetVtgCourseOverGroundTrueNorth(AdpSample.GpsRecord gpsRecord)
        {
            // A record with no velocity vector yields course 0. This cannot be told apart from a
            // true northward course.
            if (gpsRecord.velocityNed_mps == null)
            {
                return 0;
            }
            // When both horizontal components are within 1e-6 of zero the direction is undefined,
            // so 0 is returned rather than whatever Atan2 gives for near-zero input.
            if (Math.Abs(gpsRecord.velocityNed_mps[0]) < 1e-6 && Math.Abs(gpsRecord.velocityNed_mps[1]) < 1e-6)
            {
                return 0;
            }
            const double radToDeg = 57.29577951308232d;
            // Atan2 takes north first and east second here, so the result is a math angle measured
            // from east; subtracting it from 90 turns it into a compass bearing. Example: north 1,
            // east 0 gives 90 - 0 = 90? No: Atan2(1, 0) is 90 degrees, so the bearing is 0 (due
            // north). East 1, north 0 gives 90 - 0 = 90 (due east). Values can fall below zero,
            // e.g. west gives -90, and are not wrapped into 0..360.
            return 90 - radToDeg * Math.Atan2(gpsRecord.velocityNed_mps[0], gpsRecord.velocityNed_mps[1]);
        }

        /// <inheritdoc />
        /// <summary>
        /// Computes the course over ground speed.
        /// </summary>
        /// <param name="gpsRecord">The input GPS record from which to compute the course.</param>
        /// <returns>The speed over ground.</returns>
        public static double GetVtgSpeed(AdpSample.GpsRecord gpsRecord)
        {
            if (gpsRecord.velocityNed_mps == null)
            {
                return 0;
            }
            return MeasurementTypeImplementations.SpeedMeasurementType.MetersPerSecondUnit.ConvertToBaseUnit(Math.Sqrt(GlobalUtilities.Pow2(gpsRecord.velocityNed_mps[0]) + GlobalUtilities.Pow2(gpsRecord.velocityNed_mps[1])));
        }

        /// <summary>
        /// Generates a set of structures to hold the GPS summary and records from the input C4 sample.
        /// </summary>
        /// <param name="c4Sample">The input C4 sample (native ADP internal format).</param>
        /// <param name="previousProcessedSample">The processed sample from the previous interval.</param>
        /// <param name="gpsSampleSummary">The GPS sample summary data.</param>
        /// <param name="ggaData">The GGA NMEA-equivalent data.</param>
        /// <param name="vtgData">The VTG NMEA-equivalent data.</param>
        /// <param name="gpsCombinedDataRecords">The gps combined data records.</param>
        private void CreateGpsDataStructuresFromC4Sample(AdpSample c4Sample, RiverSample previousProcessedSample, out GpsSampleSummary gpsSampleSummary, out GgaData ggaData, out VtgData vtgData, out GpsCombinedDataRecord[] gpsCombinedDataRecords)
        {
            gpsCombinedDataRecords = c4Sample.gpsRecord.Select(r => new GpsCombinedDataRecord(
                TimeSpan.Zero,
                r.utcTime.TimeOfDay,
                r.latitude_deg,
                r.longtitude_deg,
                GetGgaQualityFromTalteVanGpsQuality(c4Sample, r),
                r.heightMsl_m,
                TimeSpan.Zero,
                GetVtgCourseOverGroundTrueNorth(r),
                double.NaN,
                GetVtgSpeed(r),
                GetVtgFaaModeFromTalteVanGpsQuality(c4Sample, r),
                r.heading_deg)).ToArray();
            var lastGps = c4Sample.gpsRecord.LastOrDefault();
            var lastGpsRecord = gpsCombinedDataRecords.LastOrDefault();
            // With no GPS records, or quality 0, every GPS output is filled with NaN, zero and 'N'
            // placeholders instead of stale values. lastGps is only dereferenced past this point.
            if (lastGpsRecord == null || gpsCombinedDataRecords.Length == 0 || c4Sample.gps.quality == 0)
            {
                gpsSampleSummary = new GpsSampleSummary(
                    TimeSpan.Zero,
                    TimeSpan.Zero,
                    TimeSpan.Zero,
                    TimeSpan.Zero,
                    double.NaN,
                    double.NaN,
                    double.NaN,
                    double.NaN,
                    0,
                    double.NaN,
                    double.NaN);
                ggaData = new GgaData(
                    TimeSpan.Zero,
                    TimeSpan.Zero,
                    double.NaN,
                    double.NaN,
                    0,
                    0,
                    double.NaN,
                    double.NaN,
                    double.NaN,
                    TimeSpan.Zero,
                    0);
                vtgData = new VtgData(
                    TimeSpan.Zero,
                    double.NaN,
                    double.NaN,
                    double.NaN,
                    'N');
                return;
            }
            // The start fields carry over the previous sample's end values, so successive samples
            // chain end to start. The first sample has no predecessor and gets zero times and NaN
            // positions.
            gpsSampleSummary = new GpsSampleSummary(
                previousProcessedSample?.Gps.EndDeviceTime ?? TimeSpan.Zero,
                previousProcessedSample?.Gps.EndSatelliteTime ?? TimeSpan.Zero,
                TimeSpan.Zero,
                lastGpsRecord.GgaSatelliteTime,
                previousProcessedSample?.Gps.EndLatitude ?? double.NaN,
                previousProcessedSample?.Gps.EndLongitude ?? double.NaN,
                lastGpsRecord.GgaLatitude,
                lastGpsRecord.GgaLongitude,
                (int)c4Sample.gps.sateliteCount,
                double.NaN,
                lastGpsRecord.HdtHeading);
            ggaData = new GgaData(
                gpsSampleSummary.EndDeviceTime,
                gpsSampleSummary.EndSatelliteTime,
                gpsSampleSummary.EndLatitude,
                gpsSampleSummary.EndLongitude,
                lastGpsRecord.GgaFixQuality,
                gpsSampleSummary.GsvSatellitesInView,
                c4Sample.gps.hdop_DOP,
                lastGpsRecord.GgaAltitude,
                lastGps.heightEllipsoid_m - lastGpsRecord.GgaAltitude,
                TimeSpan.FromSeconds(c4Sample.gps.diffAge_s.ReplaceNaN((float)9999.0)),
                (int)c4Sample.gps.diffStationId);
            vtgData = new VtgData(
                TimeSpan.Zero,
                lastGpsRecord.VtgTmgTrue,
                lastGpsRecord.VtgTmgMag,
                lastGpsRecord.VtgSpeed,
                lastGpsRecord.VtgFaaMode);
        }

        #endregion

        #endregion
    }
}
