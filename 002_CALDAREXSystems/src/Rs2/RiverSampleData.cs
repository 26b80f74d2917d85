/*
 * Holds a range of RS2 samples in column form, as RiverSampleParser.ParseSampleData fills it: one
 * array per field rather than one RiverSample per sample. Each name joins the group and the member
 * with an underscore, mirroring RiverSample's nested members, and keeps the same unit suffix.
 * One-dimensional arrays come from scalar reads, and two-dimensional arrays come from the
 * array-valued BT and compass fields.
 */
using System;
using System.Runtime.CompilerServices;
using CALDAREX.Systems;

namespace CALDAREX.Systems.Rs2
{
	public class RiverSampleData
	{
		//--------------------------------------------------------------------------------
		// Fields
		//--------------------------------------------------------------------------------

		public uint[] sampleNumber;
		public DateTime[] sampleTime;
		public DateTime[] actualTime;

		public float[] sensors_Temperature_C;
		public float[] sensors_Salinity_ppt;
		public float[] sensors_Battery_V;
		public float[] sensors_SoundSpeed_mps;

		public byte[] adp_PingCount;
		public byte[] adp_PingMethod;
		public byte[] adp_BeamSetId;
		public float[] adp_BlankingDistance_mm;
		public float[] adp_PulseLength_mm;
		public float[] adp_PulseLag_mm;
		public float[] adp_CellSize_mm;
		public float[] adp_CellStart_mm;
		public float[] adp_AmbiguityVelocity_mmps;
		public byte[] adp_AmbiguityResType;
		public byte[] adp_AmbiguityResBSetId;

		public byte[] bt_PingCount;
		public byte[] bt_GoodPingCount;
		public byte[] bt_BeamSetId;

		/// <summary>
		/// Filled by ReadField2D over the whole requested range in one call, where RiverSample
		/// keeps a separate float[] per sample.
		/// </summary>
		public float[,] bt_Range_mm;
		public float[,] bt_Vel_mmps;
		public float[,] bt_VelStd_mmps;
		public float[,] bt_Contrast_dB;
		public float[,] bt_Strength_dB;
		public float[,] bt_Recovered_pct;

		public byte[] vb_PingCount;
		public byte[] vb_GoodPingCount;
		public byte[] vb_BeamSetId;

		public float[] vb_Range_mm;
		public float[] vb_Contrast_dB;
		public float[] vb_Strength_dB;

		public float[] compass_Heading_deg;
		public float[] compass_Pitch_deg;
		public float[] compass_Roll_deg;
		public float[] compass_StdHeading_deg;
		public float[] compass_StdPitch_deg;
		public float[] compass_StdRoll_deg;
		public float[] compass_MagError_pct;
		public float[] compass_Temperature_C;

		/// <summary>
		/// AccRaw and MagRaw take the same two-dimensional path with short elements, and MagFlux
		/// stays a one-dimensional column.
		/// </summary>
		public short[,] compass_AccRaw;
		public short[,] compass_MagRaw;
		public short[] compass_MagFlux;

		/// <summary>
		/// Each profile field is a jagged array of float[,] blocks returned by ReadBurstField2D,
		/// because profile values sit in the Profile burst rather than in the outer sample.
		/// </summary>
		public float[][,] profile_Vel_mmps;
		public float[][,] profile_VelStd_mmps;
		public float[][,] profile_CorScore_pct;
		public float[][,] profile_Snr_dB;
	}
}
