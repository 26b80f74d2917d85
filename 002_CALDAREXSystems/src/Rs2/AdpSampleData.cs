/*
 * Column form of AdpSample: each field holds one value per row over a range of rows. Each nested
 * member becomes its own field, named with a group prefix and the member name. The array rank
 * follows the shape in AdpSample. A scalar in a single group becomes T[], an array in a single
 * group becomes T[,], a member of a repeated group becomes jagged T[][], and an array inside a
 * repeated group becomes T[][,]. Jagged outer arrays let each row have its own count of repeated
 * entries. Rectangular inner arrays need the same element count for every entry.
 */
using System;
namespace CALDAREX.Systems.Rs2 {
    /// <summary>
    /// Fields for one group come from the same rows, so the first index of every field refers to
    /// the same record.
    /// </summary>
    public class AdpSampleData {

        // index 0
        public uint[] sampleNumber;

        // index 1
        public DateTime[] sampleTime;

        // index 2
        public DateTime[] actualTime;

        // index 3
        public float[] sensors_Temperature_C;

        /// <summary>
        /// A scalar member of a single group, so it holds one float per row and has the same length
        /// as sampleNumber.
        /// </summary>
        public float[] sensors_Battery_V;

        public float[] sensors_SoundSpeed_mps;

        public float[] sensors_Salinity_ppt;

        public float[] sensors_Current_A;

        // index 4
        public float[] compass_Heading_deg;

        public float[] compass_Pitch_deg;

        public float[] compass_Roll_deg;

        public short[] compass_MagM;

        /// <summary>
        /// Rectangular: [r, k] is element k of compass.rawAcc in row r, so every row must have the
        /// same element count.
        /// </summary>
        public short[,] compass_RawAcc;

        public short[,] compass_RawMag;

        // index 5 gps
        public byte[] gps_Quality;

        /// <summary>
        /// The GPS columns that follow are all one value per row, with no repeated entries.
        /// </summary>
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

        // index 6 vb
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

        // index 7 bt_0
        public byte[] bt_0_Quality;

        public ushort[] bt_0_Pings;

        /// <summary>
        /// Rectangular form of BT.goodPings, where [r, k] holds element k for row r. The same shape
        /// applies to the BT float arrays that follow.
        /// </summary>
        public ushort[,] bt_0_GoodPings;

        public float[,] bt_0_Range_m;

        public float[,] bt_0_Vel_mps;

        public float[,] bt_0_VelStd_mps;

        public float[,] bt_0_Contrast_dB;

        public float[,] bt_0_Strength_dB;

        public float[,] bt_0_RecoveredWidth_pct;

        /// <summary>
        /// CellStart, CellSize and RawPingIndex are scalars in BT, so they fall back to one value
        /// per row.
        /// </summary>
        public float[] bt_0_CellStart_m;

        public float[] bt_0_CellSize_m;

        public ushort[] bt_0_RawPingIndex;

        // index 8 bt_1
        public byte[] bt_1_Quality;

        /// <summary>
        /// The same set of columns as bt_0, filled from the record's second BT part.
        /// </summary>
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

        // index 9 noise
        public ushort[,] noise_BeamNoise;

        // index 10 pingTuner
        public byte[] pingTuner_BeamSetId;

        /// <summary>
        /// Every pingTuner member is a scalar, so each column is a flat array over rows.
        /// </summary>
        public float[] pingTuner_CellSize_ms;

        public float[] pingTuner_CellStart_ms;

        public float[] pingTuner_PulseLength_m;

        public float[] pingTuner_Range_ms;

        public ushort[] pingTuner_TotalPings;

        // index 11 adp_0
        public ushort[] adp_0_Pings;

        /// <summary>
        /// adp_0 to adp_3 each repeat the same fifteen columns; only the prefix differs.
        /// </summary>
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

        // index 12 adp_1
        public ushort[] adp_1_Pings;

        /// <summary>
        /// Columns for the second ADP part, using the same layout as adp_0.
        /// </summary>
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

        // index 13 adp_2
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

        // index 14 adp_3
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

        /// <summary>
        /// This is the last column of the four ADP parts; the profile columns follow.
        /// </summary>
        public float[] adp_3_PhaseToVelocityTop_mps;

        //  index 15 vbProfile
        public float[][] vbProfile_Snr_dB;

        // index 16 btProfile0
        public float[][,] btProfile0_Snr_dB;

        // index 17 btProfile1
        public float[][,] btProfile1_Snr_dB;

        // index 18 adpProfile_0
        public float[][,] adpProfile_0_Snr_db;

        /// <summary>
        /// Jagged over rows, then rectangular: [r][p, k] is element k of vel_mps in profile entry p
        /// of row r. Rows can differ in entry count, but within one row every entry has the same
        /// element count.
        /// </summary>
        public float[][,] adpProfile_0_Vel_mps;

        public float[][,] adpProfile_0_VelStd_mps;

        public float[][,] adpProfile_0_CorScore_pct;

        public float[][,] adpProfile_0_OffsetScore_pct;

        public float[][,] adpProfile_0_PhaseScore_pct;

        public float[][,] adpProfile_0_PhaseUniformity_pct;

        public float[][,] adpProfile_0_Snr1_db;

        public float[][,] adpProfile_0_Snr2_db;

        // index 19 adpProfile_1
        public float[][,] adpProfile_1_Snr_db;

        public float[][,] adpProfile_1_Vel_mps;

        public float[][,] adpProfile_1_VelStd_mps;

        public float[][,] adpProfile_1_CorScore_pct;

        public float[][,] adpProfile_1_OffsetScore_pct;

        public float[][,] adpProfile_1_PhaseScore_pct;

        public float[][,] adpProfile_1_PhaseUniformity_pct;

        public float[][,] adpProfile_1_Snr1_db;

        public float[][,] adpProfile_1_Snr2_db;

        // index 20 adpProfile_2
        public float[][,] adpProfile_2_Snr_db;

        public float[][,] adpProfile_2_Vel_mps;

        public float[][,] adpProfile_2_VelStd_mps;

        public float[][,] adpProfile_2_CorScore_pct;

        public float[][,] adpProfile_2_OffsetScore_pct;

        public float[][,] adpProfile_2_PhaseScore_pct;

        public float[][,] adpProfile_2_PhaseUniformity_pct;

        public float[][,] adpProfile_2_Snr1_db;

        public float[][,] adpProfile_2_Snr2_db;

        // index 21 adpProfile_3
        public float[][,] adpProfile_3_Snr_db;

        public float[][,] adpProfile_3_Vel_mps;

        public float[][,] adpProfile_3_VelStd_mps;

        public float[][,] adpProfile_3_CorScore_pct;

        public float[][,] adpProfile_3_OffsetScore_pct;

        public float[][,] adpProfile_3_PhaseScore_pct;

        public float[][,] adpProfile_3_PhaseUniformity_pct;

        public float[][,] adpProfile_3_Snr1_db;

        public float[][,] adpProfile_3_Snr2_db;

        // index 22 pingTunerProfile
        public float[][,] pingTunerProfile_Snr_dB;

        /// <summary>
        /// Echo is a scalar per profile entry, so it loses one rank compared with Snr_dB above:
        /// [r][p].
        /// </summary>
        public float[][] pingTunerProfile_Echo_dB;

        // index 23 gpsRecord
        public DateTime[][] gpsRecord_UtcTime;

        /// <summary>
        /// The gpsRecord_* columns are read per row together, so at each row their inner arrays
        /// describe the same records in the same order.
        /// </summary>
        public double[][] gpsRecord_Latitude_deg;

        public double[][] gpsRecord_Longtitude_deg;

        public float[][] gpsRecord_HeightMsl_m;

        public float[][] gpsRecord_HeightEllipsoid_m;

        /// <summary>
        /// VelocityNed is an array within each GPS record, giving [r][p, k].
        /// </summary>
        public float[][,] gpsRecord_VelocityNed_mps;

        public float[][] gpsRecord_Heading_deg;

        // index 24 gpsSat
        public byte[][] gpsSat_GnssId;

        public byte[][] gpsSat_SatId;

        /// <summary>
        /// Quality is an array within each satellite entry, so it is stored as byte[][,] like
        /// cnr_dBHz.
        /// </summary>
        public byte[][,] gpsSat_Quality;

        public float[][,] gpsSat_Cnr_dBHz;

        public float[][] gpsSat_Elevation_deg;

        public float[][] gpsSat_Azimuth_deg;

        // index 25 compassSample
        public float[][] compassSample_Heading_deg;

        public float[][] compassSample_Pitch_deg;

        /// <summary>
        /// This is the last of the three repeated-compass columns; each row's inner array has one
        /// angle per compass entry.
        /// </summary>
        public float[][] compassSample_Roll_deg;
    }
}
