/*
 * Declares two shapes for one set of readings. River2Sample holds a single sample as nested
 * value-type structs. River2SampleData holds the same fields in arrays named by struct prefix and
 * field, each with one more array dimension than its struct field. Every struct field has exactly
 * one counterpart in River2SampleData, so adding or renaming a field in one place needs the
 * matching change in the other. Neither class has constructors or logic, so every array starts
 * null and every struct field starts at zero until a caller fills it.
 */
using System;

namespace CALDAREX.Systems.River2
{
    /// <summary>
    /// Holds one sample. The struct-typed fields are never null but start zeroed, while profile,
    /// gpsRecord and every array inside the structs start null and must be allocated before they
    /// are indexed.
    /// </summary>
    public class River2Sample
    {
        public uint sampleNumber;
        public DateTime sampleTime;
        public DateTime actualSampleTime;

        /// <summary>
        /// The structs are value types, so assigning one copies its scalar fields. Array fields
        /// inside it are references, though, and the copy shares those arrays with the original.
        /// </summary>
        public River2Sample.ADP adp;
        public River2Sample.BT bt;
        public River2Sample.GPS gps;
        public River2Sample.GGA gga;
        public River2Sample.VTG vtg;
        public River2Sample.Sensors sensors;
        public River2Sample.VB vb;
        public River2Sample.Compass compass;
        /// <summary>
        /// Profile and GpsRecord are the only per-sample arrays of structs. Whoever allocates them
        /// sets their lengths, and River2SampleData maps each of them to jagged array fields.
        /// </summary>
        public River2Sample.Profile[] profile;
        public River2Sample.GpsRecord[] gpsRecord;

        public struct ADP
        {
            public UInt16 pingCount;
            public byte pingMethod;
            public byte beamSetId;
            public UInt16 blankingDistance_mm;
            public UInt16 pulseLength_mm;
            public UInt16 pulseLag_mm;
            public UInt16 cellSize_mm;
            public UInt32 cellStart_mm;
            public float ambiguityVelocity_mmps;
            public byte ambiguityResType;
            public byte ambiguityResBSetId;
        }

        /// <summary>
        /// BT keeps range, contrast and strength as arrays, while VB keeps them as single values.
        /// River2SampleData therefore stores BT's arrays as two-dimensional and VB's fields as
        /// one-dimensional.
        /// </summary>
        public struct BT
        {
            public byte pingCount;
            public byte goodPingCount;
            public byte beamSetId;
            public UInt32[] range_mm;
            public UInt16[] rangeStd_mm;
            public float[] vel_mmps;
            public UInt16[] velStd_mmps;
            public Int16[] contrast;
            public Int16[] strength_dB;
            public byte[] recovered_pct;
        }

        public struct Compass
        {
            public float heading_deg;
            public float pitch_deg;
            public float roll_deg;
            public float stdHeading_deg;
            public float stdPitch_deg;
            public float stdRoll_deg;
            public float magError_pct;
            public Int16 temperature_C;
            public Int16 accX;
            public Int16 accY;
            public Int16 accZ;
            public Int16 magX;
            public Int16 magY;
            public Int16 magZ;
            public Int16 magFlux;
        }

        public struct GGA
        {
            public UInt32 time_ms;
            public UInt32 utcTime_s;
            /// <summary>
            /// latLong_deg is one array rather than two fields, which is why gga_LatLong_deg and
            /// gpsRecord_GgaLatLong_deg in River2SampleData each gain a dimension.
            /// </summary>
            public double[] latLong_deg;
            public byte fixQuality;
            public byte satCount;
            public float HDOP;
            public float altitude_m;
            public float heightOfGeoid_m;
            public UInt16 diffAge_s;
            public Int32 diffStationID;
        }

        public struct GPS
        {
            public UInt32 timeStart_ms;
            public UInt32 timeEnd_ms;
            public UInt32 utcStart_s;
            public UInt32 utcEnd_s;
            public double[] posStart_deg;
            public double[] posEnd_deg;
            public byte gsvSatInView;
            public float rmcMagVarDeg_deg;
            public float hdtHeading_deg;
        }

        /// <summary>
        /// Repeats a subset of GGA and VTG fields under gga and vtg prefixes. ggaUtcTime_ms and
        /// GGA.utcTime_s differ in suffix and have separate counterparts in River2SampleData.
        /// </summary>
        public struct GpsRecord
        {
            public UInt32 ggaTime_ms;
            public UInt32 ggaUtcTime_ms;
            public double[] ggaLatLong_deg;
            public byte ggaFixQuality;
            public float ggaAltitude_m;
            public UInt32 vtgTime_ms;
            public float vtgTmgT_deg;
            public float vtgTmgM_deg;
            public float vtgSpeed_mps;
            public sbyte vtgFaaMode;
        }

        /// <summary>
        /// Holds four parallel arrays. Nothing here ties their lengths together, so code that reads
        /// them should check each length on its own.
        /// </summary>
        public struct Profile
        {
            public Int16[] vel_mmps;
            public byte[] velStd_mmps;
            public byte[] corScore_pct;
            public float[] amp_dB;
        }

        public struct Sensors
        {
            public float temperature_C;
            public float salinity_ppt;
            public float battery_v;
            public Int32 soundSpeed_mmps;
        }

        public struct VB
        {
            public byte pingCount;
            public byte goodPingCount;
            public byte beamSetId;
            public UInt32 range_mm;
            public UInt16 rangeStd_mm;
            public Int16 contrast;
            public Int16 strength_dB;
        }

        public struct VTG
        {
            public UInt32 time_ms;
            public float tmgT_deg;
            public float tmgM_deg;
            public float speed_mps;
            public sbyte faaMode;
        }
    }

    /// <summary>
    /// Column layout of River2Sample. A scalar struct field becomes a one-dimensional array, so
    /// adp.pingCount maps to adp_PingCount. An array field becomes two-dimensional, so bt.range_mm
    /// maps to bt_Range_mm. No member records a count, so the array lengths are the only size
    /// information.
    /// </summary>
    public class River2SampleData
    {
        public UInt32[] sampleNumber;
        public DateTime[] sampleTime;
        public DateTime[] actualSampleTime;

        public UInt16[] adp_PingCount;
        public byte[] adp_PingMethod;
        public byte[] adp_BeamSetId;
        public UInt16[] adp_BlankingDistance_mm;
        public UInt16[] adp_PulseLength_mm;
        public UInt16[] adp_PulseLag_mm;
        public UInt16[] adp_CellSize_mm;
        public UInt32[] adp_CellStart_mm;
        public float[] adp_AmbiguityVelocity_mmps;
        public byte[] adp_AmbiguityResType;
        public byte[] adp_AmbiguityResBSetId;

        public byte[] bt_PingCount;
        public byte[] bt_GoodPingCount;
        public byte[] bt_BeamSetId;
        /// <summary>
        /// Two-dimensional counterparts of BT's per-element arrays. A rectangular array fixes one
        /// second-dimension length for every row, so rows of different lengths cannot be stored
        /// without padding.
        /// </summary>
        public UInt32[,] bt_Range_mm;
        public UInt16[,] bt_RangeStd_mm;
        public float[,] bt_Vel_mmps;
        public UInt16[,] bt_VelStd_mmps;
        public Int16[,] bt_Contrast;
        public Int16[,] bt_Strength_dB;
        public byte[,] bt_Recovered_pct;

        public UInt32[] gps_TimeStart_ms;
        public UInt32[] gps_TimeEnd_ms;
        public UInt32[] gps_UtcStart_s;
        public UInt32[] gps_UtcEnd_s;
        public double[,] gps_PosStart_deg;
        public double[,] gps_PosEnd_deg;
        public byte[] gps_GsvSatInView;
        public float[] gps_RmcMagVarDeg_deg;
        public float[] gps_HdtHeading_deg;

        public UInt32[] gga_Time_ms;
        public UInt32[] gga_UtcTime_s;
        public double[,] gga_LatLong_deg;
        public byte[] gga_FixQuality;
        public byte[] gga_SatCount;
        public float[] gga_HDOP;
        public float[] gga_Altitude_m;
        public float[] gga_HeightOfGeoid_m;
        public UInt16[] gga_DiffAge_s;
        public Int32[] gga_DiffStationID;

        public UInt32[] vtg_Time_ms;
        public float[] vtg_TmgT_deg;
        public float[] vtg_TmgM_deg;
        public float[] vtg_Speed_mps;
        public sbyte[] vtg_FaaMode;

        public float[] sensors_Temperature_C;
        public float[] sensors_Salinity_ppt;
        public float[] sensors_Battery_v;
        public Int32[] sensors_SoundSpeed_mmps;

        public byte[] vb_PingCount;
        public byte[] vb_GoodPingCount;
        public byte[] vb_BeamSetId;
        public UInt32[] vb_Range_mm;
        public UInt16[] vb_RangeStd_mm;
        public Int16[] vb_Contrast;
        public Int16[] vb_Strength_dB;

        public float[] compass_Heading_deg;
        public float[] compass_Pitch_deg;
        public float[] compass_Roll_deg;
        public float[] compass_StdHeading_deg;
        public float[] compass_StdPitch_deg;
        public float[] compass_StdRoll_deg;
        public float[] compass_MagError_pct;
        public Int16[] compass_Temperature_C;
        public Int16[] compass_AccX;
        public Int16[] compass_AccY;
        public Int16[] compass_AccZ;
        public Int16[] compass_MagX;
        public Int16[] compass_MagY;
        public Int16[] compass_MagZ;
        public Int16[] compass_MagFlux;

        /// <summary>
        /// Profile[] becomes a jagged array of two-dimensional arrays. The outer level is jagged so
        /// each element can hold a rectangular block of its own size, unlike the fixed-width arrays
        /// above.
        /// </summary>
        public Int16[][,] profile_Vel_mmps;
        public byte[][,] profile_VelStd_mmps;
        public byte[][,] profile_CorScore_pct;
        public float[][,] profile_Amp_dB;

        /// <summary>
        /// GpsRecord[] maps to jagged arrays, so the inner arrays can differ in length.
        /// gpsRecord_GgaLatLong_deg adds a further rectangular level for the lat/long array.
        /// </summary>
        public UInt32[][] gpsRecord_GgaTime_ms;
        public UInt32[][] gpsRecord_GgaUtcTime_ms;
        public double[][,] gpsRecord_GgaLatLong_deg;
        public byte[][] gpsRecord_GgaFixQuality;
        public float[][] gpsRecord_GgaAltitude_m;
        public UInt32[][] gpsRecord_VtgTime_ms;
        public float[][] gpsRecord_VtgTmgT_deg;
        public float[][] gpsRecord_VtgTmgM_deg;
        public float[][] gpsRecord_VtgSpeed_mps;
        public sbyte[][] gpsRecord_VtgFaaMode;
    }
}
