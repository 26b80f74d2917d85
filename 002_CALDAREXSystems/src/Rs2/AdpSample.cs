/*
 * Holds one ADP record as a row object with 26 indexed parts. The parts are the sample number and
 * two timestamps, single groups held as nested structs, and repeated groups held as arrays of
 * structs. Several groups appear more than once with the same layout: two BT parts, and four ADP
 * parts with four matching profile arrays. The nested types are structs, so assigning one copies
 * its scalar members. Array members inside a struct are references, so a copied struct still
 * shares those arrays with the original.
 */
using System;
using CALDAREX.Collections;
namespace CALDAREX.Systems.Rs2 {
    /// <summary>
    /// Indices 0 to 25 run in declaration order. AdpSampleData flattens the same parts into columns
    /// under matching prefixes.
    /// </summary>
    public class AdpSample {
        // index 0
        public uint sampleNumber;

        // index 1
        public DateTime sampleTime;

        // index 2
        public DateTime actualTime;

        // index 3
        public Systems.Rs2.AdpSample.Sensors sensors;

        // index 4
        public Systems.Rs2.AdpSample.Compass compass;

        // index 5
        public Systems.Rs2.AdpSample.Gps gps;

        // index 6
        public Systems.Rs2.AdpSample.VB vb;

        // index 7
        public Systems.Rs2.AdpSample.BT bt_0;

        // index 8
        public Systems.Rs2.AdpSample.BT bt_1;

        // index 9
        public Systems.Rs2.AdpSample.Noise noise;

        // index 10
        public Systems.Rs2.AdpSample.PingTuner pingTuner;

        // index 11
        public Systems.Rs2.AdpSample.ADP adp_0;

        // index 12
        public Systems.Rs2.AdpSample.ADP adp_1;

        // index 13
        public Systems.Rs2.AdpSample.ADP adp_2;

        // index 14
        public Systems.Rs2.AdpSample.ADP adp_3;

        // index 15
        public Systems.Rs2.AdpSample.VbProfile[] vbProfile;

        // index 16
        public Systems.Rs2.AdpSample.BtProfile0[] btProfile0;

        // index 17
        public Systems.Rs2.AdpSample.BtProfile1[] btProfile1;

        // index 18
        public Systems.Rs2.AdpSample.AdpProfile[] adpProfile_0;

        // index 19
        public Systems.Rs2.AdpSample.AdpProfile[] adpProfile_1;

        // index 20
        public Systems.Rs2.AdpSample.AdpProfile[] adpProfile_2;

        // index 21
        public Systems.Rs2.AdpSample.AdpProfile[] adpProfile_3;

        // index 22
        public Systems.Rs2.AdpSample.PingTunerProfile[] pingTunerProfile;

        // index 23
        public Systems.Rs2.AdpSample.GpsRecord[] gpsRecord;

        // index 24
        public Systems.Rs2.AdpSample.GpsSat[] gpsSat;

        // index 25
        public Systems.Rs2.AdpSample.CompassSample[] compassSample;

        /// <summary>
        /// Per-record sensor readings; every member is a single float.
        /// </summary>
        public struct Sensors {

            public float temperature_C;

            public float battery_V;

            public float soundSpeed_mps;

            public float salinity_ppt;

            public float current_A;
        }

        /// <summary>
        /// Mixes scalar attitude values with the raw arrays rawAcc and rawMag. Copying this struct
        /// shares those two arrays rather than duplicating them.
        /// </summary>
        public struct Compass {

            public float heading_deg;

            public float pitch_deg;

            public float roll_deg;

            public short magM;

            public short[] rawAcc;

            public short[] rawMag;
        }

        /// <summary>
        /// Carries the rover position together with the base position, base height and differential
        /// fields.
        /// </summary>
        public struct Gps {

            public byte quality;

            public byte rtkQuality;

            public byte sateliteCount;

            public double latitude_deg;

            public double longtitude_deg;

            public float heightMsl_m;

            public float accuracy_m;

            public float hdop_DOP;

            public float vdop_DOP;

            public float pdop_DOP;

            public ushort diffStationId;

            public float diffAge_s;

            public float magneticDeclination_deg;

            public double baseLatitude_deg;

            public double baseLongtitude_deg;

            public float baseHeightMsl_m;

            public float baseHeightEllipsoid_m;
        }

        /// <summary>
        /// All members are scalars, so each maps to one value per row in AdpSampleData.
        /// </summary>
        public struct VB {

            public ushort pings;

            public ushort goodPings;

            public ushort errorCode;

            public float range_m;

            public float contrast_dB;

            public float strength_dB;

            public float blankingDistance_m;

            public float pulseLength_m;

            public float cellStart_m;

            public float cellSize_m;

            public ushort rawPingIndex;
        }

        /// <summary>
        /// Used for both bt_0 and bt_1. The scalar members hold one value per record, and each
        /// array member holds several values per record.
        /// </summary>
        public struct BT {

            public byte quality;

            public ushort pings;

            public ushort[] goodPings;

            public float[] range_m;

            public float[] vel_mps;

            public float[] velStd_mps;

            public float[] contrast_dB;

            public float[] strength_dB;

            public float[] recoveredWidth_pct;

            public float cellStart_m;

            public float cellSize_m;

            public ushort rawPingIndex;
        }

        /// <summary>
        /// Holds only an array, so each record carries a list of beamNoise values.
        /// </summary>
        public struct Noise {

            public ushort[] beamNoise;
        }

        /// <summary>
        /// Settings for a ping-tuner group; the matching repeated values are in PingTunerProfile.
        /// </summary>
        public struct PingTuner {

            public byte beamSetId;

            public float cellSize_ms;

            public float cellStart_ms;

            public float pulseLength_m;

            public float range_ms;

            public ushort totalPings;
        }

        /// <summary>
        /// One layout shared by the four fields adp_0 to adp_3. The fields differ only in which
        /// part of the record they hold.
        /// </summary>
        public struct ADP {

            public ushort pings;

            public byte beamSetId;

            public byte codeLength;

            public byte codeSeparation;

            public byte codeRepetitions;

            public float blankingDistance_m;

            public float pulseLength_m;

            public float pulseLag_m;

            public float cellSize_m;

            public float cellStart_m;

            public float velAmbiguity_mps;

            public float correlationLag_m;

            public ushort rawPingIndex;

            public ushort f0_maxMagnitude;

            public float phaseToVelocityTop_mps;
        }

        /// <summary>
        /// The only profile struct whose value is a single float; the other profile structs hold
        /// arrays.
        /// </summary>
        public struct VbProfile {

            public float snr_dB;
        }

        /// <summary>
        /// BtProfile0 and BtProfile1 have the same shape but are separate types, each filling its
        /// own array in AdpSample.
        /// </summary>
        public struct BtProfile0 {

            public float[] snr_dB;
        }

        public struct BtProfile1 {

            public float[] snr_dB;
        }

        /// <summary>
        /// Nine parallel float arrays. Each element of an adpProfile_N array carries its own set of
        /// these arrays.
        /// </summary>
        public struct AdpProfile {

            public float[] snr_db;

            public float[] vel_mps;

            public float[] velStd_mps;

            public float[] corScore_pct;

            public float[] offsetScore_pct;

            public float[] phaseScore_pct;

            public float[] phaseUniformity_pct;

            public float[] snr1_db;

            public float[] snr2_db;
        }

        /// <summary>
        /// Holds an snr_dB array plus one echo_dB value for each profile entry.
        /// </summary>
        public struct PingTunerProfile {

            public float[] snr_dB;

            public float echo_dB;
        }

        /// <summary>
        /// Repeated inside a single record, and each entry has its own utcTime separate from the
        /// record's sampleTime and actualTime.
        /// </summary>
        public struct GpsRecord {

            public DateTime utcTime;

            public double latitude_deg;

            public double longtitude_deg;

            public float heightMsl_m;

            public float heightEllipsoid_m;

            public float[] velocityNed_mps;

            public float heading_deg;
        }

        /// <summary>
        /// One entry per satellite listed in the record. quality and cnr_dBHz are arrays, so each
        /// satellite carries several values.
        /// </summary>
        public struct GpsSat {

            public byte gnssId;

            public byte satId;

            public byte[] quality;

            public float[] cnr_dBHz;

            public float elevation_deg;

            public float azimuth_deg;
        }

        /// <summary>
        /// Repeated attitude readings within a record, with the same three angles as the Compass
        /// group.
        /// </summary>
        public struct CompassSample {

            public float heading_deg;

            public float pitch_deg;

            public float roll_deg;
        }
    }
}
