/*
 * Holds one moving-boat sample from the older river surveyor format. The class has public fields,
 * and its nested structs use sequential layout with one-byte packing, so within each struct the
 * order and size of the fields fix its binary layout with no padding.
 * RiverSampleFromRivSample.GenerateRiverSample reads these fields and scales their raw integers
 * into base units for a RiverSample: millimetres, millimetres per second, tenths of a decibel,
 * hundredths of a degree and milliseconds. Arrays declared without an initializer stay null until
 * assigned. The converter reads the Length of gpsNav and of the arrays inside adpProfile and
 * adpBtrack, so those must be filled before conversion.
 */
using System;
using System.Runtime.InteropServices;

namespace TalteVan.Framework.Data.OldRiverSurveyorData.MovingBoat {

    // ReSharper disable FieldCanBeMadeReadOnly.Global

    public class RivSample {

        /// <summary>
        /// The converter casts this to int for the RiverSample sample number.
        /// </summary>
        public uint sampleNumber;
        /// <summary>
        /// The converter only re-tags this and actualSampleTime as UTC with DateTime.SpecifyKind,
        /// which keeps the ticks unchanged, so both must already hold UTC clock readings.
        /// </summary>
        public DateTime sampleTime;
        public DateTime actualSampleTime;
        public uint adpSampleNumber;
        public ushort process;
        public ushort step;
        /// <summary>
        /// Written as RivSample.System because, inside this class, the simple name System resolves
        /// to the nested struct rather than to the System namespace.
        /// </summary>
        public RivSample.System system;
        /// <summary>
        /// SizeConst fixes the unmanaged length at 20 bytes, and the initializer creates a managed
        /// array of that same length.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public sbyte[] status = new sbyte[20];
        public Survey[] survey;
        public Summary summary;
        public SystemStatus systemStatus;
        public EdgeStatistics[] edgeStatistics;
        public Screen screen;
        public ProfileScreen profileScreen;
        public UserSetup userSetup;
        public ExtrpolationSetup extrapolationSetup;
        public AdpProfile adpProfile;
        public AdpBtrack adpBtrack;
        public Gps gps;
        /// <summary>
        /// The converter turns each element into one GpsCombinedDataRecord in the same order. An
        /// empty array gives an empty collection, while a null array throws when its Length is
        /// read.
        /// </summary>
        public GpsNav[] gpsNav;
        public AdpSensors adpSensors;
        public DepthSounder depthSounder;
        public CompassData compassData;
        public PcmStatus pcmStatus;

        /// <summary>
        /// Bottom-track readings with fixed arrays of four entries. The converter maps each array
        /// to a collection of the same length. beamRange is taken as millimetres and vel as
        /// millimetres per second, where 32767 becomes NaN. velStd is taken as millimetres per
        /// second, contrast and strength as (raw − 100) / 10 dB, and recovered as percent. With
        /// Pack=1, beamRange starts right after the eight single-byte fields with no padding before
        /// it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct AdpBtrack {
            public byte beams;
            public byte transducerType;
            public byte pings;
            public byte goodPings;
            public byte coordSystem;
            public byte rangeUnits;
            public byte velUnits;
            public byte ampUnits;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public uint[] beamRange;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] rangeStd;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public short[] vel;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] velStd;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public short[] contrast;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public short[] strength;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] recovered;
            public uint range;
        };

        /// <summary>
        /// Profile settings followed by per-beam, per-cell data. The converter converts the lengths
        /// named InMm from millimetres and passes ambiguityVelocityInMs through unchanged. The four
        /// jagged arrays are indexed [beam][cell]. The converter takes the beam count from
        /// vel.Length and the cell count from each inner array's own Length, not from the cells
        /// field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct AdpProfile {
            public byte beams;
            public byte transducerType;
            public byte coordSystem;
            public byte cells;
            public ushort transducerDepthInMm;
            public ushort pings;
            public ushort transmitLengthInMm;
            public ushort blankDistanceInMm;
            public ushort cellSizeInMm;
            public byte velUnits;
            public byte ampUnits;
            public uint cellStartInMm;
            public float ambiguityVelocityInMs;
            /// <summary>
            /// The converter passes this byte to ProfileTypeExtensions.FromRiverSurveyorProfileType
            /// to choose the profile type of the AdpData.
            /// </summary>
            public byte velocityProfileType;
            public byte ambiguityResolutionType;
            public byte ambiguityResolutionBeamSetId;
            public byte spare;
            /// <summary>
            /// Raw velocities in millimetres per second. A cell value of 32767, the largest short,
            /// becomes NaN in the converter instead of a speed.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = UnmanagedType.ByValArray)]
            public short[][] vel;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = UnmanagedType.ByValArray)]
            public byte[][] velStd;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = UnmanagedType.ByValArray)]
            public byte[][] velCorrelation;
            /// <summary>
            /// The converter treats amplitudes as tenths of a decibel, so 250 becomes 25 dB, and a
            /// value of 32767 becomes NaN.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = UnmanagedType.ByValArray)]
            public ushort[][] amp;
        };

        /// <summary>
        /// Instrument sensor block. The converter passes the angle fields in degrees, temperature
        /// in Celsius, salinity on the practical salinity scale and soundSpeedInMms as millimetres
        /// per second.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct AdpSensors {
            public float temperatureInDegC;
            public float salinityInPpt;
            /// <summary>
            /// A heading within 0.01 of 655.35 (65535 / 100) becomes NaN in the converter's compass
            /// data.
            /// </summary>
            public float headingInDeg;
            public float pitchInDeg;
            public float rollInDeg;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public short[] beamNoiseLevelInCounts;
            public int soundSpeedInMms;
            public uint pressureInMm;
            public ushort tempSamples;
            public ushort pressSamples;
            public ushort compassSamples;
            public ushort stdPressInMm;
            public float stdHeadingInDeg;
            public float stdPitchInDeg;
            public float stdRollInDeg;
            public float stdTempInC;
            public byte sensorOrientation;
            public byte headingSource;
            /// <summary>
            /// The converter reads this as hundredths of a degree, so 4512 gives 45.12°. A value of
            /// 65535, the largest ushort, becomes NaN in both the GPS summary and every GPS
            /// navigation record.
            /// </summary>
            public ushort hdtHeading;
        };

        /// <summary>
        /// The converter reads magneticError as a percentage and temperature as Celsius. It groups
        /// the accelerometer axes and the magnetometer axes into two XyzData values, each converted
        /// as counts.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct CompassData {
            public float magneticError;
            public short temperatureInC;
            public short acceleratorX;
            public short acceleratorY;
            public short acceleratorZ;
            public short magneticsX;
            public short magneticsY;
            public short magneticsZ;
            public short magneticFlux;
            public short pitchMinInDeg;
            public short pitchMaxIndeg;
            public short rollMinInDeg;
            public short rollMaxInDeg;
        };

        /// <summary>
        /// Vertical-beam block. The converter reads range and rangeStd as millimetres, and passes
        /// contrast and strength directly as decibels, without the bottom-track offset and scaling.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct DepthSounder {
            public byte transducerType;
            public byte pings;
            public byte goodPings;
            public byte rangeUnits;
            public uint range;
            public ushort rangeStd;
            public short contrast;
            public short strength;
            public byte ampUnits;
            public byte spare1;
        };

        /// <summary>
        /// Ten ints followed by four bytes give a 44-byte record under Pack=1. The position fields
        /// are whole millimetres.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct EdgeStatistics {
            public int sampleNumber;
            public int navEastInMM;
            public int navNorthInMM;
            public int navUpInMM;
            public int navMaxEastInMM;
            public int navMaxNorthInMM;
            public int navMaxUpInMM;
            public int navMinEastInMM;
            public int navMinNorthInMM;
            public int navMinUpInMM;
            public byte btPg;
            public byte vbPg;
            public byte twoCellPg;
            public byte spare;
        };

        /// <summary>
        /// The top and bottom groups have the same shape: fit type, entire-profile flag,
        /// percentage, spare byte, exponent and cell count. A change to one group usually belongs
        /// in the other as well.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct ExtrpolationSetup {
            public byte fitTypeTop;
            public byte entireProfileTop;
            public byte percentageTop;
            public byte spareTop;
            public float exponentTop;
            public int cellsTop;
            public byte fitTypeBottom;
            public byte entireProfileBottom;
            public byte percentageBottom;
            public byte spareBottom;
            public float exponentBottom;
            public int cellsBottom;
            public byte discardType;
            /// <summary>
            /// The three spare bytes after discardType put discardCells four bytes after the start
            /// of discardType.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] spare;
            public int discardCells;
            public float discardPercent;
        };

        /// <summary>
        /// Holds GGA and VTG sentence fields plus start and end fixes. The converter reads every
        /// system timestamp and integer UTC value as milliseconds and ggaDiffAge as seconds.
        /// Latitude and longitude pass through unchanged.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct Gps {
            public byte ggaValid;
            public uint ggaSystemTimeStamp;
            public int ggaUtcTimeOfDay;
            public double ggaLatitude;
            public int ggaNs;
            public double ggaLongtitude;
            public int ggaEw;
            public int ggaFixQuality;
            public int ggaSateliteCount;
            public float ggaHorizDilution;
            public float ggaAltitude;
            public int ggaAltUnit;
            public float ggaHeightOfGeoid;
            public int ggaHeightUnit;
            public float ggaDiffAge;
            public int ggaDiffStationID;
            public byte vtgValid;
            public uint vtgSystemTimeStamp;
            public float vtgTrackMadeGoodA;
            public int vtgTmgRefA;
            public float vtgTrackMadeGoodB;
            public int vtgTmgRefB;
            /// <summary>
            /// vtgSpeedOverGroundA is not used for speed. The converter builds the VtgData speed
            /// from vtgSpeedOverGroundB, read as kilometres per hour.
            /// </summary>
            public float vtgSpeedOverGroundA;
            public int vtgSogUnitsA;
            public float vtgSpeedOverGroundB;
            public int vtgSogUnitsB;
            public int vtgActiveModeInd;
            public uint systemTimeStampStart;
            public int utcStart;
            public double latitudeStart;
            public double longitudeStart;
            public uint systemTimeStampEnd;
            public int utcEnd;
            public double latitudeEnd;
            public double longitudeEnd;
            public int gsvSatellitesInView;
            public float rmcMagneticVarianceDegrees;
            /// <summary>
            /// The converter uses these double UTC times in milliseconds when they are non-zero,
            /// and falls back to the integer utcStart or utcEnd only when they are exactly 0.
            /// </summary>
            public double utcStartInDouble;
            public double utcEndInDouble;
            public double utcDiffTime;
        };

        /// <summary>
        /// One combined GGA and VTG record. The converter reads timestamps and ggaUtcTime as
        /// milliseconds, altitude as metres, track angles as degrees and vtgSogMPS as metres per
        /// second.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct GpsNav {
            public uint vtgTimeStamp;
            public float vtgTmgTrue;
            public float vtgTmgMag;
            public float vtgSogMPS;
            public int vtgMode;
            public uint ggaTimeStamp;
            public double ggaLatitude;
            public double ggaLongitude;
            public int ggaQuality;
            public float ggaAltitude;
            public double ggaUtcTime;
        };

        /// <summary>
        /// When pcmAvgVoltageInV is above 0, the converter uses it as the battery voltage and
        /// passes 1 as the third SystemStatusData argument. Otherwise it uses
        /// systemStatus.batteryVoltageInV and passes 0.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct PcmStatus {
            public float pcmAvgVoltageInV;
            public float pcmMinVoltageInV;
            public float baseAvgVoltageInV;
            public float baseMinVoltageInV;
            public short baseRSSIInDbm;
            public ushort baseState;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct ProfileScreen {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] velocityMask;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct Screen {
            public ushort vertBeam;
            public ushort bottomTrackDepth;
            public ushort bottomTrackVelocity;
            public ushort hpr;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct Summary {
            public float waterDepthInM;
        };

        /// <summary>
        /// rotatedMeanVelocityInMs holds 4 × 4 = 16 floats, while the top, mid and bottom arrays
        /// hold 4 each. startPosition and endPosition hold two floats each.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct Survey {
            public float areaInM3;
            public float topInCms;
            public float midInCms;
            public float botInCms;
            public float totalInCms;
            public float leftInCms;
            public float rightInCms;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4 * 4)]
            public float[] rotatedMeanVelocityInMs;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public float[] rotatedTopVelocityInMs;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public float[] rotatedMidVelocityInMs;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public float[] rotatedBotVelocityInMs;
            public float boatSpeedInMs;
            public float waterSpeedInMs;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public float[] meanFlowVelocityInMs;
            public float meanFlowAngleInDeg;
            public float startTrackDistInM;
            public float endTrackDistInM;
            public float trackDMGInM;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public float[] startPosition;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public float[] endPosition;
            public double startLatitude;
            public double startLongitude;
            public double endLatitude;
            public double endLongitude;
            public float startTrackDMGInM;
        };

        /// <summary>
        /// serialNumber is eight raw bytes. instrumentMatrix and earthMatrix each store a 4 × 4
        /// grid as 16 consecutive ints.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct System {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] serialNumber;
            public byte firmwareVersion;
            public byte firmwareRevision;
            public byte nXdcrConfigs;
            public byte compassRevision;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public ushort[] frequency;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4 * 4)]
            public int[] instrumentMatrix;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4 * 4)]
            public int[] earthMatrix;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public ushort[] rssiRef;
            public byte enableSmartPulse;
            public byte enableStationaryMethod;
            public byte enableRawOutputVelocity;
            public byte enableExternalHeading;
        };

        /// <summary>
        /// The converter passes wirelessConnectState and systemStatus to SystemStatusData as ints.
        /// batteryVoltageInV is used only when the PCM average voltage is not above 0.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct SystemStatus {
            public float batteryVoltageInV;
            public byte wirelessConnectState;
            public byte btStatus;
            public byte depthStatus;
            public byte gpsGgaStatus;
            public byte gpsVtgStatus;
            public byte systemStatus;
            public byte goodCells;
            public sbyte lastGoodCellIndex;
        };

        /// <summary>
        /// Fields ending in 1 and 2 describe the two edges with the same layout. The spare byte
        /// arrays keep each later field at its offset, so resizing or removing one shifts
        /// everything after it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct UserSetup {
            public ushort avgInterval;
            public ushort samplesPerBurst;
            public byte coordinateSystem;
            public byte velocityReference;
            public byte trackReference;
            public byte depthReference;
            public float transectAzimuthInDeg;
            public float userSalinityInPpt;
            public float magneticDeclinationInDeg;
            public float distanceToBank1;
            public float estimatedQ1;
            public ushort method1;
            public byte edgeProfiles1;
            public byte showEdgeDialog1;
            public float distanceToBank2;
            public float estimatedQ2;
            public ushort method2;
            public byte edgeProfiles2;
            public byte showEdgeDialog2;
            public ushort startEdge;
            public ushort screeningDistanceInMm;
            public double ratedDischargeInCms;
            public byte disableAutoVelocity;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] spare1;
            public float userTemperatureInC;
            public float fixedSoundSpeed;
            public byte useMeasuredTemperature;
            public byte useFixedSoundSpeed;
            public byte useCompositeTracks;
            public byte colorCodeStatus;
            public byte compassCal_H;
            public byte compassCal_V;
            public byte compassCal_Q;
            public byte compassCal_Type;
            public int compassCal_Duration;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] compassCal_Spare2;
            public float compassCal_M;
            public DateTime compassCal_Time;
            public short systemTest_Battery;
            public short systemTest_Digital;
            public short systemTest_Compass;
            public short systemTest_TemperatureSensor;
            public short systemTest_BtLink;
            public short systemTest_BtRSSI;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public short[] systemTest_NoiseLevel;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] systemTest_Spare;
            public DateTime systemTest_Time;
            public byte setTime_Status;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] setTime_Spare;
            public DateTime setTime_PreviousTime;
            public DateTime setTime_NewTime;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] spare;
            public float headingCorrectionInDeg;
            public byte gpsApplication;
            public byte gpsConnectedStatus;
            public byte measurementMethodStatus;
            public byte enableSnrSwitching;
            public float hdtHeadingCorrection;
            public float offsetXInM;
            public float offsetYInM;
            public int startGaugeHeightInM;
            public int endGaugeHeightInM;
            public DateTime startGaugeHeightObservationTime;
            public DateTime endGaugeHeightObservationTime;
        };


    }
    // ReSharper restore FieldCanBeMadeReadOnly.Global
}
