using System;

namespace CALDAREX.Systems.RiverSurveyor
{
    /// <summary>
    /// One sample of the first-generation instrument, a plain holder of public fields with no logic
    /// of its own. Nested structs group the readings by source, and every array field starts null
    /// except status, so readers must allocate or null-check before indexing.
    /// </summary>
    public class RiverSample
    {
        public UInt32 sampleNumber;
        public DateTime sampleTime;
        public DateTime actualSampleTime;
        public UInt32 adpSampleNumber;
        public UInt16 process;
        public UInt16 step;
        /// <summary>
        /// The field type is the nested struct System, which hides the System namespace inside this
        /// class, so references to platform types here must use the fully qualified global::System
        /// form.
        /// </summary>
        public System system;  //  System is a structure that defines system parameters

        /// <summary>
        /// Survey and edgeStatistics are arrays whose length the code does not fix, so any count
        /// has to come from whoever fills them.
        /// </summary>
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
        public GpsNav[] gpsNav;
        public AdpSensors adpSensors;
        public DepthSounder depthSounder;
        public CompassData compassData;
        public PcmStatus pcmStatus;
        /// <summary>
        /// This is the only array given a size here: 20 signed bytes, allocated afresh for every
        /// sample. Reassigning it can change that length.
        /// </summary>
        public sbyte[] status = new sbyte[20];

        public struct AdpBtrack
        {
            /// <summary>
            /// The per-beam arrays below hold one entry per beam, so their lengths should match
            /// this count. Nothing here enforces that.
            /// </summary>
            public byte beams;		/* Should be 4 (?)	*/
            public byte transducerType;
            public byte pings;
            public byte goodPings;
            public byte coordSystem;	/* Earth or instrument 	*/
            public byte rangeUnits;
            public byte velUnits;
            public byte ampUnits;
            public UInt32[] beamRange;	/* The four beam ranges	*/
            public byte[] rangeStd;	/* All are in mm		*/
            public Int16[] vel;		/* (mm/s)		*/
            public byte[] velStd;		/* Standard deviations	*/
            public Int16[] contrast;	/*  */
            public Int16[] strength;	/* Average cell strenth */
            public byte[] recovered;	/* Bottom track recovery */
            /// <summary>
            /// This single range is kept apart from beamRange, which holds one value per beam.
            /// </summary>
            public UInt32 range;       /* Used for edge ranges */
        }

        public struct AdpProfile
        {
            public byte beams;		/* Should be 4 (?)	*/
            public byte transducerType;
            public byte coordSystem;	/* Earth, Instrument, Beam */
            /// <summary>
            /// Cells is a byte, so a profile holds at most 255 bins. The jagged arrays below are
            /// expected to carry one row per beam or cell.
            /// </summary>
            public byte cells;		/* Number of bins in profile */
            public UInt16 transducerDepthInMm;
            public UInt16 pings;
            public UInt16 transmitLengthInMm;
            public UInt16 blankDistanceInMm;
            public UInt16 cellSizeInMm;
            public byte velUnits;
            public byte ampUnits;
            /// <summary>
            /// This is a 32-bit field, unlike the 16-bit millimetre fields above, so the start
            /// distance can exceed 65535 mm.
            /// </summary>
            public UInt32 cellStartInMm;		/* start of the bins from xducer (mm) */
            /// <summary>
            /// The name says metres per second while the trailing comment says mm/s. Check the
            /// producer before scaling this value.
            /// </summary>
            public float ambiguityVelocityInMs;	/* PRF (mm/s)			*/
            public byte velocityProfileType;	/* 0=BEAM,1=INST,3=EARTH */
            public byte ambiguityResolutionType;	/* Treat Three beam or VB as a special BSID	*/
            public byte ambiguityResolutionBeamSetId;	/* 0..MAX_BEAM_SETUP_CONFIG_INDEX=BSID
                     			       		   MAX_BEAM_SETUP_CONFIG_INDEX=Vertical Beam
                 			       		   MAX_BEAM_SETUP_CONFIG_INDEX+1=Three beam	*/
            public byte spare;
            /// <summary>
            /// Jagged arrays: each inner array is allocated separately, so rows may differ in
            /// length or be null.
            /// </summary>
            public Int16[][] vel;
            public byte[][] velStd;		/* Standard deviations (base on burst or average) */
            public byte[][] velCorrelation;	/* Error velocity */
            public UInt16[][] amp;
        }

        public struct AdpSensors
        {
            public float temperatureInDegC;
            public float salinityInPpt;
            public float headingInDeg;
            public float pitchInDeg;
            public float rollInDeg;
            public Int16[] beamNoiseLevelInCounts; /* Numeric value */
            /// <summary>
            /// This value is in mm/s as an integer. For example, 1480000 means 1480 m/s.
            /// </summary>
            public Int32 soundSpeedInMms;		/* calculated from SS,T,and S (for AA its SS at ADCP)(mm/s)	*/
            public UInt32 pressureInMm;
            public UInt16 tempSamples;
            public UInt16 pressSamples;
            public UInt16 compassSamples;
            /// <summary>
            /// Standard deviation of pressure, in mm. As a UInt16 it tops out at 65535 mm.
            /// </summary>
            public UInt16 stdPressInMm;		/* std.dev of pressure	*/
            public float stdHeadingInDeg;	/* heading st.dev	*/
            public float stdPitchInDeg;
            public float stdRollInDeg;
            public float stdTempInC;
            public byte sensorOrientation;	/* Upward or Downward */
            public byte headingSource;		/* 0=Internal, 2=To External PC, 3=Form External PC	*/
            public UInt16 hdtHeading;
        }

        public struct CompassData
        {
            public float magneticError;              /* Magnetic field anomaly error (percent)         */
            public Int16 temperatureInC;                 /* In sensor case [C]                           */
            public Int16 acceleratorX;                    /* Accelerometer measurements [milli-gee]       */
            public Int16 acceleratorY;
            public Int16 acceleratorZ;
            public Int16 magneticsX;                     /* Magnetometer measurements [milli-gauss]      */
            public Int16 magneticsY;
            public Int16 magneticsZ;
            public Int16 magneticFlux;	             /* Earth Field Strength [nano-gauss]	     */
            public Int16 pitchMinInDeg;                  /* Min/Max values of pitch/roll [deg] */
            public Int16 pitchMaxIndeg;
            public Int16 rollMinInDeg;
            public Int16 rollMaxInDeg;
        }

        public struct DepthSounder
        {
            public byte transducerType;
            public byte pings;
            public byte goodPings;
            public byte rangeUnits;
            public UInt32 range;
            public UInt16 rangeStd;
            public Int16 contrast;
            public Int16 strength;
            public byte ampUnits;
            public byte spare1;
        }

        public struct EdgeStatistics
        {
            public Int32 sampleNumber;
            public Int32 navEastInMM;		/* East position (mm), from nav 	*/
            public Int32 navNorthInMM;		/* North position (mm), from nav 	*/
            public Int32 navUpInMM;		/* Up position (mm), from nav 	*/
            public Int32 navMaxEastInMM;
            public Int32 navMaxNorthInMM;
            public Int32 navMaxUpInMM;
            public Int32 navMinEastInMM;
            public Int32 navMinNorthInMM;
            public Int32 navMinUpInMM;
            public byte btPg;
            public byte vbPg;
            public byte twoCellPg;
            public byte spare;
        }

        public struct ExtrpolationSetup
        {
            /// <summary>
            /// The comment lists -1 as a value, but the field is an unsigned byte, so -1 is stored
            /// as 255.
            /// </summary>
            public byte fitTypeTop;          /* -1 no extrap., 0 no slip, 1 power, 2 linear */
            public byte entireProfileTop;
            public byte percentageTop;
            public byte spareTop;
            public float exponentTop;    /* Exponent for power law fit top (typ. 0.10-0.50 class III) */
            public int cellsTop;        /* Numer of cells for linear fit (typ 5 special) */
            /// <summary>
            /// The same signed-versus-byte caveat as fitTypeTop applies here: -1 arrives as 255.
            /// </summary>
            public byte fitTypeBottom;       /* -1 no extrap., 0 no slip, 1 power, 2 w*/
            public byte entireProfileBottom;
            public byte percentageBottom;
            public byte spareBottom;
            public float exponentBottom; /* Exponent for power law fit, bottom */
            public Int32 cellsBottom;       /* Numer of cells for linear fit */
            public byte discardType;         /* 1=Cell, 0=Percentage	*/
            /// <summary>
            /// The length is not set here. It is allocated by the filler or left null.
            /// </summary>
            public byte[] spare;
            public Int32 discardCells;      /* Discard cells */
            public float discardPercent; /* Discard %	*/
        }

        public struct Gps
        {
            public byte ggaValid;
            public DateTime ggaSystemTimeStamp;
            /// <summary>
            /// The UTC time of day is held as an integer, separate from the DateTime stamp taken on
            /// the system clock.
            /// </summary>
            public Int32 ggaUtcTimeOfDay;
            public double ggaLatitude;		/* Degress */
            /// <summary>
            /// The hemisphere is kept apart from the latitude, so whether the latitude is already
            /// signed depends on the producer.
            /// </summary>
            public Int32 ggaNs;			/* Direction N/S */
            public double ggaLongtitude;		/* Degrees */
            public Int32 ggaEw;			/* Direction E/W */
            public Int32 ggaFixQuality;
            public Int32 ggaSateliteCount;
            public float ggaHorizDilution;
            public float ggaAltitude;
            public Int32 ggaAltUnit;
            public float ggaHeightOfGeoid;
            public Int32 ggaHeightUnit;
            public float ggaDiffAge;
            public Int32 ggaDiffStationID;
            public byte vtgValid;
            public DateTime vtgSystemTimeStamp;
            public float vtgTrackMadeGoodA;
            public Int32 vtgTmgRefA;
            public float vtgTrackMadeGoodB;
            public Int32 vtgTmgRefB;
            public float vtgSpeedOverGroundA;
            public Int32 vtgSogUnitsA;
            public float vtgSpeedOverGroundB;
            public Int32 vtgSogUnitsB;
            public Int32 vtgActiveModeInd;
            public DateTime systemTimeStampStart; /* Data and time from GPS start packet	*/
            public Int32 utcStart;
            public double latitudeStart;		/* Degrees */
            public double longitudeStart;		/* Degrees */
            public DateTime systemTimeStampEnd;	/* Data and time from GPS end Packet	*/
            public Int32 utcEnd;
            public double latitudeEnd;		/* Degrees */
            public double longitudeEnd;		/* Degrees */
            public Int32 gsvSatellitesInView;	/* Added in rev 16.28 from GSV	*/
            public float rmcMagneticVarianceDegrees;
            /// <summary>
            /// These are double copies of utcStart and utcEnd. utcDiffTime presumably holds their
            /// difference; nothing here computes it.
            /// </summary>
            public double utcStartInDouble;
            public double utcEndInDouble;
            public double utcDiffTime;
        }

        public struct GpsNav
        {
            public DateTime vtgTimeStamp;
            public float vtgTmgTrue;
            public float vtgTmgMag;
            public float vtgSogMPS;
            /// <summary>
            /// Values here are the NMEA VTG mode indicator as delivered, with no mapping applied.
            /// </summary>
            public Int32 vtgMode;
            public DateTime ggaTimeStamp;
            public double ggaLatitude;
            public double ggaLongitude;
            public Int32 ggaQuality;
            public float ggaAltitude;
            public double ggaUtcTime;
        }

        public struct PcmStatus
        {
            public float pcmAvgVoltageInV;
            public float pcmMinVoltageInV;
            public float baseAvgVoltageInV;
            public float baseMinVoltageInV;
            public Int16 baseRSSIInDbm;
            public UInt16 baseState;
        }

        public struct ProfileScreen
        {
            /// <summary>
            /// A per-cell mask with no length fixed here, expected to line up with the profile's
            /// cell count.
            /// </summary>
            public byte[] velocityMask;
        }

        public struct Screen
        {
            public UInt16 vertBeam;
            public UInt16 bottomTrackDepth;
            public UInt16 bottomTrackVelocity;
            public UInt16 hpr;
        }

        public struct Summary
        {
            public float waterDepthInM;
        }

        public struct Survey
        {
            /// <summary>
            /// The name says m3 while the other fields use Cms for discharge. Confirm the unit from
            /// the producer.
            /// </summary>
            public float areaInM3;
            public float topInCms;
            public float midInCms;
            public float botInCms;
            public float totalInCms;
            public float leftInCms;
            public float rightInCms;
            /// <summary>
            /// The vector arrays have no fixed length, so the component count and order come from
            /// the filler.
            /// </summary>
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
            public Double startLatitude;
            public Double startLongitude;
            public Double endLatitude;
            public Double endLongitude;
            public float startTrackDMGInM;
        }

        public struct System
        {
            public byte[] serialNumber;
            public byte firmwareVersion;
            public byte firmwareRevision;
            public byte nXdcrConfigs;		/* Number of transducer setup configurations	*/
            public byte compassRevision;
            public UInt16[] frequency;		/* Frequency in kHz				*/
            /// <summary>
            /// Matrix entries are scaled by 1000000. For example, 707107 stands for 0.707107.
            /// </summary>
            public Int32[] instrumentMatrix;	/* Instrument (BEAM to XDCR) * 1000000 */
            /// <summary>
            /// This uses the same fixed-point scale as instrumentMatrix: divide by 1000000.
            /// </summary>
            public Int32[] earthMatrix;		/* Earth (heading, pitch, roll) * 1000000 */
            public UInt16[] rssiRef;		/* Recv signal refernece for SNR		*/
            public byte enableSmartPulse;	/* Revision 16.16 2012-06-27	*/
            public byte enableStationaryMethod;	/* Revision 16.29 2014-09-10	*/
            public byte enableRawOutputVelocity;/* Revision 16.29 2014-09-10	*/
            public byte enableExternalHeading;/* Revision 16.29 2014-09-10	*/
        }

        public struct SystemStatus
        {
            public float batteryVoltageInV;
            public byte wirelessConnectState;	/* WiFi (C4 Android to River Surveyor StayOn)	*/
            /* or a BlueTooth (PC to River Surveyor) */
            public byte btStatus;		/* SCO External (startup), Sco Disable only, Sco Internal	*/
            public byte depthStatus;		/* Depth sounder on/off status	*/
            public byte gpsGgaStatus;		/* GPS GGA On/Off Status	*/
            public byte gpsVtgStatus;		/* GPS VTG On/Off Status	*/
            public byte systemStatus;		/* System status		*/
            public byte goodCells;		/* Check profile (Added for StayOn)*/
            /// <summary>
            /// This is signed so it can hold a negative index, which allows an "no good cell"
            /// marker.
            /// </summary>
            public sbyte lastGoodCellIndex;	/* (Added for StayOn)	*/
        }

        public struct UserSetup
        {
            public UInt16 avgInterval;
            public UInt16 samplesPerBurst;
            public byte coordinateSystem;
            public byte velocityReference;	/* Boat vs Bottom, menuSetupUser.c:1192		*/
            public byte trackReference;		/* Vertical vs Bottom Track menuSetupUser.c:1450*/
            public byte depthReference;		/* Vertical vs Bottom Track			*/

            public float transectAzimuthInDeg;
            public float userSalinityInPpt;
            public float magneticDeclinationInDeg;

            /* Measure left */
            public float distanceToBank1;
            public float estimatedQ1;
            public UInt16 method1;
            public byte edgeProfiles1;
            public byte showEdgeDialog1;

            /* Measure right */
            public float distanceToBank2;
            public float estimatedQ2;
            public UInt16 method2;
            public byte edgeProfiles2;
            public byte showEdgeDialog2;

            public UInt16 startEdge;		/* Which edge is to be measured first	*/
            public UInt16 screeningDistanceInMm;
            /// <summary>
            /// This is the only double in the setup. The other discharge estimates are floats.
            /// </summary>
            public double ratedDischargeInCms;

            public byte disableAutoVelocity;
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
            public Int32 compassCal_Duration;
            public byte[] compassCal_Spare2;
            public float compassCal_M;
            public DateTime compassCal_Time;

            public Int16 systemTest_Battery;
            public Int16 systemTest_Digital;
            public Int16 systemTest_Compass;
            public Int16 systemTest_TemperatureSensor;
            public Int16 systemTest_BtLink;
            public Int16 systemTest_BtRSSI;
            public Int16[] systemTest_NoiseLevel;
            public byte[] systemTest_Spare;
            public DateTime systemTest_Time;

            public byte setTime_Status;
            public byte[] setTime_Spare;
            public DateTime setTime_PreviousTime;
            public DateTime setTime_NewTime;

            public byte[] spare;

            public float headingCorrectionInDeg;
            public byte gpsApplication;
            public byte gpsConnectedStatus;
            public byte measurementMethodStatus;
            public byte enableSnrSwitching;
            public Int32 hdtHeadingCorrection;
            /// <summary>
            /// The names say metres, but the values are stored as integers, so sub-metre precision
            /// requires a scaled encoding set by the producer.
            /// </summary>
            public Int32 offsetXInM;
            public Int32 offsetYInM;
            public Int32 startGaugeHeightInM;	/* Starting Gauge Height	( Rev: 16.30 )	*/
            public Int32 endGaugeHeightInM;		/* Ending Gauge Height		( Rev: 16.30 )	*/
            public DateTime startGaugeHeightObservationTime; /* Starting Gauge Height Observation Time */
            public DateTime endGaugeHeightObservationTime;	/* Ending Gauge Height Observation Time */
        }
    }
}
