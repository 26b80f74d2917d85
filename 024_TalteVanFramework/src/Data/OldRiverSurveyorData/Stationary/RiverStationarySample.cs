/*
 * Holds one stationary-measurement sample as a plain mutable record: a class of public fields
 * whose nested structs group instrument, profile, bottom-track, GPS, sensor, station, screening
 * and result data. Nothing here reads, validates or fills the fields; callers populate them and
 * must allocate every array except status. Because the groups are structs, reading one out (for
 * example var g = sample.gps) gives a copy, so edits to g don't reach the sample, while array
 * fields inside a copied struct still refer to the same arrays.
 */
using System;

namespace TalteVan.Framework.Data.OldRiverSurveyorData.Stationary
{
    /// <summary>
    /// As a class, an instance is shared by reference, but its struct-typed fields are stored
    /// inline and start at their defaults: numeric members zero, DateTime members DateTime.MinValue
    /// and array members null.
    /// </summary>
    public class RiverStationarySample
    {
        public uint sampleNumber;
        /// <summary>
        /// Both timestamps stay DateTime.MinValue until assigned; nothing here relates them to each
        /// other or checks their order.
        /// </summary>
        public DateTime sampleTime;
        public DateTime actualSampleTime;
        public uint adpSampleNumber;
        public ushort process;
        public ushort step;
        /// <summary>
        /// The only field allocated up front, as 20 zeroed sbytes each in the range -128 to 127;
        /// assigning a new array replaces it, and its length need not be 20.
        /// </summary>
        public sbyte[] status = new sbyte[20];
        /// <summary>
        /// Inside this class the simple name System binds to the nested struct below, so a name
        /// such as System.Math written here would look in the struct; global::System reaches the
        /// namespace.
        /// </summary>
        public System system;
        /// <summary>
        /// Null until assigned. Because this is an array of structs, survey[0].totalInCms = 5f
        /// writes into the stored element in place, whereas copying an element to a local first and
        /// editing that local leaves the array unchanged.
        /// </summary>
        public Survey[] survey;
        public Summary summary;
        public SystemStatus systemStatus;
        public EdgeStatistics[] edgeStatistics;
        public Screen screen;
        public ProfileScreen profileScreen;
        public UserSetup userSetup;
        /// <summary>
        /// The struct type keeps the spelling ExtrpolationSetup while the field is spelled
        /// extrapolationSetup; both names must stay as they are for existing references to compile.
        /// </summary>
        public ExtrpolationSetup extrapolationSetup;
        public AdpProfile adpProfile;
        public AdpBtrack adpBtrack;
        public Gps gps;
        public GpsNav[] gpsNav;
        public AdpSensors adpSensors;
        public DepthSounder depthSounder;
        public StationSetup stationSetup;
        public StationMeasurement stationMeasurement;
        public MovingResults movingResults;
        public CompassData compassData;
        public PcmStatus pcmStatus;

        /// <summary>
        /// Per-beam arrays are null by default and their lengths are not tied to beams by any code
        /// here, so a reader must not assume vel.Length == beams. Since beams is a byte, the count
        /// tops out at 255.
        /// </summary>
        public struct AdpBtrack
        {
            public byte beams;
            public byte transducerType;
            public byte pings;
            public byte goodPings;
            public byte coordSystem;
            public byte rangeUnits;
            public byte velUnits;
            public byte ampUnits;
            public uint[] beamRange;
            public byte[] rangeStd;
            public short[] vel;
            public byte[] velStd;
            public short[] contrast;
            public short[] strength;
            public byte[] recovered;
            public uint range;
        }

        /// <summary>
        /// Scalar members are fixed-size, but the four jagged arrays need separate allocation of
        /// the outer array and of every inner row.
        /// </summary>
        public struct AdpProfile
        {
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
            public byte velocityProfileType;
            public byte ambiguityResolutionType;
            public byte ambiguityResolutionBeamSetId;
            public byte spare;
            /// <summary>
            /// Rows of a jagged array can differ in length; for example new short[4][] leaves four
            /// null rows, each of which needs its own new short[cells]. Values are limited to
            /// -32768 to 32767, unlike the double values in MovingResults.vel.
            /// </summary>
            public short[][] vel;
            public byte[][] velStd;
            public byte[][] velCorrelation;
            public short[][] amp;
        }

        /// <summary>
        /// Mixes float readings with integer fields such as soundSpeedInMms and pressureInMm; the
        /// unit is carried only by each name's suffix, so conversions are the caller's job.
        /// </summary>
        public struct AdpSensors
        {
            public float temperatureInDegC;
            public float salinityInPpt;
            public float headingInDeg;
            public float pitchInDeg;
            public float rollInDeg;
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
            /// <summary>
            /// Null by default; no length is fixed here.
            /// </summary>
            public byte[] spare1;
        }

        /// <summary>
        /// Every member is a fixed-size value type, so default(CompassData) is complete, with all
        /// readings zero and no arrays to allocate.
        /// </summary>
        public struct CompassData
        {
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
        }

        /// <summary>
        /// Fixed-size like CompassData; range is a uint while rangeStd is only a ushort, so it
        /// holds at most 65535.
        /// </summary>
        public struct DepthSounder
        {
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
        }

        /// <summary>
        /// Position members are ints named in millimetres, so each can reach 2,147,483,647 mm,
        /// about 2,147 km, before overflow. The sample stores these in an array with no length rule
        /// here.
        /// </summary>
        public struct EdgeStatistics
        {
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
        }

        public struct ExtrpolationSetup
        {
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
            public byte[] spare;
            public int discardCells;
            public float discardPercent;
        }

        /// <summary>
        /// Keeps raw GGA and VTG fields, each set flagged by its own valid byte, beside start and
        /// end positions. Hemisphere goes in separate int fields ggaNs and ggaEw next to the double
        /// coordinates.
        /// </summary>
        public struct Gps
        {
            public byte ggaValid;
            public uint ggaSystemTimeStamp;
            public uint ggaUtcTimeOfDay;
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
            public float vtgSpeedOverGroundA;
            public int vtgSogUnitsA;
            public float vtgSpeedOverGroundB;
            public int vtgSogUnitsB;
            public int vtgActiveModeInd;
            public uint systemTimeStampStart;
            public uint utcStart;
            public double latitudeStart;
            public double longitudeStart;
            public uint systemTimeStampEnd;
            public uint utcEnd;
            public double latitudeEnd;
            public double longitudeEnd;
            public int gsvSatellitesInView;
            public float rmcMagneticVarianceDegrees;
            /// <summary>
            /// UTC start and end are stored both as uint and as double, with utcDiffTime beside
            /// them; no code here keeps these copies consistent.
            /// </summary>
            public double utcStartInDouble;
            public double utcEndInDouble;
            public double utcDiffTime;
        }

        /// <summary>
        /// One entry per GPS record, held in the sample's gpsNav array; it pairs VTG and GGA
        /// timestamps but nothing here orders or matches them.
        /// </summary>
        public struct GpsNav
        {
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
            public uint ggaUtcTime;
        }

        /// <summary>
        /// Mixes float depths with double velocities and discharge; every array, including the
        /// jagged vel, velStd, velCorrelation and amp, starts null.
        /// </summary>
        public struct MovingResults
        {
            public float cellStartInM;
            public float cellSizeInM;
            public float sensorDepthInM;
            public float waterDepthInM;
            public float btDepthInM;
            public float vbDepthInM;
            /// <summary>
            /// A separate array from ProfileScreen.velocityMask; nothing here copies one into the
            /// other.
            /// </summary>
            public byte[] velocityMask;
            public double[] normalVelocityInMs;
            public float[] discharge;
            /// <summary>
            /// Cell indexes are plain ints with no range check, so callers must guard them before
            /// indexing the per-cell arrays.
            /// </summary>
            public int lastGoodCellIndex;
            public int validCellCount;
            public float dmgVerticalInM;
            public double utmStartX;
            public double utmStartY;
            public double utmEndX;
            public double utmEndY;
            public int firstGoodCellIndex;
            public double[] velocityInMs;
            public double totalInCms;
            public float[] rotatedMeanVelocityInMs;
            public double[][] vel;
            public byte[][] velStd;
            public byte[][] velCorrelation;
            public ushort[][] amp;
        }

        /// <summary>
        /// Fixed-size voltages and a signal level; default values read as zeros.
        /// </summary>
        public struct PcmStatus
        {
            public float pcmAvgVoltageInV;
            public float pcmMinVoltageInV;
            public float baseAvgVoltageInV;
            public float baseMinVoltageInV;
            public short baseRSSIInDbm;
            public ushort baseState;
        }

        public struct ProfileScreen
        {
            public byte[] velocityMask;
        }

        /// <summary>
        /// Four ushort fields, each holding 0 to 65535.
        /// </summary>
        public struct Screen
        {
            public ushort vertBeam;
            public ushort bottomTrackDepth;
            public ushort bottomTrackVelocity;
            public ushort hpr;
        }

        /// <summary>
        /// Discharge totals use double while speed, depth, width and percentage use float.
        /// </summary>
        public struct StationMeasurement
        {
            public float stationMeanSpeed;
            public float stationDepth;
            public float stationWidth;
            public double stationDischarge;
            public double totalDischarge;
            public float percentRatedDischarge;
        }
        
        /// <summary>
        /// Flags such as active, isEdge, enableCompass and isStationMeasurement are ints, not
        /// bools, so the type does not restrict them to 0 or 1.
        /// </summary>
        public struct StationSetup
        {
            public int active;
            public int isEdge;
            public int midLocationInTnthMm;
            public uint sensorDepthInTnthMm;
            public uint surfaceType;
            public uint iceDepthInTnthMm;
            public uint slushDepthInTnthMm;
            public uint iceThicknessInTnthMm;
            public uint userWaterDepthInThthMm;
            public float velocityCorrectionFactor;
            public int stationAvgTime;
            public int startLocationInTnthMm;
            public int endLocationInTnthMm;
            public int gaugeHeightInTnthMm;
            public int auxGaugeHeightInTnthMm;
            /// <summary>
            /// Stays DateTime.MinValue until assigned, which callers can treat as unset.
            /// </summary>
            public DateTime gaugeHeightObservationTime;
            public int enableCompass;
            public int isIslandEdge;
            public ushort screeningDistanceInTnthMm;
            public ushort stationSampleCount;
            public ushort stationId;
            public ushort stationNumber;
            public int isStationMeasurement;
            public ushort stationInvalidSamples;
            public byte useGps;
            public byte spare;
            /// <summary>
            /// Repeats the top, bottom and discard members of ExtrpolationSetup under Top and Bot
            /// names; nothing here copies between the two structs, so both must be filled if both
            /// are read.
            /// </summary>
            public byte fitTypeTop;
            public byte entireProfileTop;
            public byte percentageTop;
            public byte extraSpareTop;
            public float exponentTop;
            public int cellsTop;
            public byte fitTypeBot;
            public byte entireProfileBot;
            public byte percentageBot;
            public byte extraSpareBot;
            public float exponentBot;
            public int cellsBot;
            public byte discardType;
            /// <summary>
            /// Null by default, like every spare byte array in these structs.
            /// </summary>
            public byte[] extraSpare3;
            public int discardCells;
            public float discardPercent;
        }

        /// <summary>
        /// Holds only the water depth; other depths sit in MovingResults and DepthSounder with no
        /// link to this one.
        /// </summary>
        public struct Summary
        {
            public float waterDepthInM;
        }

        /// <summary>
        /// Scalar totals are floats, while startPosition and endPosition are float arrays of
        /// unspecified length and the latitude and longitude pairs are doubles.
        /// </summary>
        public struct Survey
        {
            public float areaInM3;
            public float topInCms;
            public float midInCms;
            public float botInCms;
            public float totalInCms;
            public float leftInCms;
            public float rightInCms;
            public float[] rotatedMeanVelocityInMs;
            public float[] rotatedTopVelocityInMs;
            public float[] rotatedMidVelocityInMs;
            public float[] rotatedBotVelocityInMs;
            public float boatSpeedInMs;
            public float waterSpeedInMs;
            public float[] meanFlowVelocityInMs;
            public float meanFlowAngleInDeg;
            public float startTrackDistInM;
            public float endTrackDistInM;
            public float trackDMGInM;
            public float[] startPosition;
            public float[] endPosition;
            public double startLatitude;
            public double startLongitude;
            public double endLatitude;
            public double endLongitude;
            public float startTrackDMGInM;
        }

        /// <summary>
        /// Holds identifiers and matrices as arrays with no fixed length; serialNumber is raw
        /// bytes, not a string.
        /// </summary>
        public struct System
        {
            public byte[] serialNumber;
            public byte firmwareVersion;
            public byte firmwareRevision;
            public byte nXdcrConfigs;
            public byte compassRevision;
            public ushort[] frequency;
            public int[] instrumentMatrix;
            public int[] earthMatrix;
            public ushort[] rssiRef;
            public byte enableSmartPulse;
            public byte enableStationaryMethod;
            public byte spare1;
            public byte spare2;
        }

        /// <summary>
        /// Status codes are bytes with no meanings given here; lastGoodCellIndex is an sbyte (-128
        /// to 127), while MovingResults.lastGoodCellIndex is a separate int and the two are not
        /// synchronised.
        /// </summary>
        public struct SystemStatus
        {
            public float batteryVoltageInV;
            public byte wirelessConnectState;
            public byte btStatus;
            public byte depthStatus;
            public byte gpsGgaStatus;
            public byte gpsVtgStatus;
            public byte systemStatus;
            public byte goodCells;
            public sbyte lastGoodCellIndex;
        }

        /// <summary>
        /// Groups the user settings, compass calibration, system test and set-time results by name
        /// prefix within one struct; every byte and short array is null until the caller sizes it.
        /// </summary>
        public struct UserSetup
        {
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
            public byte[] edgeSpare1;
            public float distanceToBank2;
            public float estimatedQ2;
            public ushort method2;
            public byte[] edgeSpare2;
            public ushort startEdge;
            public ushort screeningDistanceInMm;
            /// <summary>
            /// Stored as a double; StationMeasurement.percentRatedDischarge is a separate float,
            /// and no code here derives one from the other.
            /// </summary>
            public double ratedDischargeInCms;
            public int stationaryDischargeMethod;
            public float transducerDepthInM;
            public float screeningDistanceInM;
            public byte disableAutoVelocity;
            public byte measurementQuality;
            public float userTemperatureInC;
            public float fixedSoundSpeed;
            public byte useMeasuredTemperature;
            public byte useFixedSoundSpeed;
            public float waterTemperatureInC;
            public byte[] extraBytes;

            /// <summary>
            /// Calibration members share the compassCal_ prefix; compassCal_Time defaults to
            /// DateTime.MinValue.
            /// </summary>
            public byte compassCal_H;
            public byte compassCal_V;
            public byte compassCal_Q;
            public byte compassCal_Type;
            public int compassCal_Duration;
            public byte[] compassCal_Spare2;
            public float compassCal_M;
            public DateTime compassCal_Time;

            /// <summary>
            /// Test results share the systemTest_ prefix; systemTest_NoiseLevel is an array of
            /// unfixed length.
            /// </summary>
            public short systemTest_Battery;
            public short systemTest_Digital;
            public short systemTest_Compass;
            public short systemTest_TemperatureSensor;
            public short systemTest_BtLink;
            public short systemTest_BtRSSI;
            public short[] systemTest_NoiseLevel;
            public byte[] systemTest_Spare;
            public DateTime systemTest_Time;

            /// <summary>
            /// Set-time members keep previous and new times side by side; both default to
            /// DateTime.MinValue until written.
            /// </summary>
            public byte setTime_Status;
            public byte[] setTime_Spare;
            public DateTime setTime_PreviousTime;
            public DateTime setTime_NewTime;
            public byte[] spare;
        }
    }
}
