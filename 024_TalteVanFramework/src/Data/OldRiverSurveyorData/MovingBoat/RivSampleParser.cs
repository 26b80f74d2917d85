/*
 * Builds RivSample records from tables of instrument rows, where each table's structure carries a
 * section code (Sin) and an ordered field list. ParseTabledProcessedItem maps each field by its
 * position to the section's enum, converts the value and stores it in the RivSample at the current
 * index. A sample-header row adds a new RivSample. Its bursts are parsed recursively into that
 * same record, after per-burst arrays are sized and their row counters reset, and the index
 * advances after the row's last burst. Dates are read as local time and stored as UTC, GPS times
 * become milliseconds, and GetSamples returns the collected list.
 */
using CALDAREX.Ydf;
using CALDAREX.Peldetro;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalteVan.Framework.Data.OldRiverSurveyorData.MovingBoat
{
    /// <summary>
    /// A stateful parser: the sample list and the four cursors below persist across calls,
    /// including the recursive calls made for bursts, so one instance collects the records of a
    /// single run of tables. The first table parsed must have the sample-header Sin. Stored values
    /// go into _samples[_sampleCount], and while the list is still empty that index throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public class RivSampleParser
    {
        /// <summary>
        /// Index into _samples of the record that section values currently go to. It rises by one
        /// only after the last burst of a row has been handled. Worked sequence: it starts at 0,
        /// the first header row's Add makes Count 1, its bursts fill [0], and the increment gives
        /// 1, so the next Add (Count 2) lines up with [1]. Where a header row carries no bursts,
        /// the index stays put and values from the next row go to the same index.
        /// </summary>
        private int _sampleCount;
        /// <summary>
        /// Row position inside the current RivSample's survey array. The parent level resets it to
        /// zero when it allocates that array for a survey burst. Each survey row handled by the
        /// recursive call raises it by one after its fields are stored, so the n-th survey row
        /// fills survey[n]. Example: a survey burst of three rows sizes the array to 3, fills
        /// indices 0, 1 and 2, and leaves the counter at 3.
        /// </summary>
        private int _surveySampleCount;
        /// <summary>
        /// Same role as _surveySampleCount, but for the edgeStatistics array. It is reset to zero
        /// when an edge-statistics burst sizes the array and raised after each edge-statistics row.
        /// </summary>
        private int _edgeStatisticsSampleCount;
        /// <summary>
        /// Same role for the gpsNav array. It is not assigned in the constructor and starts at the
        /// int default of zero. The allocation step for a GPS-navigation burst resets it before any
        /// row of that burst is written.
        /// </summary>
        private int _gpsNavSampleCount;
        /// <summary>
        /// Reference time for TimeStampToTimeMs. GPS system stamps are stored as unsigned
        /// millisecond distances from this moment, so every stamp of a run is measured against the
        /// same origin.
        /// </summary>
        private readonly DateTime _startTime;
        /// <summary>
        /// Collected records, one appended per sample-header row. GetSamples hands out this very
        /// list object.
        /// </summary>
        private readonly List<RivSample> _samples = new List<RivSample>();

        /// <summary>
        /// Stores the reference time and zeroes three counters. _gpsNavSampleCount is left to its
        /// field default, which is also zero.
        /// </summary>
        public RivSampleParser(DateTime startTime)
        {
            _sampleCount = 0;
            _surveySampleCount = 0;
            _edgeStatisticsSampleCount = 0;
            _startTime = startTime;
        }

        /// <summary>
        /// Section codes compared against the Sin of a table's structure and of each burst. Members
        /// are listed out of numeric order, and only their numeric values matter. A Sin that
        /// matches no member falls to the default branches, where its values are read but not
        /// stored. RiverSampleSin starts a new RivSample. RiverSurveySin, RiverEdgeStatisticsSin
        /// and RiverGpsNavSin fill per-row arrays with their own counters, and RiverProfileCellsSin
        /// fills the beam-by-cell profile arrays.
        /// </summary>
        private enum RiverSin
        {
            RiverSampleSin = 0x82,
            RiverSystemSin = 0x83,
            RiverSurveySin = 0x85,
            RiverSummarySin = 0x84,
            RiverSystemStatusSin = 0x8f,
            RiverEdgeStatisticsSin = 0x90,
            RiverScreenSin = 0x93,
            RiverProfileScreenSin = 0x96,
            RiverUserSetupSin = 0x86,
            RiverExtrapolationSin = 0x95,
            RiverProfileSin = 0x87,
            RiverProfileCellsSin = 0x92,
            RiverBottomTrackSin = 0x88,
            RiverGpsSin = 0x8d,
            RiverGpsNavSin = 0x94,
            RiverSensorsSin = 0x89,
            RiverDepthSounderSin = 0x8b,
            RiverCompassSin = 0xa2,
            RiverPcmStatsSin = 0xa3,
        }

        /// <summary>
        /// Field positions within a sample-header structure. Positions 0 to 5 are stored from
        /// single-value fields. Status is stored only when it arrives as an array, and it then
        /// becomes a sbyte array of that length. The cast from the running field counter relies on
        /// these values matching the order of structure.Fields exactly, so inserting a member
        /// shifts every later mapping.
        /// </summary>
        private enum RiverSampleHeader
        {
            SampleNumber = 0,
            SampleTime = 1,
            ActualSampleTime = 2,
            AdpSampleNumber = 3,
            Process = 4,
            Step = 5,
            Status = 6,
        }

        /// <summary>
        /// Field positions within a system structure. SerialNumber, Frequency, InstrumentMatrix,
        /// EarthMatrix and RssiRef are stored only from array fields. The other eight members are
        /// stored only from single-value fields, each as a byte. Each enum value must equal the
        /// field's index in structure.Fields.
        /// </summary>
        private enum RiverSystem
        {
            SerialNumber = 0,
            FirmwareVersion = 1,
            FirmwareRevision = 2,
            NxdcrConfigs = 3,
            CompassRevision = 4,
            Frequency = 5,
            InstrumentMatrix = 6,
            EarthMatrix = 7,
            RssiRef = 8,
            EnableSmartPulse = 9,
            EnableStatMethod = 10,
            EnableRawOutputVel = 11,
            EnableExtHeading = 12,
        }

        /// <summary>
        /// Field positions within one survey row. The four rotated velocities,
        /// MeanFlowVelocityInMs, StartPosition and EndPosition arrive as arrays, and only their
        /// first two elements are filled. The other members are single values: latitudes and
        /// longitudes as double, the rest as float. Each row fills survey[_surveySampleCount] of
        /// the current record.
        /// </summary>
        private enum RiverSurvey
        {
            AreaInM3 = 0,
            TopInCms = 1,
            MidInCms = 2,
            BotInCms = 3,
            TotalInCms = 4,
            LeftInCms = 5,
            RightInCms = 6,
            RotatedMeanVelocityInMs = 7,
            RotatedTopVelocityInMs = 8,
            RotatedMidVelocityInMs = 9,
            RotatedBotVelocityInMs = 10,
            BoatSpeedInMs = 11,
            WaterSpeedInMs = 12,
            MeanFlowVelocityInMs = 13,
            MeanFlowAngleInDeg = 14,
            StartTrackDistInM = 15,
            EndTrackDistInM = 16,
            TrackDmgInM = 17,
            StartPosition = 18,
            EndPosition = 19,
            StartLatitude = 20,
            StartLongitude = 21,
            EndLatitude = 22,
            EndLongitude = 23,
            StartTrackDmgInM = 24,
        }

        /// <summary>
        /// Single member: the water depth at position 0 of a summary structure, stored as a float.
        /// </summary>
        private enum RiverSummary
        {
            WaterDepthInM = 0,
        }

        /// <summary>
        /// Field positions within a system-status structure, all stored from single values. The
        /// battery voltage is a float, most status codes are unsigned bytes, and LastGoodCellIndex
        /// is read as a signed byte.
        /// </summary>
        private enum RiverSystemStatus
        {
            BatteryVoltage = 0,
            WirelessConState = 1,
            BtStatus = 2,
            DepthStatus = 3,
            GpsGgaStatus = 4,
            GpsVtgStatus = 5,
            SystemStatus = 6,
            GoodCells = 7,
            LastGoodCellIndex = 8,
        }

        /// <summary>
        /// Field positions within one edge-statistics row. The sample number and the position and
        /// extent members are ints, and BtPg through Spare are bytes. Each row writes at
        /// edgeStatistics[_edgeStatisticsSampleCount], in the array that the parent's burst step
        /// allocates.
        /// </summary>
        private enum RiverEdgeStatistics
        {
            SampleNumber = 0,
            NavEastInMm = 1,
            NavNorthInMm = 2,
            NavUpInMm = 3,
            NavMaxEastInMm = 4,
            NavMaxNorthInMm = 5,
            NavMaxUpInMm = 6,
            NavMinEastInMm = 7,
            NavMinNorthInMm = 8,
            NavMinUpInMm = 9,
            BtPg = 10,
            VbPg = 11,
            TwoCellPg = 12,
            Spare = 13,
        }

        /// <summary>
        /// Field positions within a screen structure. All four members are stored as ushort single
        /// values.
        /// </summary>
        private enum RiverScreen
        {
            VertBeam = 0,
            BtDepth = 1,
            BtVel = 2,
            Hpr = 3,
        }

        /// <summary>
        /// Only member: the velocity mask, stored only when it arrives as an array, one byte per
        /// element.
        /// </summary>
        private enum RiverProfileScreen
        {
            VelocityMask = 0,
        }

        /// <summary>
        /// Field positions within a user-setup structure, 64 in order. Some neighbouring pairs may
        /// arrive merged into one two-element array field: EdgeProfiles1 with ShowEdgeDialog1,
        /// EdgeProfiles2 with ShowEdgeDialog2, and CompassCalDuration with CompassCalSpare2. When
        /// that happens the parser advances the counter one extra step, so later fields still meet
        /// their enum value. The spare members and SystemTestNoiseLevel store nothing.
        /// </summary>
        private enum RiverUserSetup
        {
            AvgInterval = 0,
            SamplesPerBurst = 1,
            CoordinateSystem = 2,
            VelocityReference = 3,
            TrackReference = 4,
            DepthReference = 5,
            TransectAzimuthInDeg = 6,
            UserSalinityInPpt = 7,
            MagneticDeclinationInDeg = 8,
            DistanceToBank1 = 9,
            EstimatedQ1 = 10,
            Method1 = 11,
            EdgeProfiles1 = 12,
            ShowEdgeDialog1 = 13,
            DistanceToBank2 = 14,
            EstimatedQ2 = 15,
            Method2 = 16,
            EdgeProfiles2 = 17,
            ShowEdgeDialog2 = 18,
            StartEdge = 19,
            ScreeningDistanceInMm = 20,
            RatedDischargeInCms = 21,
            DisableAutoVelocity = 22,
            Spare1 = 23,
            UserTemperatureInC = 24,
            FixedSoundSpeed = 25,
            UseMeasuredTemperature = 26,
            UseFixedSoundSpeed = 27,
            UseCompositeTracks = 28,
            ColorCodeStatus = 29,
            CompassCalH = 30,
            CompassCalV = 31,
            CompassCalQ = 32,
            CompassCalType = 33,
            CompassCalDuration = 34,
            CompassCalSpare2 = 35,
            CompassCalM = 36,
            CompassCalTime = 37,
            SystemTestBattery = 38,
            SystemTestDigital = 39,
            SystemTestCompass = 40,
            SystemTestTemperatureSensor = 41,
            SystemTestBtLink = 42,
            SystemTestBtRssi = 43,
            SystemTestNoiseLevel = 44,
            SystemTestSpare = 45,
            SystemTestTime = 46,
            SetTimeStatus = 47,
            SetTimeSpare = 48,
            SetTimePreviousTime = 49,
            SetTimeNewTime = 50,
            Spare = 51,
            HeadingCorrectionInDeg = 52,
            GpsApplication = 53,
            GpsConnectedStatus = 54,
            MeasurementMethodStatus = 55,
            EnableSnrSwitching = 56,
            HdtHeadingCorrection = 57,
            OffsetXinM = 58,
            OffsetYinM = 59,
            StartGaugeHeightInM = 60,
            EndGaugeHeightInM = 61,
            StartGaugeHeightObservationTime = 62,
            EndGaugeHeightObservationTime = 63,
        }

        /// <summary>
        /// Field positions within an extrapolation-setup structure. PercentageTop with SpareTop,
        /// and PercentageBottom with SpareBottom, may arrive merged as one two-element array. In
        /// that case the counter skips the spare position. Spare stores nothing in either form.
        /// </summary>
        private enum RiverExtrapolationSetup
        {
            FitTypeTop = 0,
            EntireProfileTop = 1,
            PercentageTop = 2,
            SpareTop = 3,
            ExponentTop = 4,
            CellsTop = 5,
            FitTypeBottom = 6,
            EntireProfileBottom = 7,
            PercentageBottom = 8,
            SpareBottom = 9,
            ExponentBottom = 10,
            CellsBottom = 11,
            DiscardType = 12,
            Spare = 13,
            DiscardCells = 14,
            DiscardPercent = 15,
        }

        /// <summary>
        /// Field positions within a profile-header structure, all stored from single values. The
        /// per-cell beam data is not stored here; it comes from separate profile-cell bursts laid
        /// out by RiverAdpProfileCells.
        /// </summary>
        private enum RiverAdpProfile
        {
            Beams = 0,
            TransducerType = 1,
            CoordSystem = 2,
            Cells = 3,
            TransducerDepthInMm = 4,
            Pings = 5,
            TransmitLengthInMm = 6,
            BlankDistanceInMm = 7,
            CellSizeInMm = 8,
            VelUnits = 9,
            AmpUnits = 10,
            CellStartInMm = 11,
            AmbiguityVelocityInMs = 12,
            VelocityProfileType = 13,
            AmbiguityResolutionType = 14,
            AmbiguityResolutionBeamSetId = 15,
            Spare = 16,
        }

        /// <summary>
        /// Field positions within one profile-cell row. Each row is one cell, and each field is an
        /// array with one element per beam. The burst step sizes vel, velStd, velCorrelation and
        /// amp as four beams by burst.SampleCount cells. The recursive call then writes element e
        /// of row ix to [e][ix]. A single-value field in this section is read and dropped.
        /// </summary>
        private enum RiverAdpProfileCells
        {
            Vel = 0,
            VelStd = 1,
            VelCorrelation = 2,
            Amp = 3,
        }

        /// <summary>
        /// Field positions within a bottom-track structure. Beams through AmpUnits, plus Range, are
        /// single values. BeamRange, RangeStd, Vel, VelStd, Contrast, Strength and Recovered are
        /// arrays, and each is stored with the field's element count as its length.
        /// </summary>
        private enum RiverAdpBtrack
        {
            Beams = 0,
            TransducerType = 1,
            Pings = 2,
            GoodPings = 3,
            CoordSystem = 4,
            RangeUnits = 5,
            VelUnits = 6,
            AmpUnits = 7,
            BeamRange = 8,
            RangeStd = 9,
            Vel = 10,
            VelStd = 11,
            Contrast = 12,
            Strength = 13,
            Recovered = 14,
            Range = 15,
        }

        /// <summary>
        /// Field positions within a GPS structure, 40 in all, stored only from single-value fields.
        /// The four system time stamps become millisecond distances from the start time. The UTC
        /// clock fields are converted from hhmmss.ss form into milliseconds of the day. UtcDiffTime
        /// is copied unchanged as a double.
        /// </summary>
        private enum RiverGps
        {
            GgaValid = 0,
            GgaSystemTimeStamp = 1,
            GgaUtcTimeOfDay = 2,
            GgaLatitude = 3,
            GgaNs = 4,
            GgaLongtitude = 5,
            GgaEw = 6,
            GgaFixQuality = 7,
            GgaSateliteCount = 8,
            GgaHorizDilution = 9,
            GgaAltitude = 10,
            GgaAltUnit = 11,
            GgaHeightOfGeoid = 12,
            GgaHeightUnit = 13,
            GgaDiffAge = 14,
            GgaDiffStationId = 15,
            VtgValid = 16,
            VtgSystemTimeStamp = 17,
            VtgTrackMadeGoodA = 18,
            VtgTmgRefA = 19,
            VtgTrackMadeGoodB = 20,
            VtgTmgRefB = 21,
            VtgSpeedOverGroundA = 22,
            VtgSogUnitsA = 23,
            VtgSpeedOverGroundB = 24,
            VtgSogUnitsB = 25,
            VtgActiveModeInd = 26,
            SystemTimeStampStart = 27,
            UtcStart = 28,
            LatitudeStart = 29,
            LongitudeStart = 30,
            SystemTimeStampEnd = 31,
            UtcEnd = 32,
            LatitudeEnd = 33,
            LongitudeEnd = 34,
            GsvSatellitesInView = 35,
            RmcMagneticVarianceDegrees = 36,
            UtcStartInDouble = 37,
            UtcEndInDouble = 38,
            UtcDiffTime = 39,
        }

        /// <summary>
        /// Field positions within one GPS-navigation row, written to gpsNav[_gpsNavSampleCount].
        /// Both time stamps go through TimeStampToTimeMs. GgaUtcTime goes through
        /// UtcTimeHhmmsStoTimeMs and is kept as a double.
        /// </summary>
        private enum RiverGpsNav
        {
            VtgTimeStamp = 0,
            VtgTmgTrue = 1,
            VtgTmgMag = 2,
            VtgSogMps = 3,
            VtgMode = 4,
            GgaTimeStamp = 5,
            GgaLatitude = 6,
            GgaLongitude = 7,
            GgaQuality = 8,
            GgaAltitude = 9,
            GgaUtcTime = 10,
        }

        /// <summary>
        /// Field positions within a sensors structure. BeamNoiseLevelInCounts ends up as a short
        /// array in both forms: one element when it arrives as a single value, or the field's
        /// element count when it arrives as an array.
        /// </summary>
        private enum RiverAdpSensors
        {
            TemperatureInDeg = 0,
            SalinityInPpt = 1,
            HeadingInDeg = 2,
            PitchInDeg = 3,
            RollInDeg = 4,
            BeamNoiseLevelInCounts = 5,
            SoundSpeedInMms = 6,
            PressureInMm = 7,
            TempSamples = 8,
            PressSamples = 9,
            CompassSamples = 10,
            StdPressInMm = 11,
            StdHeadingInDeg = 12,
            StdPitchInDeg = 13,
            StdRollInDeg = 14,
            StdTempInC = 15,
            SensorOrientation = 16,
            HeadingSource = 17,
            HdtHeading = 18,
        }

        /// <summary>
        /// Field positions within a depth-sounder structure, all single values. Range is read as
        /// uint, RangeStd as ushort, Contrast and Strength as signed shorts, and the rest as bytes.
        /// </summary>
        private enum RiverDepthSounder
        {
            TransducerType = 0,
            Pings = 1,
            GoodPings = 2,
            RangeUnits = 3,
            Range = 4,
            RangeStd = 5,
            Contrast = 6,
            Strength = 7,
            AmpUnits = 8,
            Spare1 = 9,
        }

        /// <summary>
        /// Field positions within a compass structure. MagneticError is a float and the other
        /// twelve members are signed shorts.
        /// </summary>
        private enum RiverCompass
        {
            MagneticError = 0,
            TemperatureInC = 1,
            AcceleratorX = 2,
            AcceleratorY = 3,
            AcceleratorZ = 4,
            MagneticsX = 5,
            MagneticsY = 6,
            MagneticsZ = 7,
            MagneticFlux = 8,
            PitchMinInDeg = 9,
            PitchMaxIndeg = 10,
            RollMinInDeg = 11,
            RollMaxInDeg = 12,
        }

        /// <summary>
        /// Field positions within a PCM statistics structure. The four voltages are floats,
        /// BaseRssiInDbm is a signed short and BaseState is a ushort.
        /// </summary>
        private enum RiverPcmStats
        {
            PcmAvgVoltageInV = 0,
            PcmMinVoltageInV = 1,
            BaseAvgVoltageInV = 2,
            BaseMinVoltageInV = 3,
            BaseRssiInDbm = 4,
            BaseState = 5,
        }

        /// <summary>
        /// Returns the unsigned distance in milliseconds between a date value and _startTime,
        /// whichever of the two comes first, so the sign is lost. Example: with start 10:00:00.000,
        /// a stamp at 10:00:01.5004 gives 1500.4 ms, which the uint cast truncates to 1500. A stamp
        /// at 09:59:58 gives 2000. A uint holds up to 4,294,967,295 ms, roughly 49.7 days of
        /// distance.
        /// </summary>
        private PeldetroVariant TimeStampToTimeMs(PeldetroVariant vtime)
        {
            // Comparing first keeps the subtracted TimeSpan non-negative, so the millisecond count
            // handed to the uint cast is never below zero.
            if (_startTime > vtime.ToDateTime())
            {
                return (PeldetroVariant)(uint)(_startTime - vtime.ToDateTime()).TotalMilliseconds;
            }
            else
            {
                return (PeldetroVariant)(uint)(vtime.ToDateTime() - _startTime).TotalMilliseconds;
            }
        }

        /// <summary>
        /// Returns the list itself rather than a copy. Records added by later
        /// ParseTabledProcessedItem calls therefore appear in a list the caller already holds, and
        /// changes the caller makes are seen by the parser.
        /// </summary>
        public List<RivSample> GetSamples()
        {
            return _samples;
        }

        /// <summary>
        /// Converts an hhmmss.ss clock reading, held as a number, into milliseconds since midnight.
        /// The integer part is split into two-digit groups by repeated division by 100, the
        /// fraction is kept as part of the seconds, and the total in seconds is multiplied by 1000.
        /// Example: 123456.78, with ToUint yielding 123456, gives 56 s, 34 min and 12 h, a total of
        /// 45296.78 s and a result of 45296780.0. Callers convert the returned variant to int or
        /// double.
        /// </summary>
        private PeldetroVariant UtcTimeHhmmsStoTimeMs(PeldetroVariant vtime)
        {
            uint timeInt = vtime.ToUint();
            // This holds the fractional part of the seconds, not a millisecond count. For
            // 123456.78 it is about 0.78, and it is added to the whole seconds before the final
            // multiplication by 1000.
            double millisecs = vtime.ToDouble() - timeInt;

            // The lowest two digits are taken before each division by 100 removes them: 123456
            // yields 56 seconds, then 1234 yields 34 minutes, then 12 is left as hours. Nothing
            // checks that a group stays below 60, so a value such as 129999 is summed as 12 h 99
            // min 99 s.
            uint seconds = timeInt % 100;
            timeInt /= 100;
            int minutes = (int)timeInt % 100;
            timeInt /= 100;
            int hours = (int)timeInt;

            // Adding the double fraction first makes the whole sum a double before scaling. At the
            // end of a day, 235959.99 gives 86399.99 s and about 86399990 ms, which still fits the
            // int that most callers convert to.
            return (PeldetroVariant)((millisecs + seconds + minutes * 60 + hours * 3600) * 1000);
        }

        /// <summary>
        /// Parses every row of a table into the current RivSample, then recurses into each row's
        /// bursts. A sample-header table creates one record per row. Other sections overwrite
        /// members of the record at _sampleCount, so a later table of the same section replaces
        /// earlier scalar values. Survey, edge-statistics and GPS-navigation rows go to successive
        /// array slots, and profile-cell rows go to successive cell columns. Values with no
        /// matching section and position are read and ignored. Exceptions from ReadField or from
        /// indexing propagate out, with counters left where they stood.
        /// </summary>
        public void ParseTabledProcessedItem(YdfSampleTableBase table)
        {
            // ix is the row index inside this table. In a profile-cell burst it is also the cell
            // index used as the second array subscript, which is why the parent sizes those arrays
            // to the burst's SampleCount.
            for (int ix = 0; ix < table.SampleCount; ix++)
            {
                YdfSample sample = table[ix];
                // The structure belongs to the whole table, so every row is dispatched by the
                // table's Sin and field layout.
                YdfSampleStructure structure = table.Structure;

                // Position counter for the current field, restarted for each row. It is cast to
                // the section's enum to choose the target member, so the mapping rests on field
                // order, not on field names. Besides the step after each field, a few array cases
                // add one more step to skip the enum position merged into that array.
                int field = 0;
                // A new empty RivSample is appended before the header's fields are read, so the
                // writes below to _samples[_sampleCount] land in it. This relies on _sampleCount
                // equalling the previous Count at this point, which holds when each earlier header
                // row had at least one burst.
                if (structure.Sin == (int)RiverSin.RiverSampleSin)
                {
                    //First item in structure
                    _samples.Add(new RivSample());
                }

                foreach (YdfFieldInfo fieldInfo in structure.Fields)
                {
                    // An element count of 1 selects the single-value path. Any other count,
                    // including zero, takes the array path, where zero yields an empty values
                    // array.
                    int elementCount = fieldInfo.ElementCount;

                    if (elementCount == 1)
                    {
                        // A null field name is passed as an empty string, with the unit name
                        // alongside it. The returned variant is then converted with the To method
                        // that matches each target member's type.
                        PeldetroVariant val = sample.ReadField(fieldInfo.Name ?? "", fieldInfo.UnitName);

                        // Two-level dispatch: the section code picks an inner switch, and the
                        // field position picks the member. Positions without a case fall to
                        // default and the value is dropped, which is how unused or spare positions
                        // are passed over.
                        switch ((RiverSin)structure.Sin)
                        {
                            case RiverSin.RiverSampleSin:
                                // Sample-header members fill the record that was just appended for
                                // this row.
                                switch ((RiverSampleHeader)field)
                                {
                                    case RiverSampleHeader.SampleNumber:
                                        _samples[_sampleCount].sampleNumber = val.ToUint();
                                        break;
                                    case RiverSampleHeader.SampleTime:
                                        // The raw date is marked as local time and converted to
                                        // UTC using the time-zone rules of the machine running the
                                        // parser, so the stored instant depends on that machine's
                                        // zone. Example: a stored 12:00 read on a machine at UTC+2
                                        // is kept as 10:00 UTC. The same conversion is used for
                                        // the other dates in this method, except the two set-time
                                        // values.
                                        _samples[_sampleCount].sampleTime = DateTime.SpecifyKind(val.ToDateTime(), DateTimeKind.Local).ToUniversalTime();
                                        break;
                                    case RiverSampleHeader.ActualSampleTime:
                                        _samples[_sampleCount].actualSampleTime = DateTime.SpecifyKind(val.ToDateTime(), DateTimeKind.Local).ToUniversalTime();
                                        break;
                                    case RiverSampleHeader.AdpSampleNumber:
                                        _samples[_sampleCount].adpSampleNumber = val.ToUint();
                                        break;
                                    case RiverSampleHeader.Process:
                                        _samples[_sampleCount].process = val.ToUshort();
                                        break;
                                    case RiverSampleHeader.Step:
                                        _samples[_sampleCount].step = val.ToUshort();
                                        break;
                                    default: break;
                                }
                                break;
                            case RiverSin.RiverSystemSin:
                                // System members go into the record's system object. The parser
                                // does not create that object, so it has to exist on the RivSample
                                // already.
                                switch ((RiverSystem)field)
                                {
                                    case RiverSystem.FirmwareVersion:
                                        _samples[_sampleCount].system.firmwareVersion = val.ToByte();
                                        break;
                                    case RiverSystem.FirmwareRevision:
                                        _samples[_sampleCount].system.firmwareRevision = val.ToByte();
                                        break;
                                    case RiverSystem.NxdcrConfigs:
                                        _samples[_sampleCount].system.nXdcrConfigs = val.ToByte();
                                        break;
                                    case RiverSystem.CompassRevision:
                                        _samples[_sampleCount].system.compassRevision = val.ToByte();
                                        break;
                                    case RiverSystem.EnableSmartPulse:
                                        _samples[_sampleCount].system.enableSmartPulse = val.ToByte();
                                        break;
                                    case RiverSystem.EnableStatMethod:
                                        _samples[_sampleCount].system.enableStationaryMethod = val.ToByte();
                                        break;
                                    case RiverSystem.EnableRawOutputVel:
                                        _samples[_sampleCount].system.enableRawOutputVelocity = val.ToByte();
                                        break;
                                    case RiverSystem.EnableExtHeading:
                                        _samples[_sampleCount].system.enableExternalHeading = val.ToByte();
                                        break;
                                    default: 
                                        break;
                                }
                                break;
                            case RiverSin.RiverSurveySin:
                                // Survey rows write into survey[_surveySampleCount], the array the
                                // parent level allocated when it met the survey burst. The counter
                                // rises only after the row's last field, so all fields of one row
                                // share one slot.
                                switch ((RiverSurvey)field)
                                {
                                    case RiverSurvey.AreaInM3:
                                        _samples[_sampleCount].survey[_surveySampleCount].areaInM3 = val.ToFloat();
                                        break;
                                    case RiverSurvey.TopInCms:
                                        _samples[_sampleCount].survey[_surveySampleCount].topInCms = val.ToFloat();
                                        break;
                                    case RiverSurvey.MidInCms:
                                        _samples[_sampleCount].survey[_surveySampleCount].midInCms = val.ToFloat();
                                        break;
                                    case RiverSurvey.BotInCms:
                                        _samples[_sampleCount].survey[_surveySampleCount].botInCms = val.ToFloat();
                                        break;
                                    case RiverSurvey.TotalInCms:
                                        _samples[_sampleCount].survey[_surveySampleCount].totalInCms = val.ToFloat();
                                        break;
                                    case RiverSurvey.LeftInCms:
                                        _samples[_sampleCount].survey[_surveySampleCount].leftInCms = val.ToFloat();
                                        break;
                                    case RiverSurvey.RightInCms:
                                        _samples[_sampleCount].survey[_surveySampleCount].rightInCms = val.ToFloat();
                                        break;
                                    case RiverSurvey.BoatSpeedInMs:
                                        _samples[_sampleCount].survey[_surveySampleCount].boatSpeedInMs = val.ToFloat();
                                        break;
                                    case RiverSurvey.WaterSpeedInMs:
                                        _samples[_sampleCount].survey[_surveySampleCount].waterSpeedInMs = val.ToFloat();
                                        break;
                                    case RiverSurvey.MeanFlowAngleInDeg:
                                        _samples[_sampleCount].survey[_surveySampleCount].meanFlowAngleInDeg = val.ToFloat();
                                        break;
                                    case RiverSurvey.StartTrackDistInM:
                                        _samples[_sampleCount].survey[_surveySampleCount].startTrackDistInM = val.ToFloat();
                                        break;
                                    case RiverSurvey.EndTrackDistInM:
                                        _samples[_sampleCount].survey[_surveySampleCount].endTrackDistInM = val.ToFloat();
                                        break;
                                    case RiverSurvey.TrackDmgInM:
                                        _samples[_sampleCount].survey[_surveySampleCount].trackDMGInM = val.ToFloat();
                                        break;
                                    case RiverSurvey.StartLatitude:
                                        _samples[_sampleCount].survey[_surveySampleCount].startLatitude = val.ToDouble();
                                        break;
                                    case RiverSurvey.StartLongitude:
                                        _samples[_sampleCount].survey[_surveySampleCount].startLongitude = val.ToDouble();
                                        break;
                                    case RiverSurvey.EndLatitude:
                                        _samples[_sampleCount].survey[_surveySampleCount].endLatitude = val.ToDouble();
                                        break;
                                    case RiverSurvey.EndLongitude:
                                        _samples[_sampleCount].survey[_surveySampleCount].endLongitude = val.ToDouble();
                                        break;
                                    case RiverSurvey.StartTrackDmgInM:
                                        _samples[_sampleCount].survey[_surveySampleCount].startTrackDMGInM = val.ToFloat();
                                        break;
                                    default: break;
                                }
                                break;
                            case RiverSin.RiverSummarySin:
                                switch ((RiverSummary)field)
                                {
                                    case RiverSummary.WaterDepthInM:
                                        _samples[_sampleCount].summary.waterDepthInM = val.ToFloat();
                                        break;
                                    default: 
                                        break;
                                }
                                break;
                            case RiverSin.RiverSystemStatusSin:
                                switch ((RiverSystemStatus)field)
                                {
                                    // System-status values overwrite the record's systemStatus
                                    // members, so a second status table for the same record
                                    // replaces the first one's values.
                                    case RiverSystemStatus.BatteryVoltage:
                                        _samples[_sampleCount].systemStatus.batteryVoltageInV = val.ToFloat();
                                        break;
                                    case RiverSystemStatus.WirelessConState:
                                        _samples[_sampleCount].systemStatus.wirelessConnectState = val.ToByte();
                                        break;
                                    case RiverSystemStatus.BtStatus:
                                        _samples[_sampleCount].systemStatus.btStatus = val.ToByte();
                                        break;
                                    case RiverSystemStatus.DepthStatus:
                                        _samples[_sampleCount].systemStatus.depthStatus = val.ToByte();
                                        break;
                                    case RiverSystemStatus.GpsGgaStatus:
                                        _samples[_sampleCount].systemStatus.gpsGgaStatus = val.ToByte();
                                        break;
                                    case RiverSystemStatus.GpsVtgStatus:
                                        _samples[_sampleCount].systemStatus.gpsVtgStatus = val.ToByte();
                                        break;
                                    case RiverSystemStatus.SystemStatus:
                                        _samples[_sampleCount].systemStatus.systemStatus = val.ToByte();
                                        break;
                                    case RiverSystemStatus.GoodCells:
                                        _samples[_sampleCount].systemStatus.goodCells = val.ToByte();
                                        break;
                                    case RiverSystemStatus.LastGoodCellIndex:
                                        // Read as a signed byte, unlike the other status codes, so
                                        // a negative index value can be stored.
                                        _samples[_sampleCount].systemStatus.lastGoodCellIndex = val.ToSbyte();
                                        break;
                                    default: break;
                                }
                                break;
                            case RiverSin.RiverEdgeStatisticsSin:
                                // Edge-statistics rows fill
                                // edgeStatistics[_edgeStatisticsSampleCount], in the array sized
                                // by the parent's burst step. The navigation extents are ints, and
                                // the quality members from BtPg onward are bytes.
                                switch ((RiverEdgeStatistics)field)
                                {
                                    case RiverEdgeStatistics.SampleNumber:
                                        _samples[_sampleCount].edgeStatistics[_edgeStatisticsSampleCount].sampleNumber = val.ToInt();
                                        break;
                                    case RiverEdgeStatistics.NavEastInMm:
                                        _samples[_sampleCount].edgeStatistics[_edgeStatisticsSampleCount].navEastInMM = val.ToInt();
                                        break;
                                    case RiverEdgeStatistics.NavNorthInMm:
                                        _samples[_sampleCount].edgeStatistics[_edgeStatisticsSampleCount].navNorthInMM = val.ToInt();
                                        break;
                                    case RiverEdgeStatistics.NavUpInMm:
                                        _samples[_sampleCount].edgeStatistics[_edgeStatisticsSampleCount].navUpInMM = val.ToInt();
                                        break;
                                    case RiverEdgeStatistics.NavMaxEastInMm:
                                        _samples[_sampleCount].edgeStatistics[_edgeStatisticsSampleCount].navMaxEastInMM = val.ToInt();
                                        break;
                                    case RiverEdgeStatistics.NavMaxNorthInMm:
                                        _samples[_sampleCount].edgeStatistics[_edgeStatisticsSampleCount].navMaxNorthInMM = val.ToInt();
                                        break;
                                    case RiverEdgeStatistics.NavMaxUpInMm:
                                        _samples[_sampleCount].edgeStatistics[_edgeStatisticsSampleCount].navMaxUpInMM = val.ToInt();
                                        break;
                                    case RiverEdgeStatistics.NavMinEastInMm:
                                        _samples[_sampleCount].edgeStatistics[_edgeStatisticsSampleCount].navMinEastInMM = val.ToInt();
                                        break;
                                    case RiverEdgeStatistics.NavMinNorthInMm:
                                        _samples[_sampleCount].edgeStatistics[_edgeStatisticsSampleCount].navMinNorthInMM = val.ToInt();
                                        break;
                                    case RiverEdgeStatistics.NavMinUpInMm:
                                        _samples[_sampleCount].edgeStatistics[_edgeStatisticsSampleCount].navMinUpInMM = val.ToInt();
                                        break;
                                    case RiverEdgeStatistics.BtPg:
                                        _samples[_sampleCount].edgeStatistics[_edgeStatisticsSampleCount].btPg = val.ToByte();
                                        break;
                                    case RiverEdgeStatistics.VbPg:
                                        _samples[_sampleCount].edgeStatistics[_edgeStatisticsSampleCount].vbPg = val.ToByte();
                                        break;
                                    case RiverEdgeStatistics.TwoCellPg:
                                        _samples[_sampleCount].edgeStatistics[_edgeStatisticsSampleCount].twoCellPg = val.ToByte();
                                        break;
                                    case RiverEdgeStatistics.Spare:
                                        _samples[_sampleCount].edgeStatistics[_edgeStatisticsSampleCount].spare = val.ToByte();
                                        break;
                                    default: break;
                                }
                                break;
                            case RiverSin.RiverScreenSin:
                                // Screen values are stored as ushorts. Positions beyond Hpr fall
                                // to default and are dropped.
                                switch ((RiverScreen)field)
                                {
                                    case RiverScreen.VertBeam:
                                        _samples[_sampleCount].screen.vertBeam = val.ToUshort();
                                        break;
                                    case RiverScreen.BtDepth:
                                        _samples[_sampleCount].screen.bottomTrackDepth = val.ToUshort();
                                        break;
                                    case RiverScreen.BtVel:
                                        _samples[_sampleCount].screen.bottomTrackVelocity = val.ToUshort();
                                        break;
                                    case RiverScreen.Hpr:
                                        _samples[_sampleCount].screen.hpr = val.ToUshort();
                                        break;
                                    default: break;
                                }
                                break;
                            case RiverSin.RiverUserSetupSin:
                                // Single-value layout of the user setup, where each member has its
                                // own field. The merged pairs are stored by the array branch
                                // instead, and this switch covers the layout where they arrive
                                // separately.
                                switch ((RiverUserSetup)field)
                                {
                                    case RiverUserSetup.AvgInterval:
                                        _samples[_sampleCount].userSetup.avgInterval = val.ToUshort();
                                        break;
                                    case RiverUserSetup.SamplesPerBurst:
                                        _samples[_sampleCount].userSetup.samplesPerBurst = val.ToUshort();
                                        break;
                                    case RiverUserSetup.CoordinateSystem:
                                        _samples[_sampleCount].userSetup.coordinateSystem = val.ToByte();
                                        break;
                                    case RiverUserSetup.VelocityReference:
                                        _samples[_sampleCount].userSetup.velocityReference = val.ToByte();
                                        break;
                                    case RiverUserSetup.TrackReference:
                                        _samples[_sampleCount].userSetup.trackReference = val.ToByte();
                                        break;
                                    case RiverUserSetup.DepthReference:
                                        _samples[_sampleCount].userSetup.depthReference = val.ToByte();
                                        break;
                                    case RiverUserSetup.TransectAzimuthInDeg:
                                        _samples[_sampleCount].userSetup.transectAzimuthInDeg = val.ToFloat();
                                        break;
                                    case RiverUserSetup.UserSalinityInPpt:
                                        _samples[_sampleCount].userSetup.userSalinityInPpt = val.ToFloat();
                                        break;
                                    case RiverUserSetup.MagneticDeclinationInDeg:
                                        _samples[_sampleCount].userSetup.magneticDeclinationInDeg = val.ToFloat();
                                        break;
                                    case RiverUserSetup.DistanceToBank1:
                                        _samples[_sampleCount].userSetup.distanceToBank1 = val.ToFloat();
                                        break;
                                    case RiverUserSetup.EstimatedQ1:
                                        _samples[_sampleCount].userSetup.estimatedQ1 = val.ToFloat();
                                        break;
                                    case RiverUserSetup.Method1:
                                        _samples[_sampleCount].userSetup.method1 = val.ToUshort();
                                        break;
                                    case RiverUserSetup.EdgeProfiles1:
                                        _samples[_sampleCount].userSetup.edgeProfiles1 = val.ToByte();
                                        break;
                                    case RiverUserSetup.ShowEdgeDialog1:
                                        _samples[_sampleCount].userSetup.showEdgeDialog1 = val.ToByte();
                                        break;
                                    case RiverUserSetup.DistanceToBank2:
                                        _samples[_sampleCount].userSetup.distanceToBank2 = val.ToFloat();
                                        break;
                                    case RiverUserSetup.EstimatedQ2:
                                        _samples[_sampleCount].userSetup.estimatedQ2 = val.ToFloat();
                                        break;
                                    case RiverUserSetup.Method2:
                                        _samples[_sampleCount].userSetup.method2 = val.ToUshort();
                                        break;
                                    case RiverUserSetup.EdgeProfiles2:
                                        _samples[_sampleCount].userSetup.edgeProfiles2 = val.ToByte();
                                        break;
                                    case RiverUserSetup.ShowEdgeDialog2:
                                        _samples[_sampleCount].userSetup.showEdgeDialog2 = val.ToByte();
                                        break;
                                    case RiverUserSetup.StartEdge:
                                        _samples[_sampleCount].userSetup.startEdge = val.ToUshort();
                                        break;
                                    case RiverUserSetup.ScreeningDistanceInMm:
                                        _samples[_sampleCount].userSetup.screeningDistanceInMm = val.ToUshort();
                                        break;
                                    case RiverUserSetup.RatedDischargeInCms:
                                        // RatedDischargeInCms is the only user-setup value read as
                                        // a double; the other decimal members are floats.
                                        _samples[_sampleCount].userSetup.ratedDischargeInCms = val.ToDouble();
                                        break;
                                    case RiverUserSetup.DisableAutoVelocity:
                                        _samples[_sampleCount].userSetup.disableAutoVelocity = val.ToByte();
                                        break;
                                    case RiverUserSetup.Spare1:
                                        break;
                                    case RiverUserSetup.UserTemperatureInC:
                                        _samples[_sampleCount].userSetup.userTemperatureInC = val.ToFloat();
                                        break;
                                    case RiverUserSetup.FixedSoundSpeed:
                                        _samples[_sampleCount].userSetup.fixedSoundSpeed = val.ToFloat();
                                        break;
                                    case RiverUserSetup.UseMeasuredTemperature:
                                        _samples[_sampleCount].userSetup.useMeasuredTemperature = val.ToByte();
                                        break;
                                    case RiverUserSetup.UseFixedSoundSpeed:
                                        _samples[_sampleCount].userSetup.useFixedSoundSpeed = val.ToByte();
                                        break;
                                    case RiverUserSetup.UseCompositeTracks:
                                        _samples[_sampleCount].userSetup.useCompositeTracks = val.ToByte();
                                        break;
                                    case RiverUserSetup.ColorCodeStatus:
                                        _samples[_sampleCount].userSetup.colorCodeStatus = val.ToByte();
                                        break;
                                    case RiverUserSetup.CompassCalH:
                                        _samples[_sampleCount].userSetup.compassCal_H = val.ToByte();
                                        break;
                                    case RiverUserSetup.CompassCalV:
                                        _samples[_sampleCount].userSetup.compassCal_V = val.ToByte();
                                        break;
                                    case RiverUserSetup.CompassCalQ:
                                        _samples[_sampleCount].userSetup.compassCal_Q = val.ToByte();
                                        break;
                                    case RiverUserSetup.CompassCalType:
                                        _samples[_sampleCount].userSetup.compassCal_Type = val.ToByte();
                                        break;
                                    case RiverUserSetup.CompassCalDuration:
                                        _samples[_sampleCount].userSetup.compassCal_Duration = val.ToInt();
                                        break;
                                    case RiverUserSetup.CompassCalM:
                                        _samples[_sampleCount].userSetup.compassCal_M = val.ToFloat();
                                        break;
                                    case RiverUserSetup.CompassCalTime:
                                        // The calibration time goes through the same local-to-UTC
                                        // conversion as the sample times.
                                        _samples[_sampleCount].userSetup.compassCal_Time = DateTime.SpecifyKind(val.ToDateTime(), DateTimeKind.Local).ToUniversalTime();
                                        break;
                                    case RiverUserSetup.SystemTestBattery:
                                        _samples[_sampleCount].userSetup.systemTest_Battery = val.ToShort();
                                        break;
                                    case RiverUserSetup.SystemTestDigital:
                                        _samples[_sampleCount].userSetup.systemTest_Digital = val.ToShort();
                                        break;
                                    case RiverUserSetup.SystemTestCompass:
                                        _samples[_sampleCount].userSetup.systemTest_Compass = val.ToShort();
                                        break;
                                    case RiverUserSetup.SystemTestTemperatureSensor:
                                        _samples[_sampleCount].userSetup.systemTest_TemperatureSensor = val.ToShort();
                                        break;
                                    case RiverUserSetup.SystemTestBtLink:
                                        _samples[_sampleCount].userSetup.systemTest_BtLink = val.ToShort();
                                        break;
                                    case RiverUserSetup.SystemTestBtRssi:
                                        _samples[_sampleCount].userSetup.systemTest_BtRSSI = val.ToShort();
                                        break;
                                    case RiverUserSetup.SystemTestNoiseLevel:
                                        break;
                                    case RiverUserSetup.SystemTestSpare:
                                        break;
                                    case RiverUserSetup.SystemTestTime:
                                        // The system-test time is also taken as local time and
                                        // stored as UTC.
                                        _samples[_sampleCount].userSetup.systemTest_Time = DateTime.SpecifyKind(val.ToDateTime(), DateTimeKind.Local).ToUniversalTime();
                                        break;
                                    case RiverUserSetup.SetTimeStatus:
                                        _samples[_sampleCount].userSetup.setTime_Status = val.ToByte();
                                        break;
                                    case RiverUserSetup.SetTimeSpare:
                                        break;
                                    case RiverUserSetup.SetTimePreviousTime:
                                        // Unlike the other dates in this section, the previous and
                                        // new set-time values are stored as read, without marking
                                        // them local or converting them to UTC.
                                        _samples[_sampleCount].userSetup.setTime_PreviousTime = val.ToDateTime();
                                        break;
                                    case RiverUserSetup.SetTimeNewTime:
                                        _samples[_sampleCount].userSetup.setTime_NewTime = val.ToDateTime();
                                        break;
                                    case RiverUserSetup.Spare:
                                        break;
                                    case RiverUserSetup.HeadingCorrectionInDeg:
                                        _samples[_sampleCount].userSetup.headingCorrectionInDeg = val.ToFloat();
                                        break;
                                    case RiverUserSetup.GpsApplication:
                                        _samples[_sampleCount].userSetup.gpsApplication = val.ToByte();
                                        break;
                                    case RiverUserSetup.GpsConnectedStatus:
                                        _samples[_sampleCount].userSetup.gpsConnectedStatus = val.ToByte();
                                        break;
                                    case RiverUserSetup.MeasurementMethodStatus:
                                        _samples[_sampleCount].userSetup.measurementMethodStatus = val.ToByte();
                                        break;
                                    case RiverUserSetup.EnableSnrSwitching:
                                        _samples[_sampleCount].userSetup.enableSnrSwitching = val.ToByte();
                                        break;
                                    case RiverUserSetup.HdtHeadingCorrection:
                                        _samples[_sampleCount].userSetup.hdtHeadingCorrection = val.ToFloat();
                                        break;
                                    case RiverUserSetup.OffsetXinM:
                                        // The offsets are read as integers and scaled by 0.001, so
                                        // a value of 1250 is stored as 1.25f. The gauge heights
                                        // below are read with ToInt and stored without scaling, so
                                        // only whole numbers reach them.
                                        _samples[_sampleCount].userSetup.offsetXInM = val.ToInt() * 0.001f;
                                        break;
                                    case RiverUserSetup.OffsetYinM:
                                        _samples[_sampleCount].userSetup.offsetYInM = val.ToInt() * 0.001f;
                                        break;
                                    case RiverUserSetup.StartGaugeHeightInM:
                                        _samples[_sampleCount].userSetup.startGaugeHeightInM = val.ToInt();
                                        break;
                                    case RiverUserSetup.EndGaugeHeightInM:
                                        _samples[_sampleCount].userSetup.endGaugeHeightInM = val.ToInt();
                                        break;
                                    case RiverUserSetup.StartGaugeHeightObservationTime:
                                        // The gauge-height observation times are converted from
                                        // local time to UTC, like the sample times.
                                        _samples[_sampleCount].userSetup.startGaugeHeightObservationTime = DateTime.SpecifyKind(val.ToDateTime(), DateTimeKind.Local).ToUniversalTime();
                                        break;
                                    case RiverUserSetup.EndGaugeHeightObservationTime:
                                        _samples[_sampleCount].userSetup.endGaugeHeightObservationTime = DateTime.SpecifyKind(val.ToDateTime(), DateTimeKind.Local).ToUniversalTime();
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            case RiverSin.RiverExtrapolationSin:
                                // Single-value layout of the extrapolation setup. Spare stores
                                // nothing, and the percentage and spare bytes are stored here only
                                // when they arrive as separate fields.
                                switch ((RiverExtrapolationSetup)field)
                                {
                                    case RiverExtrapolationSetup.FitTypeTop:
                                        _samples[_sampleCount].extrapolationSetup.fitTypeTop = val.ToByte();
                                        break;
                                    case RiverExtrapolationSetup.EntireProfileTop:
                                        _samples[_sampleCount].extrapolationSetup.entireProfileTop = val.ToByte();
                                        break;
                                    case RiverExtrapolationSetup.PercentageTop:
                                        _samples[_sampleCount].extrapolationSetup.percentageTop = val.ToByte();
                                        break;
                                    case RiverExtrapolationSetup.SpareTop:
                                        _samples[_sampleCount].extrapolationSetup.spareTop = val.ToByte();
                                        break;
                                    case RiverExtrapolationSetup.ExponentTop:
                                        _samples[_sampleCount].extrapolationSetup.exponentTop = val.ToFloat();
                                        break;
                                    case RiverExtrapolationSetup.CellsTop:
                                        _samples[_sampleCount].extrapolationSetup.cellsTop = val.ToInt();
                                        break;
                                    case RiverExtrapolationSetup.FitTypeBottom:
                                        _samples[_sampleCount].extrapolationSetup.fitTypeBottom = val.ToByte();
                                        break;
                                    case RiverExtrapolationSetup.EntireProfileBottom:
                                        _samples[_sampleCount].extrapolationSetup.entireProfileBottom = val.ToByte();
                                        break;
                                    case RiverExtrapolationSetup.PercentageBottom:
                                        _samples[_sampleCount].extrapolationSetup.percentageBottom = val.ToByte();
                                        break;
                                    case RiverExtrapolationSetup.SpareBottom:
                                        _samples[_sampleCount].extrapolationSetup.spareBottom = val.ToByte();
                                        break;
                                    case RiverExtrapolationSetup.ExponentBottom:
                                        _samples[_sampleCount].extrapolationSetup.exponentBottom = val.ToFloat();
                                        break;
                                    case RiverExtrapolationSetup.CellsBottom:
                                        _samples[_sampleCount].extrapolationSetup.cellsBottom = val.ToInt();
                                        break;
                                    case RiverExtrapolationSetup.DiscardType:
                                        _samples[_sampleCount].extrapolationSetup.discardType = val.ToByte();
                                        break;
                                    case RiverExtrapolationSetup.Spare:
                                        break;
                                    case RiverExtrapolationSetup.DiscardCells:
                                        _samples[_sampleCount].extrapolationSetup.discardCells = val.ToInt();
                                        break;
                                    case RiverExtrapolationSetup.DiscardPercent:
                                        _samples[_sampleCount].extrapolationSetup.discardPercent = val.ToFloat();
                                        break;
                                    default: break;
                                }
                                break;
                            case RiverSin.RiverProfileSin:
                                // Profile-header members are all single values. Beams and cells
                                // are bytes, distances in mm are ushorts, CellStartInMm is a uint
                                // and AmbiguityVelocityInMs is a float.
                                switch ((RiverAdpProfile)field)
                                {
                                    case RiverAdpProfile.Beams:
                                        _samples[_sampleCount].adpProfile.beams = val.ToByte();
                                        break;
                                    case RiverAdpProfile.TransducerType:
                                        _samples[_sampleCount].adpProfile.transducerType = val.ToByte();
                                        break;
                                    case RiverAdpProfile.CoordSystem:
                                        _samples[_sampleCount].adpProfile.coordSystem = val.ToByte();
                                        break;
                                    case RiverAdpProfile.Cells:
                                        _samples[_sampleCount].adpProfile.cells = val.ToByte();
                                        break;
                                    case RiverAdpProfile.TransducerDepthInMm:
                                        _samples[_sampleCount].adpProfile.transducerDepthInMm = val.ToUshort();
                                        break;
                                    case RiverAdpProfile.Pings:
                                        _samples[_sampleCount].adpProfile.pings = val.ToUshort();
                                        break;
                                    case RiverAdpProfile.TransmitLengthInMm:
                                        _samples[_sampleCount].adpProfile.transmitLengthInMm = val.ToUshort();
                                        break;
                                    case RiverAdpProfile.BlankDistanceInMm:
                                        _samples[_sampleCount].adpProfile.blankDistanceInMm = val.ToUshort();
                                        break;
                                    case RiverAdpProfile.CellSizeInMm:
                                        _samples[_sampleCount].adpProfile.cellSizeInMm = val.ToUshort();
                                        break;
                                    case RiverAdpProfile.VelUnits:
                                        _samples[_sampleCount].adpProfile.velUnits = val.ToByte();
                                        break;
                                    case RiverAdpProfile.AmpUnits:
                                        _samples[_sampleCount].adpProfile.ampUnits = val.ToByte();
                                        break;
                                    case RiverAdpProfile.CellStartInMm:
                                        _samples[_sampleCount].adpProfile.cellStartInMm = val.ToUint();
                                        break;
                                    case RiverAdpProfile.AmbiguityVelocityInMs:
                                        _samples[_sampleCount].adpProfile.ambiguityVelocityInMs = val.ToFloat();
                                        break;
                                    case RiverAdpProfile.VelocityProfileType:
                                        _samples[_sampleCount].adpProfile.velocityProfileType = val.ToByte();
                                        break;
                                    case RiverAdpProfile.AmbiguityResolutionType:
                                        _samples[_sampleCount].adpProfile.ambiguityResolutionType = val.ToByte();
                                        break;
                                    case RiverAdpProfile.AmbiguityResolutionBeamSetId:
                                        _samples[_sampleCount].adpProfile.ambiguityResolutionBeamSetId = val.ToByte();
                                        break;
                                    case RiverAdpProfile.Spare:
                                        _samples[_sampleCount].adpProfile.spare = val.ToByte();
                                        break;
                                    default: break;
                                }
                                break;
                            case RiverSin.RiverProfileCellsSin:
                                // The switch has no single-value case for profile cells. Their
                                // fields are arrays over beams and are stored in the array branch,
                                // so a single-value cell field is read and discarded.
                                switch ((RiverAdpProfileCells)field)
                                {
                                    default: break;
                                }
                                break;
                            case RiverSin.RiverBottomTrackSin:
                                // Bottom-track single values. The per-beam arrays, such as
                                // BeamRange and Vel, are stored in the array branch.
                                switch ((RiverAdpBtrack)field)
                                {
                                    case RiverAdpBtrack.Beams:
                                        _samples[_sampleCount].adpBtrack.beams = val.ToByte();
                                        break;
                                    case RiverAdpBtrack.TransducerType:
                                        _samples[_sampleCount].adpBtrack.transducerType = val.ToByte();
                                        break;
                                    case RiverAdpBtrack.Pings:
                                        _samples[_sampleCount].adpBtrack.pings = val.ToByte();
                                        break;
                                    case RiverAdpBtrack.GoodPings:
                                        _samples[_sampleCount].adpBtrack.goodPings = val.ToByte();
                                        break;
                                    case RiverAdpBtrack.CoordSystem:
                                        _samples[_sampleCount].adpBtrack.coordSystem = val.ToByte();
                                        break;
                                    case RiverAdpBtrack.RangeUnits:
                                        _samples[_sampleCount].adpBtrack.rangeUnits = val.ToByte();
                                        break;
                                    case RiverAdpBtrack.VelUnits:
                                        _samples[_sampleCount].adpBtrack.velUnits = val.ToByte();
                                        break;
                                    case RiverAdpBtrack.AmpUnits:
                                        _samples[_sampleCount].adpBtrack.ampUnits = val.ToByte();
                                        break;
                                    case RiverAdpBtrack.Range:
                                        _samples[_sampleCount].adpBtrack.range = val.ToUint();
                                        break;
                                    default: break;
                                }
                                break;
                            case RiverSin.RiverGpsSin:
                                // GPS members are stored on the record's gps object. Time-related
                                // fields are converted on the way in, and coordinates are copied
                                // as doubles.
                                switch ((RiverGps)field)
                                {
                                    case RiverGps.GgaValid:
                                        _samples[_sampleCount].gps.ggaValid = val.ToByte();
                                        break;
                                    case RiverGps.GgaSystemTimeStamp:
                                        // System time stamps are stored as unsigned millisecond
                                        // distances from the start time. A stamp 2.5 s after the
                                        // start becomes 2500, and one 2.5 s before it also becomes
                                        // 2500.
                                        _samples[_sampleCount].gps.ggaSystemTimeStamp = TimeStampToTimeMs(val).ToUint();
                                        break;
                                    case RiverGps.GgaUtcTimeOfDay:
                                        // The hhmmss.ss reading becomes milliseconds of the day
                                        // and is converted to int. The largest daily value,
                                        // 86,399,999, fits well within int range.
                                        _samples[_sampleCount].gps.ggaUtcTimeOfDay = UtcTimeHhmmsStoTimeMs(val).ToInt();
                                        break;
                                    case RiverGps.GgaLatitude:
                                        _samples[_sampleCount].gps.ggaLatitude = val.ToDouble();
                                        break;
                                    case RiverGps.GgaNs:
                                        _samples[_sampleCount].gps.ggaNs = val.ToInt();
                                        break;
                                    case RiverGps.GgaLongtitude:
                                        _samples[_sampleCount].gps.ggaLongtitude = val.ToDouble();
                                        break;
                                    case RiverGps.GgaEw:
                                        _samples[_sampleCount].gps.ggaEw = val.ToInt();
                                        break;
                                    case RiverGps.GgaFixQuality:
                                        _samples[_sampleCount].gps.ggaFixQuality = val.ToInt();
                                        break;
                                    case RiverGps.GgaSateliteCount:
                                        _samples[_sampleCount].gps.ggaSateliteCount = val.ToInt();
                                        break;
                                    case RiverGps.GgaHorizDilution:
                                        _samples[_sampleCount].gps.ggaHorizDilution = val.ToFloat();
                                        break;
                                    case RiverGps.GgaAltitude:
                                        _samples[_sampleCount].gps.ggaAltitude = val.ToFloat();
                                        break;
                                    case RiverGps.GgaAltUnit:
                                        _samples[_sampleCount].gps.ggaAltUnit = val.ToInt();
                                        break;
                                    case RiverGps.GgaHeightOfGeoid:
                                        _samples[_sampleCount].gps.ggaHeightOfGeoid = val.ToFloat();
                                        break;
                                    case RiverGps.GgaHeightUnit:
                                        _samples[_sampleCount].gps.ggaHeightUnit = val.ToInt();
                                        break;
                                    case RiverGps.GgaDiffAge:
                                        _samples[_sampleCount].gps.ggaDiffAge = val.ToFloat();
                                        break;
                                    case RiverGps.GgaDiffStationId:
                                        _samples[_sampleCount].gps.ggaDiffStationID = val.ToInt();
                                        break;
                                    case RiverGps.VtgValid:
                                        _samples[_sampleCount].gps.vtgValid = val.ToByte();
                                        break;
                                    case RiverGps.VtgSystemTimeStamp:
                                        _samples[_sampleCount].gps.vtgSystemTimeStamp = TimeStampToTimeMs(val).ToUint();
                                        break;
                                    case RiverGps.VtgTrackMadeGoodA:
                                        _samples[_sampleCount].gps.vtgTrackMadeGoodA = val.ToFloat();
                                        break;
                                    case RiverGps.VtgTmgRefA:
                                        _samples[_sampleCount].gps.vtgTmgRefA = val.ToInt();
                                        break;
                                    case RiverGps.VtgTrackMadeGoodB:
                                        _samples[_sampleCount].gps.vtgTrackMadeGoodB = val.ToFloat();
                                        break;
                                    case RiverGps.VtgTmgRefB:
                                        _samples[_sampleCount].gps.vtgTmgRefB = val.ToInt();
                                        break;
                                    case RiverGps.VtgSpeedOverGroundA:
                                        _samples[_sampleCount].gps.vtgSpeedOverGroundA = val.ToFloat();
                                        break;
                                    case RiverGps.VtgSogUnitsA:
                                        _samples[_sampleCount].gps.vtgSogUnitsA = val.ToInt();
                                        break;
                                    case RiverGps.VtgSpeedOverGroundB:
                                        _samples[_sampleCount].gps.vtgSpeedOverGroundB = val.ToFloat();
                                        break;
                                    case RiverGps.VtgSogUnitsB:
                                        _samples[_sampleCount].gps.vtgSogUnitsB = val.ToInt();
                                        break;
                                    case RiverGps.VtgActiveModeInd:
                                        _samples[_sampleCount].gps.vtgActiveModeInd = val.ToInt();
                                        break;
                                    case RiverGps.SystemTimeStampStart:
                                        _samples[_sampleCount].gps.systemTimeStampStart = TimeStampToTimeMs(val).ToUint();
                                        break;
                                    case RiverGps.UtcStart:
                                        _samples[_sampleCount].gps.utcStart = UtcTimeHhmmsStoTimeMs(val).ToInt();
                                        break;
                                    case RiverGps.LatitudeStart:
                                        _samples[_sampleCount].gps.latitudeStart = val.ToDouble();
                                        break;
                                    case RiverGps.LongitudeStart:
                                        _samples[_sampleCount].gps.longitudeStart = val.ToDouble();
                                        break;
                                    case RiverGps.SystemTimeStampEnd:
                                        _samples[_sampleCount].gps.systemTimeStampEnd = TimeStampToTimeMs(val).ToUint();
                                        break;
                                    case RiverGps.UtcEnd:
                                        _samples[_sampleCount].gps.utcEnd = UtcTimeHhmmsStoTimeMs(val).ToInt();
                                        break;
                                    case RiverGps.LatitudeEnd:
                                        _samples[_sampleCount].gps.latitudeEnd = val.ToDouble();
                                        break;
                                    case RiverGps.LongitudeEnd:
                                        _samples[_sampleCount].gps.longitudeEnd = val.ToDouble();
                                        break;
                                    case RiverGps.GsvSatellitesInView:
                                        _samples[_sampleCount].gps.gsvSatellitesInView = val.ToInt();
                                        break;
                                    case RiverGps.RmcMagneticVarianceDegrees:
                                        _samples[_sampleCount].gps.rmcMagneticVarianceDegrees = val.ToFloat();
                                        break;
                                    case RiverGps.UtcStartInDouble:
                                        // The value is first read as a double and rewrapped, so
                                        // the conversion works on its floating value, and the
                                        // result is kept as a double. Sub-millisecond parts of the
                                        // fraction therefore survive: 120000.1234 becomes about
                                        // 43200123.4.
                                        _samples[_sampleCount].gps.utcStartInDouble = UtcTimeHhmmsStoTimeMs((PeldetroVariant)val.ToDouble()).ToDouble();
                                        break;
                                    case RiverGps.UtcEndInDouble:
                                        _samples[_sampleCount].gps.utcEndInDouble = UtcTimeHhmmsStoTimeMs((PeldetroVariant)val.ToDouble()).ToDouble();
                                        break;
                                    case RiverGps.UtcDiffTime:
                                        // UtcDiffTime is copied as read, with no time conversion.
                                        _samples[_sampleCount].gps.utcDiffTime = val.ToDouble();
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            case RiverSin.RiverGpsNavSin:
                                // GPS-navigation rows fill gpsNav[_gpsNavSampleCount], in the
                                // array the parent sized for this burst. Both time stamps become
                                // distances from the start time, and the UTC time becomes
                                // milliseconds of the day as a double.
                                switch ((RiverGpsNav)field)
                                {
                                    case RiverGpsNav.VtgTimeStamp:
                                        _samples[_sampleCount].gpsNav[_gpsNavSampleCount].vtgTimeStamp = TimeStampToTimeMs(val).ToUint();
                                        break;
                                    case RiverGpsNav.VtgTmgTrue:
                                        _samples[_sampleCount].gpsNav[_gpsNavSampleCount].vtgTmgTrue = val.ToFloat();
                                        break;
                                    case RiverGpsNav.VtgTmgMag:
                                        _samples[_sampleCount].gpsNav[_gpsNavSampleCount].vtgTmgMag = val.ToFloat();
                                        break;
                                    case RiverGpsNav.VtgSogMps:
                                        _samples[_sampleCount].gpsNav[_gpsNavSampleCount].vtgSogMPS = val.ToFloat();
                                        break;
                                    case RiverGpsNav.VtgMode:
                                        _samples[_sampleCount].gpsNav[_gpsNavSampleCount].vtgMode = val.ToInt();
                                        break;
                                    case RiverGpsNav.GgaTimeStamp:
                                        _samples[_sampleCount].gpsNav[_gpsNavSampleCount].ggaTimeStamp = TimeStampToTimeMs(val).ToUint();
                                        break;
                                    case RiverGpsNav.GgaLatitude:
                                        _samples[_sampleCount].gpsNav[_gpsNavSampleCount].ggaLatitude = val.ToDouble();
                                        break;
                                    case RiverGpsNav.GgaLongitude:
                                        _samples[_sampleCount].gpsNav[_gpsNavSampleCount].ggaLongitude = val.ToDouble();
                                        break;
                                    case RiverGpsNav.GgaQuality:
                                        _samples[_sampleCount].gpsNav[_gpsNavSampleCount].ggaQuality = val.ToInt();
                                        break;
                                    case RiverGpsNav.GgaAltitude:
                                        _samples[_sampleCount].gpsNav[_gpsNavSampleCount].ggaAltitude = val.ToFloat();
                                        break;
                                    case RiverGpsNav.GgaUtcTime:
                                        _samples[_sampleCount].gpsNav[_gpsNavSampleCount].ggaUtcTime = UtcTimeHhmmsStoTimeMs(val).ToDouble();
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            case RiverSin.RiverSensorsSin:
                                switch ((RiverAdpSensors)field)
                                {
                                    case RiverAdpSensors.TemperatureInDeg:
                                        _samples[_sampleCount].adpSensors.temperatureInDegC = val.ToFloat();
                                        break;
                                    case RiverAdpSensors.SalinityInPpt:
                                        _samples[_sampleCount].adpSensors.salinityInPpt = val.ToFloat();
                                        break;
                                    case RiverAdpSensors.HeadingInDeg:
                                        _samples[_sampleCount].adpSensors.headingInDeg = val.ToFloat();
                                        break;
                                    case RiverAdpSensors.PitchInDeg:
                                        _samples[_sampleCount].adpSensors.pitchInDeg = val.ToFloat();
                                        break;
                                    case RiverAdpSensors.RollInDeg:
                                        _samples[_sampleCount].adpSensors.rollInDeg = val.ToFloat();
                                        break;
                                    case RiverAdpSensors.BeamNoiseLevelInCounts:
                                        // A single-value noise level is wrapped in a one-element
                                        // array, so the member has the same shape as in the array
                                        // form handled further down.
                                        _samples[_sampleCount].adpSensors.beamNoiseLevelInCounts = new[] { val.ToShort() };
                                        break;
                                    case RiverAdpSensors.SoundSpeedInMms:
                                        _samples[_sampleCount].adpSensors.soundSpeedInMms = val.ToInt();
                                        break;
                                    case RiverAdpSensors.PressureInMm:
                                        _samples[_sampleCount].adpSensors.pressureInMm = val.ToUint();
                                        break;
                                    case RiverAdpSensors.TempSamples:
                                        _samples[_sampleCount].adpSensors.tempSamples = val.ToUshort();
                                        break;
                                    case RiverAdpSensors.PressSamples:
                                        _samples[_sampleCount].adpSensors.pressSamples = val.ToUshort();
                                        break;
                                    case RiverAdpSensors.CompassSamples:
                                        _samples[_sampleCount].adpSensors.compassSamples = val.ToUshort();
                                        break;
                                    case RiverAdpSensors.StdPressInMm:
                                        _samples[_sampleCount].adpSensors.stdPressInMm = val.ToUshort();
                                        break;
                                    case RiverAdpSensors.StdHeadingInDeg:
                                        _samples[_sampleCount].adpSensors.stdHeadingInDeg = val.ToFloat();
                                        break;
                                    case RiverAdpSensors.StdPitchInDeg:
                                        _samples[_sampleCount].adpSensors.stdPitchInDeg = val.ToFloat();
                                        break;
                                    case RiverAdpSensors.StdRollInDeg:
                                        _samples[_sampleCount].adpSensors.stdRollInDeg = val.ToFloat();
                                        break;
                                    case RiverAdpSensors.StdTempInC:
                                        _samples[_sampleCount].adpSensors.stdTempInC = val.ToFloat();
                                        break;
                                    case RiverAdpSensors.SensorOrientation:
                                        _samples[_sampleCount].adpSensors.sensorOrientation = val.ToByte();
                                        break;
                                    case RiverAdpSensors.HeadingSource:
                                        _samples[_sampleCount].adpSensors.headingSource = val.ToByte();
                                        break;
                                    case RiverAdpSensors.HdtHeading:
                                        _samples[_sampleCount].adpSensors.hdtHeading = val.ToUshort();
                                        break;
                                    default: break;
                                }
                                break;
                            case RiverSin.RiverDepthSounderSin:
                                // Depth-sounder values are single fields stored on the record's
                                // depthSounder object with the widths given by the enum.
                                switch ((RiverDepthSounder)field)
                                {
                                    case RiverDepthSounder.TransducerType:
                                        _samples[_sampleCount].depthSounder.transducerType = val.ToByte();
                                        break;
                                    case RiverDepthSounder.Pings:
                                        _samples[_sampleCount].depthSounder.pings = val.ToByte();
                                        break;
                                    case RiverDepthSounder.GoodPings:
                                        _samples[_sampleCount].depthSounder.goodPings = val.ToByte();
                                        break;
                                    case RiverDepthSounder.RangeUnits:
                                        _samples[_sampleCount].depthSounder.rangeUnits = val.ToByte();
                                        break;
                                    case RiverDepthSounder.Range:
                                        _samples[_sampleCount].depthSounder.range = val.ToUint();
                                        break;
                                    case RiverDepthSounder.RangeStd:
                                        _samples[_sampleCount].depthSounder.rangeStd = val.ToUshort();
                                        break;
                                    case RiverDepthSounder.Contrast:
                                        _samples[_sampleCount].depthSounder.contrast = val.ToShort();
                                        break;
                                    case RiverDepthSounder.Strength:
                                        _samples[_sampleCount].depthSounder.strength = val.ToShort();
                                        break;
                                    case RiverDepthSounder.AmpUnits:
                                        _samples[_sampleCount].depthSounder.ampUnits = val.ToByte();
                                        break;
                                    case RiverDepthSounder.Spare1:
                                        _samples[_sampleCount].depthSounder.spare1 = val.ToByte();
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            case RiverSin.RiverCompassSin:
                                // Compass readings go to compassData. All members except
                                // MagneticError are narrowed to signed shorts.
                                switch ((RiverCompass)field)
                                {
                                    case RiverCompass.MagneticError:
                                        _samples[_sampleCount].compassData.magneticError = val.ToFloat();
                                        break;
                                    case RiverCompass.TemperatureInC:
                                        _samples[_sampleCount].compassData.temperatureInC = val.ToShort();
                                        break;
                                    case RiverCompass.AcceleratorX:
                                        _samples[_sampleCount].compassData.acceleratorX = val.ToShort();
                                        break;
                                    case RiverCompass.AcceleratorY:
                                        _samples[_sampleCount].compassData.acceleratorY = val.ToShort();
                                        break;
                                    case RiverCompass.AcceleratorZ:
                                        _samples[_sampleCount].compassData.acceleratorZ = val.ToShort();
                                        break;
                                    case RiverCompass.MagneticsX:
                                        _samples[_sampleCount].compassData.magneticsX = val.ToShort();
                                        break;
                                    case RiverCompass.MagneticsY:
                                        _samples[_sampleCount].compassData.magneticsY = val.ToShort();
                                        break;
                                    case RiverCompass.MagneticsZ:
                                        _samples[_sampleCount].compassData.magneticsZ = val.ToShort();
                                        break;
                                    case RiverCompass.MagneticFlux:
                                        _samples[_sampleCount].compassData.magneticFlux = val.ToShort();
                                        break;
                                    case RiverCompass.PitchMinInDeg:
                                        _samples[_sampleCount].compassData.pitchMinInDeg = val.ToShort();
                                        break;
                                    case RiverCompass.PitchMaxIndeg:
                                        _samples[_sampleCount].compassData.pitchMaxIndeg = val.ToShort();
                                        break;
                                    case RiverCompass.RollMinInDeg:
                                        _samples[_sampleCount].compassData.rollMinInDeg = val.ToShort();
                                        break;
                                    case RiverCompass.RollMaxInDeg:
                                        _samples[_sampleCount].compassData.rollMaxInDeg = val.ToShort();
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            case RiverSin.RiverPcmStatsSin:
                                // PCM statistics go to pcmStatus. Voltages are floats and the base
                                // state is a ushort.
                                switch ((RiverPcmStats)field)
                                {
                                    case RiverPcmStats.PcmAvgVoltageInV:
                                        _samples[_sampleCount].pcmStatus.pcmAvgVoltageInV = val.ToFloat();
                                        break;
                                    case RiverPcmStats.PcmMinVoltageInV:
                                        _samples[_sampleCount].pcmStatus.pcmMinVoltageInV = val.ToFloat();
                                        break;
                                    case RiverPcmStats.BaseAvgVoltageInV:
                                        _samples[_sampleCount].pcmStatus.baseAvgVoltageInV = val.ToFloat();
                                        break;
                                    case RiverPcmStats.BaseMinVoltageInV:
                                        _samples[_sampleCount].pcmStatus.baseMinVoltageInV = val.ToFloat();
                                        break;
                                    case RiverPcmStats.BaseRssiInDbm:
                                        _samples[_sampleCount].pcmStatus.baseRSSIInDbm = val.ToShort();
                                        break;
                                    case RiverPcmStats.BaseState:
                                        _samples[_sampleCount].pcmStatus.baseState = val.ToUshort();
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            // A table whose Sin matches no section stores nothing, but its rows
                            // are still read and its bursts are still parsed.
                            default:
                                break;

                        }
                    }
                    else
                    {
                        // Reads every element of the array field by index into a variant array, so
                        // values[k] is element k. The read happens before the section is checked,
                        // so it also runs for positions that are later dropped.
                        PeldetroVariant[] values = Enumerable.Range(0, elementCount).Select(elementIndex => sample.ReadField(fieldInfo.Name ?? "", fieldInfo.UnitName, elementIndex)).ToArray();

                        // Array-valued fields. Where the target member is an array, it is replaced
                        // by a new array of the field's length, which discards any earlier
                        // contents, and is filled element by element.
                        switch ((RiverSin)structure.Sin)
                        {
                            case RiverSin.RiverSampleSin:
                                switch ((RiverSampleHeader)field)
                                {
                                    case RiverSampleHeader.Status:
                                        // The status array takes the field's length and stores
                                        // each element as a signed byte.
                                        _samples[_sampleCount].status = new sbyte[elementCount];
                                        for (int ix2 = 0; ix2 < elementCount; ix2++)
                                        {
                                            _samples[_sampleCount].status[ix2] = values[ix2].ToSbyte();
                                        }
                                        break;
                                    default: break;
                                }
                                break;
                            case RiverSin.RiverSystemSin:
                                switch ((RiverSystem)field)
                                {
                                    case RiverSystem.SerialNumber:
                                        // System arrays keep the field's length. The element type
                                        // differs per member: bytes for the serial number, ushorts
                                        // for frequency and RSSI reference, and ints for both
                                        // matrices.
                                        _samples[_sampleCount].system.serialNumber = new byte[elementCount];
                                        for (int ix2 = 0; ix2 < elementCount; ix2++)
                                        {
                                            _samples[_sampleCount].system.serialNumber[ix2] = values[ix2].ToByte();
                                        }
                                        break;
                                    case RiverSystem.Frequency:
                                        _samples[_sampleCount].system.frequency = new ushort[elementCount];
                                        for (int ix2 = 0; ix2 < elementCount; ix2++)
                                        {
                                            _samples[_sampleCount].system.frequency[ix2] = values[ix2].ToUshort();
                                        }
                                        break;
                                    case RiverSystem.InstrumentMatrix:
                                        _samples[_sampleCount].system.instrumentMatrix = new int[elementCount];
                                        for (int ix2 = 0; ix2 < elementCount; ix2++)
                                        {
                                            _samples[_sampleCount].system.instrumentMatrix[ix2] = values[ix2].ToInt();
                                        }
                                        break;
                                    case RiverSystem.EarthMatrix:
                                        _samples[_sampleCount].system.earthMatrix = new int[elementCount];
                                        for (int ix2 = 0; ix2 < elementCount; ix2++)
                                        {
                                            _samples[_sampleCount].system.earthMatrix[ix2] = values[ix2].ToInt();
                                        }
                                        break;
                                    case RiverSystem.RssiRef:
                                        _samples[_sampleCount].system.rssiRef = new ushort[elementCount];
                                        for (int ix2 = 0; ix2 < elementCount; ix2++)
                                        {
                                            _samples[_sampleCount].system.rssiRef[ix2] = values[ix2].ToUshort();
                                        }
                                        break;
                                    default: break;
                                }
                                break;
                            case RiverSin.RiverSurveySin:
                                switch ((RiverSurvey)field)
                                {
                                    case RiverSurvey.RotatedMeanVelocityInMs:
                                        // Survey vectors allocate elementCount slots but fill only
                                        // elements 0 and 1. A field therefore needs at least two
                                        // elements: with one element the write to index 1 throws
                                        // IndexOutOfRangeException, and elements beyond the second
                                        // stay 0f.
                                        _samples[_sampleCount].survey[_surveySampleCount].rotatedMeanVelocityInMs = new float[elementCount];
                                        _samples[_sampleCount].survey[_surveySampleCount].rotatedMeanVelocityInMs[0] = values[0].ToFloat();
                                        _samples[_sampleCount].survey[_surveySampleCount].rotatedMeanVelocityInMs[1] = values[1].ToFloat();
                                        break;
                                    case RiverSurvey.RotatedTopVelocityInMs:
                                        _samples[_sampleCount].survey[_surveySampleCount].rotatedTopVelocityInMs = new float[elementCount];
                                        _samples[_sampleCount].survey[_surveySampleCount].rotatedTopVelocityInMs[0] = values[0].ToFloat();
                                        _samples[_sampleCount].survey[_surveySampleCount].rotatedTopVelocityInMs[1] = values[1].ToFloat();
                                        break;
                                    case RiverSurvey.RotatedMidVelocityInMs:
                                        _samples[_sampleCount].survey[_surveySampleCount].rotatedMidVelocityInMs = new float[elementCount];
                                        _samples[_sampleCount].survey[_surveySampleCount].rotatedMidVelocityInMs[0] = values[0].ToFloat();
                                        _samples[_sampleCount].survey[_surveySampleCount].rotatedMidVelocityInMs[1] = values[1].ToFloat();
                                        break;
                                    case RiverSurvey.RotatedBotVelocityInMs:
                                        _samples[_sampleCount].survey[_surveySampleCount].rotatedBotVelocityInMs = new float[elementCount];
                                        _samples[_sampleCount].survey[_surveySampleCount].rotatedBotVelocityInMs[0] = values[0].ToFloat();
                                        _samples[_sampleCount].survey[_surveySampleCount].rotatedBotVelocityInMs[1] = values[1].ToFloat();
                                        break;
                                    case RiverSurvey.MeanFlowVelocityInMs:
                                        _samples[_sampleCount].survey[_surveySampleCount].meanFlowVelocityInMs = new float[elementCount];
                                        _samples[_sampleCount].survey[_surveySampleCount].meanFlowVelocityInMs[0] = values[0].ToFloat();
                                        _samples[_sampleCount].survey[_surveySampleCount].meanFlowVelocityInMs[1] = values[1].ToFloat();
                                        break;
                                    case RiverSurvey.StartPosition:
                                        _samples[_sampleCount].survey[_surveySampleCount].startPosition = new float[elementCount];
                                        _samples[_sampleCount].survey[_surveySampleCount].startPosition[0] = values[0].ToFloat();
                                        _samples[_sampleCount].survey[_surveySampleCount].startPosition[1] = values[1].ToFloat();
                                        break;
                                    case RiverSurvey.EndPosition:
                                        _samples[_sampleCount].survey[_surveySampleCount].endPosition = new float[elementCount];
                                        _samples[_sampleCount].survey[_surveySampleCount].endPosition[0] = values[0].ToFloat();
                                        _samples[_sampleCount].survey[_surveySampleCount].endPosition[1] = values[1].ToFloat();
                                        break;
                                    default: break;
                                }
                                break;
                            case RiverSin.RiverProfileScreenSin:
                                switch ((RiverProfileScreen)field)
                                {
                                    case RiverProfileScreen.VelocityMask:
                                        // The velocity mask keeps the field's length, one byte per
                                        // element.
                                        _samples[_sampleCount].profileScreen.velocityMask = new byte[elementCount];
                                        for (int elementIx = 0; elementIx < elementCount; elementIx++)
                                        {
                                            _samples[_sampleCount].profileScreen.velocityMask[elementIx] = values[elementIx].ToByte();
                                        }
                                        break;
                                    default: break;
                                }
                                break;
                            case RiverSin.RiverUserSetupSin:
                                switch ((RiverUserSetup)field)
                                {
                                    case RiverUserSetup.EdgeProfiles1:
                                        // EdgeProfiles1 and ShowEdgeDialog1 arrive here as one
                                        // two-element field. Element 0 goes to the first member
                                        // and element 1 to the second. The extra step keeps later
                                        // positions aligned: with field at 12 it becomes 13 here,
                                        // the step after this field makes it 14, and the next
                                        // field maps to DistanceToBank2.
                                        _samples[_sampleCount].userSetup.edgeProfiles1 = values[0].ToByte();
                                        field += 1;
                                        _samples[_sampleCount].userSetup.showEdgeDialog1 = values[1].ToByte();
                                        break;
                                    case RiverUserSetup.EdgeProfiles2:
                                        // Same merge for the second bank: position 17 also covers
                                        // 18, so the next field maps to StartEdge at 19.
                                        _samples[_sampleCount].userSetup.edgeProfiles2 = values[0].ToByte();
                                        field += 1;
                                        _samples[_sampleCount].userSetup.showEdgeDialog2 = values[1].ToByte();
                                        break;
                                    // An array at Spare1 stores nothing and takes no extra step.
                                    case RiverUserSetup.Spare1:
                                        break;
                                    case RiverUserSetup.CompassCalDuration:
                                        // An array at CompassCalDuration is taken to cover
                                        // CompassCalSpare2 as well. Nothing from it is stored, and
                                        // the skip makes the next field map to CompassCalM at 36.
                                        // In the single-value layout the duration is stored as an
                                        // int instead.
                                        field += 1;
                                        break;
                                    default: break;
                                }
                                break;
                            case RiverSin.RiverExtrapolationSin:
                                switch ((RiverExtrapolationSetup)field)
                                {
                                    case RiverExtrapolationSetup.Spare:
                                        break;
                                    case RiverExtrapolationSetup.PercentageTop:
                                        // PercentageTop arrives with SpareTop as two elements, and
                                        // with the skip the next field maps to ExponentTop at
                                        // position 4. PercentageBottom below does the same for
                                        // positions 8 and 9, so the field after it maps to
                                        // ExponentBottom at 10.
                                        _samples[_sampleCount].extrapolationSetup.percentageTop = values[0].ToByte();
                                        field += 1;
                                        _samples[_sampleCount].extrapolationSetup.spareTop = values[1].ToByte();
                                        break;
                                    case RiverExtrapolationSetup.PercentageBottom:
                                        _samples[_sampleCount].extrapolationSetup.percentageBottom = values[0].ToByte();
                                        field += 1;
                                        _samples[_sampleCount].extrapolationSetup.spareBottom = values[1].ToByte();
                                        break;
                                    default: break;
                                }
                                break;
                            case RiverSin.RiverProfileCellsSin:
                                switch ((RiverAdpProfileCells)field)
                                {
                                    case RiverAdpProfileCells.Vel:
                                        for (int elementIx = 0; elementIx < elementCount; elementIx++)
                                        {
                                            // Inside a profile-cell burst, each row is one cell
                                            // and element e is beam e, so vel[e][ix] collects beam
                                            // e's value for cell ix. The parent allocated these
                                            // arrays with four beam rows of burst.SampleCount
                                            // cells. A field must therefore carry at most four
                                            // elements, or the write runs past the beam rows and
                                            // throws. With fewer than four elements, the remaining
                                            // rows stay zero.
                                            _samples[_sampleCount].adpProfile.vel[elementIx][ix] = values[elementIx].ToShort();
                                        }
                                        break;
                                    case RiverAdpProfileCells.VelStd:
                                        for (int elementIx = 0; elementIx < elementCount; elementIx++)
                                        {
                                            _samples[_sampleCount].adpProfile.velStd[elementIx][ix] = values[elementIx].ToByte();
                                        }
                                        break;
                                    case RiverAdpProfileCells.VelCorrelation:
                                        for (int elementIx = 0; elementIx < elementCount; elementIx++)
                                        {
                                            _samples[_sampleCount].adpProfile.velCorrelation[elementIx][ix] = values[elementIx].ToByte();
                                        }
                                        break;
                                    case RiverAdpProfileCells.Amp:
                                        for (int elementIx = 0; elementIx < elementCount; elementIx++)
                                        {
                                            _samples[_sampleCount].adpProfile.amp[elementIx][ix] = values[elementIx].ToUshort();
                                        }
                                        
                                        break;
                                    default: break;
                                }
                                break;
                            case RiverSin.RiverBottomTrackSin:
                                switch ((RiverAdpBtrack)field)
                                {
                                    case RiverAdpBtrack.BeamRange:
                                        // Bottom-track per-beam arrays take the field's length.
                                        // Ranges are uints, velocities, contrast and strength are
                                        // signed shorts, and the standard deviations and recovered
                                        // flags are bytes.
                                        _samples[_sampleCount].adpBtrack.beamRange = new uint[elementCount];
                                        for (int elementIx = 0; elementIx < elementCount; elementIx++)
                                        {
                                            _samples[_sampleCount].adpBtrack.beamRange[elementIx] = values[elementIx].ToUint();
                                        }
                                        break;
                                    case RiverAdpBtrack.RangeStd:
                                        _samples[_sampleCount].adpBtrack.rangeStd = new byte[elementCount];
                                        for (int elementIx = 0; elementIx < elementCount; elementIx++)
                                        {
                                            _samples[_sampleCount].adpBtrack.rangeStd[elementIx] = values[elementIx].ToByte();
                                        }
                                        break;
                                    case RiverAdpBtrack.Vel:
                                        _samples[_sampleCount].adpBtrack.vel = new short[elementCount];
                                        for (int elementIx = 0; elementIx < elementCount; elementIx++)
                                        {
                                            _samples[_sampleCount].adpBtrack.vel[elementIx] = values[elementIx].ToShort();
                                        }
                                        break;
                                    case RiverAdpBtrack.VelStd:
                                        _samples[_sampleCount].adpBtrack.velStd = new byte[elementCount];
                                        for (int elementIx = 0; elementIx < elementCount; elementIx++)
                                        {
                                            _samples[_sampleCount].adpBtrack.velStd[elementIx] = values[elementIx].ToByte();
                                        }
                                        break;
                                    case RiverAdpBtrack.Contrast:
                                        _samples[_sampleCount].adpBtrack.contrast = new short[elementCount];
                                        for (int elementIx = 0; elementIx < elementCount; elementIx++)
                                        {
                                            _samples[_sampleCount].adpBtrack.contrast[elementIx] = values[elementIx].ToShort();
                                        }
                                        break;
                                    case RiverAdpBtrack.Strength:
                                        _samples[_sampleCount].adpBtrack.strength = new short[elementCount];
                                        for (int elementIx = 0; elementIx < elementCount; elementIx++)
                                        {
                                            _samples[_sampleCount].adpBtrack.strength[elementIx] = values[elementIx].ToShort();
                                        }
                                        break;
                                    case RiverAdpBtrack.Recovered:
                                        _samples[_sampleCount].adpBtrack.recovered = new byte[elementCount];
                                        for (int elementIx = 0; elementIx < elementCount; elementIx++)
                                        {
                                            _samples[_sampleCount].adpBtrack.recovered[elementIx] = values[elementIx].ToByte();
                                        }
                                        break;
                                    default: break;
                                }
                                break;
                            case RiverSin.RiverSensorsSin:
                                switch ((RiverAdpSensors)field)
                                {
                                    case RiverAdpSensors.BeamNoiseLevelInCounts:
                                        // The array form of the noise level keeps one short per
                                        // element, replacing the one-element array the
                                        // single-value form would have made.
                                        _samples[_sampleCount].adpSensors.beamNoiseLevelInCounts = new short[elementCount];
                                        for (int elementIx = 0; elementIx < elementCount; elementIx++)
                                        {
                                            _samples[_sampleCount].adpSensors.beamNoiseLevelInCounts[elementIx] = values[elementIx].ToShort();
                                        }
                                        break;
                                    default: break;
                                }
                                break;
                            default:
                                break;
                        }
                    }

                    // The counter advances after every field, including dropped ones, so a
                    // position without a case still consumes its slot.
                    field++;
                }

                // Per-row counters move after all of the row's fields are stored, so one survey,
                // edge-statistics or GPS-navigation row fills exactly one array slot. In a burst
                // of three survey rows, the counter reads 0, 1 and 2 while writing and ends at 3.
                // The next survey burst resets it when it allocates a new array.
                if (structure.Sin == (int)RiverSin.RiverSurveySin)
                {
                    _surveySampleCount += 1;
                }
                else if (structure.Sin == (int)RiverSin.RiverEdgeStatisticsSin)
                {
                    _edgeStatisticsSampleCount += 1;
                }
                else if (structure.Sin == (int)RiverSin.RiverGpsNavSin)
                {
                    _gpsNavSampleCount += 1;
                }

                // Bursts are nested tables attached to a row. Before recursing, the array-filling
                // sections get their arrays sized from the burst's SampleCount here, because the
                // recursive call writes those by index without allocating them.
                if (sample.Bursts != null)
                {
                    foreach (YdfBurstData burstData in sample.Bursts) 
                    {
                        // For each field position present in the cell structure, the matching
                        // array is allocated as four beam rows of burst.SampleCount cells.
                        // Example: a burst of 20 cells with four fields gives vel, velStd,
                        // velCorrelation and amp as 4 × 20 arrays. Positions beyond Amp are
                        // ignored. A structure with fewer fields leaves the later arrays as they
                        // were.
                        if (burstData.Sin == (int)RiverSin.RiverProfileCellsSin)
                        {
                            for (int cellsField = 0; cellsField < burstData.Structure.Fields.Length; cellsField++)
                            {
                                switch ((RiverAdpProfileCells)cellsField)
                                {
                                    case RiverAdpProfileCells.Vel:
                                        _samples[_sampleCount].adpProfile.vel = new short[4][];
                                        for (int i = 0; i < _samples[_sampleCount].adpProfile.vel.Length; i++)
                                        {
                                            _samples[_sampleCount].adpProfile.vel[i] = new short[burstData.SampleCount];
                                        }
                                        break;
                                    case RiverAdpProfileCells.VelStd:
                                        _samples[_sampleCount].adpProfile.velStd = new byte[4][];
                                        for (int i = 0; i < _samples[_sampleCount].adpProfile.velStd.Length; i++)
                                        {
                                            _samples[_sampleCount].adpProfile.velStd[i] = new byte[burstData.SampleCount];
                                        }
                                        break;
                                    case RiverAdpProfileCells.VelCorrelation:
                                        _samples[_sampleCount].adpProfile.velCorrelation = new byte[4][];
                                        for (int i = 0; i < _samples[_sampleCount].adpProfile.velCorrelation.Length; i++)
                                        {
                                            _samples[_sampleCount].adpProfile.velCorrelation[i] = new byte[burstData.SampleCount];
                                        }
                                        break;
                                    case RiverAdpProfileCells.Amp:
                                        _samples[_sampleCount].adpProfile.amp = new ushort[4][];
                                        for (int i = 0; i < _samples[_sampleCount].adpProfile.amp.Length; i++)
                                        {
                                            _samples[_sampleCount].adpProfile.amp[i] = new ushort[burstData.SampleCount];
                                        }
                                        break;
                                    default: break;
                                }
                            }
                        }
                        else if (burstData.Sin == (int)RiverSin.RiverSurveySin)
                        {
                            // Sizing the survey array to the burst's row count and resetting the
                            // counter lets the recursive call write rows 0 to SampleCount - 1. A
                            // second survey burst for the same record replaces the first burst's
                            // array. The edge-statistics and GPS-navigation bursts below follow
                            // the same pattern.
                            _samples[_sampleCount].survey = new RivSample.Survey[burstData.SampleCount];
                            _surveySampleCount = 0;
                        }
                        else if (burstData.Sin == (int)RiverSin.RiverEdgeStatisticsSin)
                        {
                            _samples[_sampleCount].edgeStatistics = new RivSample.EdgeStatistics[burstData.SampleCount];
                            _edgeStatisticsSampleCount = 0;
                        }
                        else if (burstData.Sin == (int)RiverSin.RiverGpsNavSin)
                        {
                            _samples[_sampleCount].gpsNav = new RivSample.GpsNav[burstData.SampleCount];
                            _gpsNavSampleCount = 0;
                        }

                        // The burst is parsed as a table of its own with the same instance state,
                        // so its rows write into _samples[_sampleCount] and any bursts of its own
                        // are handled one recursion level deeper. The burst's structure Sin
                        // decides which section it fills.
                        ParseTabledProcessedItem(burstData);

                        // The sample index advances only once the last burst has been parsed.
                        // Until then, every nested burst writes into the same RivSample.
                        if (ReferenceEquals(burstData, sample.Bursts[sample.Bursts.Length - 1]))
                        {
                            // Bursts has at least one element whenever this loop body runs, so the
                            // index Length - 1 is not negative here. Comparing by reference
                            // matches the exact burst object that was just parsed.
                            _sampleCount += 1;
                        }
                    }
                }
            }
        }
    }
}
