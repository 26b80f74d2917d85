/*
 * Holds decoded instrument samples in two parallel shapes. AdpSample keeps one sample as nested
 * structs and arrays of structs. AdpSampleData flattens the same fields into separate arrays, one
 * field per array, named by joining the struct path with underscores. Each field in AdpSampleData
 * has one more array dimension than its AdpSample counterpart: scalars become one-dimensional,
 * fixed arrays become rectangular, and struct arrays become jagged. No method here fills or
 * converts either class, and neither has initializers, so every array field starts null and every
 * struct field starts zeroed.
 */
using System;

namespace CALDAREX.Systems.Rs2 {
  /// <summary>
  /// One sample as a reference type whose parts are value-type structs. Reading a part such as
  /// compass into a local copies the struct, so changes to that copy's scalar fields do not reach
  /// the sample, while its array fields still point at the same arrays.
  /// </summary>
  public class AdpSample {
    public uint sampleNumber;
    public DateTime sampleTime;
    public DateTime actualTime;
    public Sensors sensors;
    public Compass compass;
    public Gps gps;
    public VB vb;
    public BT bt_0;
    public BT bt_1;
    public Noise noise;
    public PingTuner pingTuner;
    public ADP adp_0;
    public ADP adp_1;
    public ADP adp_2;
    public ADP adp_3;
    /// <summary>
    /// These struct arrays are the per-sample record lists. Nothing here fixes their lengths or
    /// ties them to each other, so any of them may be null or empty independently.
    /// </summary>
    public VbProfile[] vbProfile;
    public BtProfile0[] btProfile0;
    public BtProfile1[] btProfile1;
    public AdpProfile[] adpProfile_0;
    public AdpProfile[] adpProfile_1;
    public AdpProfile[] adpProfile_2;
    public AdpProfile[] adpProfile_3;
    public PingTunerProfile[] pingTunerProfile;
    public GpsRecord[] gpsRecord;
    public GpsSat[] gpsSat;
    public CompassSample[] compassSample;

    public struct Sensors {
      public float temperature_C;
      public float battery_V;
      public float soundSpeed_mps;
      public float salinity_ppt;
      public float current_A;
    } // Sensors

    /// <summary>
    /// rawAcc and rawMag are references inside a value type. In `var c = s.compass; c.heading_deg =
    /// 1; c.rawAcc[0] = 1;` the heading change stays local, but the rawAcc write is seen through
    /// s.compass, because both copies share one array.
    /// </summary>
    public struct Compass {
      public float heading_deg;
      public float pitch_deg;
      public float roll_deg;
      public short magM;
      public short[] rawAcc;
      public short[] rawMag;
    } // Compass

    /// <summary>
    /// Only scalars, so copying a Gps value copies its full contents. The base-station coordinates
    /// sit alongside the receiver's own fields in the same struct.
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
    } // Gps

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
    } // VB

    /// <summary>
    /// Mixes single values (quality, pings, cell start and size) with arrays (goodPings, range_m,
    /// vel_mps and the rest). The arrays are separate objects whose lengths the struct does not
    /// check against each other or against pings.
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
    } // BT

    /// <summary>
    /// beamNoise is the struct's only field, so a default Noise has a null array rather than an
    /// empty one.
    /// </summary>
    public struct Noise {
      public ushort[] beamNoise;
    } // Noise

    /// <summary>
    /// Timing-like fields carry an _ms suffix while pulseLength_m carries _m. Any code that
    /// converts these must go field by field rather than treat the struct uniformly.
    /// </summary>
    public struct PingTuner {
      public byte beamSetId;
      public float cellSize_ms;
      public float cellStart_ms;
      public float pulseLength_m;
      public float range_ms;
      public ushort totalPings;
    } // PingTuner

    /// <summary>
    /// Only scalars, and it is repeated as adp_0 through adp_3 in AdpSample and as four matching
    /// field groups in AdpSampleData. A change to this struct must be repeated in all four groups
    /// there.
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
    } // ADP

    /// <summary>
    /// Holds one value per entry, whereas the BtProfile structs hold an array per entry. That
    /// difference is why the flattened forms are float[][] here and float[][,] for the bottom-track
    /// profiles.
    /// </summary>
    public struct VbProfile {
      public float snr_dB;
    } // VbProfile

    /// <summary>
    /// Same shape as BtProfile1 but a distinct type, so values of one cannot be assigned to the
    /// other without copying field by field.
    /// </summary>
    public struct BtProfile0 {
      public float[] snr_dB;
    } // BtProfile0

    public struct BtProfile1 {
      public float[] snr_dB;
    } // BtProfile1

    /// <summary>
    /// Nine independent arrays per entry. The snr fields use a lower-case db suffix, unlike the dB
    /// used elsewhere, and AdpSampleData carries that spelling into names such as
    /// adpProfile_0_Snr_db.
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
    } // AdpProfile

    /// <summary>
    /// Pairs an array (snr_dB) with a single value (echo_dB). Its flattened forms therefore differ
    /// in rank: pingTunerProfile_Snr_dB is float[][,] and pingTunerProfile_Echo_dB is float[][].
    /// </summary>
    public struct PingTunerProfile {
      public float[] snr_dB;
      public float echo_dB;
    } // PingTunerProfile

    /// <summary>
    /// velocityNed_mps is the only array field here. It becomes the one float[][,] among otherwise
    /// one-level jagged gpsRecord fields in AdpSampleData.
    /// </summary>
    public struct GpsRecord {
      public DateTime utcTime;
      public double latitude_deg;
      public double longtitude_deg;
      public float heightMsl_m;
      public float heightEllipsoid_m;
      public float[] velocityNed_mps;
      public float heading_deg;
    } // GpsRecord

    /// <summary>
    /// quality and cnr_dBHz are arrays per satellite entry. The struct does not require them to
    /// have equal lengths.
    /// </summary>
    public struct GpsSat {
      public byte gnssId;
      public byte satId;
      public byte[] quality;
      public float[] cnr_dBHz;
      public float elevation_deg;
      public float azimuth_deg;
    } // GpsSat

    public struct CompassSample {
      public float heading_deg;
      public float pitch_deg;
      public float roll_deg;
    } // CompassSample
  } // AdpSample

  /// <summary>
  /// The flattened counterpart of AdpSample, with field names formed as path_Field and the first
  /// letter of each leaf capitalized. A field added to an AdpSample struct needs a matching array
  /// here, with one extra dimension, to keep the two shapes aligned.
  /// </summary>
  public class AdpSampleData {
    /// <summary>
    /// Scalar AdpSample fields map to one-dimensional arrays such as this one, with nothing tying
    /// their lengths together.
    /// </summary>
    public uint[] sampleNumber;
    public DateTime[] sampleTime;
    public DateTime[] actualTime;
    public float[] sensors_Temperature_C;
    public float[] sensors_Battery_V;
    public float[] sensors_SoundSpeed_mps;
    public float[] sensors_Salinity_ppt;
    public float[] sensors_Current_A;
    public float[] compass_Heading_deg;
    public float[] compass_Pitch_deg;
    public float[] compass_Roll_deg;
    public short[] compass_MagM;
    /// <summary>
    /// A rectangular [,] array has one row length for all rows. Fixed per-sample arrays such as
    /// rawAcc fit here only when every instance has the same length. For example, lengths 3, 3 and
    /// 4 cannot share one block.
    /// </summary>
    public short[,] compass_RawAcc;
    public short[,] compass_RawMag;
    public byte[] gps_Quality;
    public byte[] gps_RtkQuality;
    public byte[] gps_SateliteCount;
    public double[] gps_Latitude_deg;
    public double[] gps_Longtitude_deg;
    public float[] gps_HeightMsl_m;
    public float[] gps_Accuracy_m;
    public float[] gps_Hdop_DOP;
    public float[] gps_Vdop_DOP;
    public float[] gps_Pdop_DOP;
    public ushort[] gps_DiffStationId;
    public float[] gps_DiffAge_s;
    public float[] gps_MagneticDeclination_deg;
    public double[] gps_BaseLatitude_deg;
    public double[] gps_BaseLongtitude_deg;
    public float[] gps_BaseHeightMsl_m;
    public float[] gps_BaseHeightEllipsoid_m;
    public ushort[] vb_Pings;
    public ushort[] vb_GoodPings;
    public ushort[] vb_ErrorCode;
    public float[] vb_Range_m;
    public float[] vb_Contrast_dB;
    public float[] vb_Strength_dB;
    public float[] vb_BlankingDistance_m;
    public float[] vb_PulseLength_m;
    public float[] vb_CellStart_m;
    public float[] vb_CellSize_m;
    public ushort[] vb_RawPingIndex;
    public byte[] bt_0_Quality;
    public ushort[] bt_0_Pings;
    /// <summary>
    /// The bottom-track per-element arrays become rectangular, like the compass raw arrays. The
    /// same rule of one common length per row applies.
    /// </summary>
    public ushort[,] bt_0_GoodPings;
    public float[,] bt_0_Range_m;
    public float[,] bt_0_Vel_mps;
    public float[,] bt_0_VelStd_mps;
    public float[,] bt_0_Contrast_dB;
    public float[,] bt_0_Strength_dB;
    public float[,] bt_0_RecoveredWidth_pct;
    public float[] bt_0_CellStart_m;
    public float[] bt_0_CellSize_m;
    public ushort[] bt_0_RawPingIndex;
    public byte[] bt_1_Quality;
    public ushort[] bt_1_Pings;
    public ushort[,] bt_1_GoodPings;
    public float[,] bt_1_Range_m;
    public float[,] bt_1_Vel_mps;
    public float[,] bt_1_VelStd_mps;
    public float[,] bt_1_Contrast_dB;
    public float[,] bt_1_Strength_dB;
    public float[,] bt_1_RecoveredWidth_pct;
    public float[] bt_1_CellStart_m;
    public float[] bt_1_CellSize_m;
    public ushort[] bt_1_RawPingIndex;
    /// <summary>
    /// noise.beamNoise is flattened the same way, so it too needs a single length across rows to
    /// fit.
    /// </summary>
    public ushort[,] noise_BeamNoise;
    public byte[] pingTuner_BeamSetId;
    public float[] pingTuner_CellSize_ms;
    public float[] pingTuner_CellStart_ms;
    public float[] pingTuner_PulseLength_m;
    public float[] pingTuner_Range_ms;
    public ushort[] pingTuner_TotalPings;
    public ushort[] adp_0_Pings;
    public byte[] adp_0_BeamSetId;
    public byte[] adp_0_CodeLength;
    public byte[] adp_0_CodeSeparation;
    public byte[] adp_0_CodeRepetitions;
    public float[] adp_0_BlankingDistance_m;
    public float[] adp_0_PulseLength_m;
    public float[] adp_0_PulseLag_m;
    public float[] adp_0_CellSize_m;
    public float[] adp_0_CellStart_m;
    public float[] adp_0_VelAmbiguity_mps;
    public float[] adp_0_CorrelationLag_m;
    public ushort[] adp_0_RawPingIndex;
    public ushort[] adp_0_F0_maxMagnitude;
    public float[] adp_0_PhaseToVelocityTop_mps;
    public ushort[] adp_1_Pings;
    public byte[] adp_1_BeamSetId;
    public byte[] adp_1_CodeLength;
    public byte[] adp_1_CodeSeparation;
    public byte[] adp_1_CodeRepetitions;
    public float[] adp_1_BlankingDistance_m;
    public float[] adp_1_PulseLength_m;
    public float[] adp_1_PulseLag_m;
    public float[] adp_1_CellSize_m;
    public float[] adp_1_CellStart_m;
    public float[] adp_1_VelAmbiguity_mps;
    public float[] adp_1_CorrelationLag_m;
    public ushort[] adp_1_RawPingIndex;
    public ushort[] adp_1_F0_maxMagnitude;
    public float[] adp_1_PhaseToVelocityTop_mps;
    public ushort[] adp_2_Pings;
    public byte[] adp_2_BeamSetId;
    public byte[] adp_2_CodeLength;
    public byte[] adp_2_CodeSeparation;
    public byte[] adp_2_CodeRepetitions;
    public float[] adp_2_BlankingDistance_m;
    public float[] adp_2_PulseLength_m;
    public float[] adp_2_PulseLag_m;
    public float[] adp_2_CellSize_m;
    public float[] adp_2_CellStart_m;
    public float[] adp_2_VelAmbiguity_mps;
    public float[] adp_2_CorrelationLag_m;
    public ushort[] adp_2_RawPingIndex;
    public ushort[] adp_2_F0_maxMagnitude;
    public float[] adp_2_PhaseToVelocityTop_mps;
    public ushort[] adp_3_Pings;
    public byte[] adp_3_BeamSetId;
    public byte[] adp_3_CodeLength;
    public byte[] adp_3_CodeSeparation;
    public byte[] adp_3_CodeRepetitions;
    public float[] adp_3_BlankingDistance_m;
    public float[] adp_3_PulseLength_m;
    public float[] adp_3_PulseLag_m;
    public float[] adp_3_CellSize_m;
    public float[] adp_3_CellStart_m;
    public float[] adp_3_VelAmbiguity_mps;
    public float[] adp_3_CorrelationLag_m;
    public ushort[] adp_3_RawPingIndex;
    public ushort[] adp_3_F0_maxMagnitude;
    public float[] adp_3_PhaseToVelocityTop_mps;
    /// <summary>
    /// The struct-array fields switch to jagged outer arrays. Each outer element can have its own
    /// size, which rectangular storage could not allow.
    /// </summary>
    public float[][] vbProfile_Snr_dB;
    /// <summary>
    /// An outer array of rectangular blocks. Each block can differ in shape from its neighbours,
    /// but inside one block all rows share a length.
    /// </summary>
    public float[][,] btProfile0_Snr_dB;
    public float[][,] btProfile1_Snr_dB;
    public float[][,] adpProfile_0_Snr_db;
    public float[][,] adpProfile_0_Vel_mps;
    public float[][,] adpProfile_0_VelStd_mps;
    public float[][,] adpProfile_0_CorScore_pct;
    public float[][,] adpProfile_0_OffsetScore_pct;
    public float[][,] adpProfile_0_PhaseScore_pct;
    public float[][,] adpProfile_0_PhaseUniformity_pct;
    public float[][,] adpProfile_0_Snr1_db;
    public float[][,] adpProfile_0_Snr2_db;
    public float[][,] adpProfile_1_Snr_db;
    public float[][,] adpProfile_1_Vel_mps;
    public float[][,] adpProfile_1_VelStd_mps;
    public float[][,] adpProfile_1_CorScore_pct;
    public float[][,] adpProfile_1_OffsetScore_pct;
    public float[][,] adpProfile_1_PhaseScore_pct;
    public float[][,] adpProfile_1_PhaseUniformity_pct;
    public float[][,] adpProfile_1_Snr1_db;
    public float[][,] adpProfile_1_Snr2_db;
    public float[][,] adpProfile_2_Snr_db;
    public float[][,] adpProfile_2_Vel_mps;
    public float[][,] adpProfile_2_VelStd_mps;
    public float[][,] adpProfile_2_CorScore_pct;
    public float[][,] adpProfile_2_OffsetScore_pct;
    public float[][,] adpProfile_2_PhaseScore_pct;
    public float[][,] adpProfile_2_PhaseUniformity_pct;
    public float[][,] adpProfile_2_Snr1_db;
    public float[][,] adpProfile_2_Snr2_db;
    public float[][,] adpProfile_3_Snr_db;
    public float[][,] adpProfile_3_Vel_mps;
    public float[][,] adpProfile_3_VelStd_mps;
    public float[][,] adpProfile_3_CorScore_pct;
    public float[][,] adpProfile_3_OffsetScore_pct;
    public float[][,] adpProfile_3_PhaseScore_pct;
    public float[][,] adpProfile_3_PhaseUniformity_pct;
    public float[][,] adpProfile_3_Snr1_db;
    public float[][,] adpProfile_3_Snr2_db;
    public float[][,] pingTunerProfile_Snr_dB;
    /// <summary>
    /// Single-valued profile fields, such as echo_dB here and the vbProfile, gpsRecord and
    /// compassSample scalars, become one-level jagged arrays rather than [][,].
    /// </summary>
    public float[][] pingTunerProfile_Echo_dB;
    /// <summary>
    /// Like every field in this class, this holds no array until assigned. Code reading any of
    /// these fields must be prepared for null.
    /// </summary>
    public DateTime[][] gpsRecord_UtcTime;
    public double[][] gpsRecord_Latitude_deg;
    public double[][] gpsRecord_Longtitude_deg;
    public float[][] gpsRecord_HeightMsl_m;
    public float[][] gpsRecord_HeightEllipsoid_m;
    public float[][,] gpsRecord_VelocityNed_mps;
    public float[][] gpsRecord_Heading_deg;
    public byte[][] gpsSat_GnssId;
    public byte[][] gpsSat_SatId;
    public byte[][,] gpsSat_Quality;
    public float[][,] gpsSat_Cnr_dBHz;
    public float[][] gpsSat_Elevation_deg;
    public float[][] gpsSat_Azimuth_deg;
    public float[][] compassSample_Heading_deg;
    public float[][] compassSample_Pitch_deg;
    public float[][] compassSample_Roll_deg;
  } // AdpSampleData
} // namespace
