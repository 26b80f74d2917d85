/*
 * Turns RS2 YDF samples into RiverSample objects one at a time, or a range of a YdfTable into one
 * column-form RiverSampleData. The constructor resolves every field once into an accessor field
 * and finds the index of the Profile burst. ParseSample, ParseProfile and ParseSampleData then
 * reuse those accessors for every read, so no read looks a field up by name. An instance is tied
 * to the YdfSampleStructure given to its constructor, because every accessor and the burst index
 * come from it.
 */
using CALDAREX.Ydf;
using System;
using System.Linq;
using CALDAREX.Systems;
using CALDAREX.Systems.Base;

namespace CALDAREX.Systems.Rs2
{
	/// <summary>
	/// Parse YDF samples of RS2 to RiverSample structure.
	/// </summary>
	public class RiverSampleParser : BaseSampleParser<RiverSample>
	{
		//--------------------------------------------------------------------------------
		// Fields
		//--------------------------------------------------------------------------------

		YdfDataAccess sampleNumber_accessor;
		/// <summary>
		/// Like every accessor in this class, it is assigned only in the constructor and is read
		/// again for each parsed sample or table range.
		/// </summary>
		YdfDataAccess sampleTime_accessor;
		YdfDataAccess actualTime_accessor;

		YdfDataAccess sensors_temperature_C_accessor;
		YdfDataAccess sensors_salinity_ppt_accessor;
		YdfDataAccess sensors_battery_V_accessor;
		YdfDataAccess sensors_soundSpeed_mps_accessor;

		YdfDataAccess adp_pingCount_accessor;
		YdfDataAccess adp_pingMethod_accessor;
		YdfDataAccess adp_beamSetId_accessor;
		YdfDataAccess adp_blankingDistance_mm_accessor;
		YdfDataAccess adp_pulseLength_mm_accessor;
		YdfDataAccess adp_pulseLag_mm_accessor;
		YdfDataAccess adp_cellSize_mm_accessor;
		YdfDataAccess adp_cellStart_mm_accessor;
		YdfDataAccess adp_ambiguityVelocity_mmps_accessor;
		YdfDataAccess adp_ambiguityResType_accessor;
		YdfDataAccess adp_ambiguityResBSetId_accessor;

		YdfDataAccess bt_pingCount_accessor;
		YdfDataAccess bt_goodPingCount_accessor;
		YdfDataAccess bt_beamSetId_accessor;
		YdfDataAccess bt_range_mm_accessor;
		YdfDataAccess bt_vel_mmps_accessor;
		YdfDataAccess bt_velStd_mmps_accessor;
		YdfDataAccess bt_contrast_dB_accessor;
		YdfDataAccess bt_strength_dB_accessor;
		YdfDataAccess bt_recovered_pct_accessor;

		YdfDataAccess vb_pingCount_accessor;
		YdfDataAccess vb_goodPingCount_accessor;
		YdfDataAccess vb_beamSetId_accessor;
		YdfDataAccess vb_range_mm_accessor;
		YdfDataAccess vb_contrast_dB_accessor;
		YdfDataAccess vb_strength_dB_accessor;

		YdfDataAccess compass_heading_deg_accessor;
		YdfDataAccess compass_pitch_deg_accessor;
		YdfDataAccess compass_roll_deg_accessor;
		YdfDataAccess compass_stdHeading_deg_accessor;
		YdfDataAccess compass_stdPitch_deg_accessor;
		YdfDataAccess compass_stdRoll_deg_accessor;
		YdfDataAccess compass_magError_pct_accessor;
		YdfDataAccess compass_temperature_C_accessor;
		YdfDataAccess compass_accRaw_accessor;
		YdfDataAccess compass_magRaw_accessor;
		YdfDataAccess compass_magFlux_accessor;

		YdfDataAccess profile_vel_mmps_accessor;
		YdfDataAccess profile_velStd_mmps_accessor;
		YdfDataAccess profile_corScore_pct_accessor;
		YdfDataAccess profile_snr_dB_accessor;

		/// <summary>
		/// Position of the burst named "Profile" in the structure's burst list. ParseProfile treats
		/// a negative value as meaning there is no Profile burst and returns an empty array.
		/// </summary>
		int Profile_burstIndex;

		//--------------------------------------------------------------------------------
		// Constructors
		//--------------------------------------------------------------------------------

		/// <summary>
		/// The constructor of the class initializes some variables and create the YDF constants used in parsing YDF samples.
		/// </summary>
		/// <param name="sampleStructure">Structure of YDF sample.</param>
		public RiverSampleParser(YdfSampleStructure sampleStructure)
			: base(sampleStructure)
		{
			// Each lookup passes the field's dotted path, a unit string that matches the suffix of
			// the member it fills (empty for counts, ids and times) and 0. The order of these
			// lookups has no effect, since each one only sets its own field.
			this.sampleNumber_accessor = sampleStructure.GetFieldAccessOrNullAccess ("SampleNumber", "", 0);
			this.sampleTime_accessor = sampleStructure.GetFieldAccessOrNullAccess ("SampleTime", "", 0);
			this.actualTime_accessor = sampleStructure.GetFieldAccessOrNullAccess ("ActualTime", "", 0);

			this.sensors_temperature_C_accessor = sampleStructure.GetFieldAccessOrNullAccess ("Sensors.Temperature", "C", 0);
			this.sensors_salinity_ppt_accessor = sampleStructure.GetFieldAccessOrNullAccess ("Sensors.Salinity", "ppt", 0);
			this.sensors_battery_V_accessor = sampleStructure.GetFieldAccessOrNullAccess ("Sensors.Battery", "V", 0);
			this.sensors_soundSpeed_mps_accessor = sampleStructure.GetFieldAccessOrNullAccess ("Sensors.SoundSpeed", "m/s", 0);

			this.adp_pingCount_accessor = sampleStructure.GetFieldAccessOrNullAccess ("ADP.PingCount", "", 0);
			this.adp_pingMethod_accessor = sampleStructure.GetFieldAccessOrNullAccess ("ADP.PingMethod", "", 0);
			this.adp_beamSetId_accessor = sampleStructure.GetFieldAccessOrNullAccess ("ADP.BeamSetId", "", 0);
			this.adp_blankingDistance_mm_accessor = sampleStructure.GetFieldAccessOrNullAccess ("ADP.BlankingDistance", "mm", 0);
			this.adp_pulseLength_mm_accessor = sampleStructure.GetFieldAccessOrNullAccess ("ADP.PulseLength", "mm", 0);
			this.adp_pulseLag_mm_accessor = sampleStructure.GetFieldAccessOrNullAccess ("ADP.PulseLag", "mm", 0);
			this.adp_cellSize_mm_accessor = sampleStructure.GetFieldAccessOrNullAccess ("ADP.CellSize", "mm", 0);
			this.adp_cellStart_mm_accessor = sampleStructure.GetFieldAccessOrNullAccess ("ADP.CellStart", "mm", 0);
			this.adp_ambiguityVelocity_mmps_accessor = sampleStructure.GetFieldAccessOrNullAccess ("ADP.AmbiguityVelocity", "mm/s", 0);
			this.adp_ambiguityResType_accessor = sampleStructure.GetFieldAccessOrNullAccess ("ADP.AmbiguityResType", "", 0);
			this.adp_ambiguityResBSetId_accessor = sampleStructure.GetFieldAccessOrNullAccess ("ADP.AmbiguityResBSetId", "", 0);

			this.bt_pingCount_accessor = sampleStructure.GetFieldAccessOrNullAccess ("BT.PingCount", "", 0);
			this.bt_goodPingCount_accessor = sampleStructure.GetFieldAccessOrNullAccess ("BT.GoodPingCount", "", 0);
			this.bt_beamSetId_accessor = sampleStructure.GetFieldAccessOrNullAccess ("BT.BeamSetId", "", 0);
			// BT range, velocity and quality fields are resolved exactly like scalars. The
			// difference shows only at read time: ParseSample uses ReadFieldArray and
			// ParseSampleData uses ReadField2D.
			this.bt_range_mm_accessor = sampleStructure.GetFieldAccessOrNullAccess ("BT.Range", "mm", 0);
			this.bt_vel_mmps_accessor = sampleStructure.GetFieldAccessOrNullAccess ("BT.Vel", "mm/s", 0);
			this.bt_velStd_mmps_accessor = sampleStructure.GetFieldAccessOrNullAccess ("BT.VelStd", "mm/s", 0);
			this.bt_contrast_dB_accessor = sampleStructure.GetFieldAccessOrNullAccess ("BT.Contrast", "dB", 0);
			this.bt_strength_dB_accessor = sampleStructure.GetFieldAccessOrNullAccess ("BT.Strength", "dB", 0);
			this.bt_recovered_pct_accessor = sampleStructure.GetFieldAccessOrNullAccess ("BT.Recovered", "%", 0);

			this.vb_pingCount_accessor = sampleStructure.GetFieldAccessOrNullAccess ("VB.PingCount", "", 0);
			this.vb_goodPingCount_accessor = sampleStructure.GetFieldAccessOrNullAccess ("VB.GoodPingCount", "", 0);
			this.vb_beamSetId_accessor = sampleStructure.GetFieldAccessOrNullAccess ("VB.BeamSetId", "", 0);
			this.vb_range_mm_accessor = sampleStructure.GetFieldAccessOrNullAccess ("VB.Range", "mm", 0);
			this.vb_contrast_dB_accessor = sampleStructure.GetFieldAccessOrNullAccess ("VB.Contrast", "dB", 0);
			this.vb_strength_dB_accessor = sampleStructure.GetFieldAccessOrNullAccess ("VB.Strength", "dB", 0);

			this.compass_heading_deg_accessor = sampleStructure.GetFieldAccessOrNullAccess ("Compass.Heading", "deg", 0);
			this.compass_pitch_deg_accessor = sampleStructure.GetFieldAccessOrNullAccess ("Compass.Pitch", "deg", 0);
			this.compass_roll_deg_accessor = sampleStructure.GetFieldAccessOrNullAccess ("Compass.Roll", "deg", 0);
			this.compass_stdHeading_deg_accessor = sampleStructure.GetFieldAccessOrNullAccess ("Compass.StdHeading", "deg", 0);
			this.compass_stdPitch_deg_accessor = sampleStructure.GetFieldAccessOrNullAccess ("Compass.StdPitch", "deg", 0);
			this.compass_stdRoll_deg_accessor = sampleStructure.GetFieldAccessOrNullAccess ("Compass.StdRoll", "deg", 0);
			this.compass_magError_pct_accessor = sampleStructure.GetFieldAccessOrNullAccess ("Compass.MagError", "%", 0);
			this.compass_temperature_C_accessor = sampleStructure.GetFieldAccessOrNullAccess ("Compass.Temperature", "C", 0);
			// AccRaw, MagRaw and MagFlux are looked up with an empty unit string, and their values
			// are later read as short rather than float.
			this.compass_accRaw_accessor = sampleStructure.GetFieldAccessOrNullAccess ("Compass.AccRaw", "", 0);
			this.compass_magRaw_accessor = sampleStructure.GetFieldAccessOrNullAccess ("Compass.MagRaw", "", 0);
			this.compass_magFlux_accessor = sampleStructure.GetFieldAccessOrNullAccess ("Compass.MagFlux", "", 0);

			// These four accessors are resolved from the top-level structure here, but
			// ParseProfile applies them to each sample of the Profile burst rather than to the
			// outer sample.
			this.profile_vel_mmps_accessor = sampleStructure.GetFieldAccessOrNullAccess ("Profile.Vel", "mm/s", 0);
			this.profile_velStd_mmps_accessor = sampleStructure.GetFieldAccessOrNullAccess ("Profile.VelStd", "mm/s", 0);
			this.profile_corScore_pct_accessor = sampleStructure.GetFieldAccessOrNullAccess ("Profile.CorScore", "%", 0);
			this.profile_snr_dB_accessor = sampleStructure.GetFieldAccessOrNullAccess ("Profile.Snr", "dB", 0);

			// Resolved once and stored, so ParseProfile can index ydfSample.Bursts directly for
			// every sample instead of searching by name.
			this.Profile_burstIndex = sampleStructure.BurstStructures.IndexOfName ("Profile");
		}

		public override RiverSample ParseSample (YdfSample ydfSample)
		{
			// RiverSample is a class whose groups are struct fields, so member assignments such as
			// sample.sensors.temperature_C write straight into the object. If the groups were
			// properties, these assignments would not compile.
			RiverSample sample = new RiverSample ();

			// Each ReadField result is cast to the member's type, so the uint, DateTime, float,
			// byte and short casts below set the type each field is expected to yield.
			sample.sampleNumber = (uint)ydfSample.ReadField (sampleNumber_accessor, 0);
			sample.sampleTime = (DateTime)ydfSample.ReadField (sampleTime_accessor, 0);
			sample.actualTime = (DateTime)ydfSample.ReadField (actualTime_accessor, 0);

			sample.sensors.temperature_C = (float)ydfSample.ReadField (sensors_temperature_C_accessor, 0);
			sample.sensors.salinity_ppt = (float)ydfSample.ReadField (sensors_salinity_ppt_accessor, 0);
			sample.sensors.battery_V = (float)ydfSample.ReadField (sensors_battery_V_accessor, 0);
			sample.sensors.soundSpeed_mps = (float)ydfSample.ReadField (sensors_soundSpeed_mps_accessor, 0);

			sample.adp.pingCount = (byte)ydfSample.ReadField (adp_pingCount_accessor, 0);
			sample.adp.pingMethod = (byte)ydfSample.ReadField (adp_pingMethod_accessor, 0);
			sample.adp.beamSetId = (byte)ydfSample.ReadField (adp_beamSetId_accessor, 0);
			sample.adp.blankingDistance_mm = (float)ydfSample.ReadField (adp_blankingDistance_mm_accessor, 0);
			sample.adp.pulseLength_mm = (float)ydfSample.ReadField (adp_pulseLength_mm_accessor, 0);
			sample.adp.pulseLag_mm = (float)ydfSample.ReadField (adp_pulseLag_mm_accessor, 0);
			sample.adp.cellSize_mm = (float)ydfSample.ReadField (adp_cellSize_mm_accessor, 0);
			sample.adp.cellStart_mm = (float)ydfSample.ReadField (adp_cellStart_mm_accessor, 0);
			sample.adp.ambiguityVelocity_mmps = (float)ydfSample.ReadField (adp_ambiguityVelocity_mmps_accessor, 0);
			sample.adp.ambiguityResType = (byte)ydfSample.ReadField (adp_ambiguityResType_accessor, 0);
			sample.adp.ambiguityResBSetId = (byte)ydfSample.ReadField (adp_ambiguityResBSetId_accessor, 0);

			sample.bt.pingCount = (byte)ydfSample.ReadField (bt_pingCount_accessor, 0);
			sample.bt.goodPingCount = (byte)ydfSample.ReadField (bt_goodPingCount_accessor, 0);
			sample.bt.beamSetId = (byte)ydfSample.ReadField (bt_beamSetId_accessor, 0);
			// BT members are arrays, so they come from ReadFieldArray<float>. Their lengths are
			// taken from the sample as they stand and are not checked against one another here.
			sample.bt.range_mm = ydfSample.ReadFieldArray<float> (bt_range_mm_accessor, 0);
			sample.bt.vel_mmps = ydfSample.ReadFieldArray<float> (bt_vel_mmps_accessor, 0);
			sample.bt.velStd_mmps = ydfSample.ReadFieldArray<float> (bt_velStd_mmps_accessor, 0);
			sample.bt.contrast_dB = ydfSample.ReadFieldArray<float> (bt_contrast_dB_accessor, 0);
			sample.bt.strength_dB = ydfSample.ReadFieldArray<float> (bt_strength_dB_accessor, 0);
			sample.bt.recovered_pct = ydfSample.ReadFieldArray<float> (bt_recovered_pct_accessor, 0);

			sample.vb.pingCount = (byte)ydfSample.ReadField (vb_pingCount_accessor, 0);
			sample.vb.goodPingCount = (byte)ydfSample.ReadField (vb_goodPingCount_accessor, 0);
			sample.vb.beamSetId = (byte)ydfSample.ReadField (vb_beamSetId_accessor, 0);
			// VB range, contrast and strength are single values, so they use the scalar ReadField
			// even though the matching BT fields are arrays.
			sample.vb.range_mm = (float)ydfSample.ReadField (vb_range_mm_accessor, 0);
			sample.vb.contrast_dB = (float)ydfSample.ReadField (vb_contrast_dB_accessor, 0);
			sample.vb.strength_dB = (float)ydfSample.ReadField (vb_strength_dB_accessor, 0);

			sample.compass.heading_deg = (float)ydfSample.ReadField (compass_heading_deg_accessor, 0);
			sample.compass.pitch_deg = (float)ydfSample.ReadField (compass_pitch_deg_accessor, 0);
			sample.compass.roll_deg = (float)ydfSample.ReadField (compass_roll_deg_accessor, 0);
			sample.compass.stdHeading_deg = (float)ydfSample.ReadField (compass_stdHeading_deg_accessor, 0);
			sample.compass.stdPitch_deg = (float)ydfSample.ReadField (compass_stdPitch_deg_accessor, 0);
			sample.compass.stdRoll_deg = (float)ydfSample.ReadField (compass_stdRoll_deg_accessor, 0);
			sample.compass.magError_pct = (float)ydfSample.ReadField (compass_magError_pct_accessor, 0);
			sample.compass.temperature_C = (float)ydfSample.ReadField (compass_temperature_C_accessor, 0);
			// AccRaw and MagRaw are read whole as short arrays, and MagFlux is read as one short.
			sample.compass.accRaw = ydfSample.ReadFieldArray<short> (compass_accRaw_accessor, 0);
			sample.compass.magRaw = ydfSample.ReadFieldArray<short> (compass_magRaw_accessor, 0);
			sample.compass.magFlux = (short)ydfSample.ReadField (compass_magFlux_accessor, 0);

			// Profile is filled last and through its own method because its values come from the
			// sample's Profile burst, with one entry per burst sample.
			sample.profile = ParseProfile (ydfSample);

			return sample;
		}

		/// <summary>
		/// Read data fields from YDF sample and returns the field data in RiverSampleData structure.
		/// </summary>
		public RiverSampleData ParseSampleData (YdfTable ydfTable, int startSample = 0, int sampleCount = -1)
		{
			// Reads each field for the range given by startSample and sampleCount in one table
			// call, producing arrays instead of one RiverSample per sample. Both range arguments
			// go unchanged into every read, so all arrays in the result cover the same sample
			// range. The defaults 0 and -1 are passed through as they are, and YdfTable alone
			// decides what they select.
			RiverSampleData data = new RiverSampleData ();

			// Scalar fields use ReadField<T> with the same 0 argument as in ParseSample and return
			// a one-dimensional array of T.
			data.sampleNumber = ydfTable.ReadField<uint> (sampleNumber_accessor, 0, startSample, sampleCount);
			data.sampleTime = ydfTable.ReadField<DateTime> (sampleTime_accessor, 0, startSample, sampleCount);
			data.actualTime = ydfTable.ReadField<DateTime> (actualTime_accessor, 0, startSample, sampleCount);

			data.sensors_Temperature_C = ydfTable.ReadField<float> (sensors_temperature_C_accessor, 0, startSample, sampleCount);
			data.sensors_Salinity_ppt = ydfTable.ReadField<float> (sensors_salinity_ppt_accessor, 0, startSample, sampleCount);
			data.sensors_Battery_V = ydfTable.ReadField<float> (sensors_battery_V_accessor, 0, startSample, sampleCount);
			data.sensors_SoundSpeed_mps = ydfTable.ReadField<float> (sensors_soundSpeed_mps_accessor, 0, startSample, sampleCount);

			data.adp_PingCount = ydfTable.ReadField<byte> (adp_pingCount_accessor, 0, startSample, sampleCount);
			data.adp_PingMethod = ydfTable.ReadField<byte> (adp_pingMethod_accessor, 0, startSample, sampleCount);
			data.adp_BeamSetId = ydfTable.ReadField<byte> (adp_beamSetId_accessor, 0, startSample, sampleCount);
			data.adp_BlankingDistance_mm = ydfTable.ReadField<float> (adp_blankingDistance_mm_accessor, 0, startSample, sampleCount);
			data.adp_PulseLength_mm = ydfTable.ReadField<float> (adp_pulseLength_mm_accessor, 0, startSample, sampleCount);
			data.adp_PulseLag_mm = ydfTable.ReadField<float> (adp_pulseLag_mm_accessor, 0, startSample, sampleCount);
			data.adp_CellSize_mm = ydfTable.ReadField<float> (adp_cellSize_mm_accessor, 0, startSample, sampleCount);
			data.adp_CellStart_mm = ydfTable.ReadField<float> (adp_cellStart_mm_accessor, 0, startSample, sampleCount);
			data.adp_AmbiguityVelocity_mmps = ydfTable.ReadField<float> (adp_ambiguityVelocity_mmps_accessor, 0, startSample, sampleCount);
			data.adp_AmbiguityResType = ydfTable.ReadField<byte> (adp_ambiguityResType_accessor, 0, startSample, sampleCount);
			data.adp_AmbiguityResBSetId = ydfTable.ReadField<byte> (adp_ambiguityResBSetId_accessor, 0, startSample, sampleCount);

			data.bt_PingCount = ydfTable.ReadField<byte> (bt_pingCount_accessor, 0, startSample, sampleCount);
			data.bt_GoodPingCount = ydfTable.ReadField<byte> (bt_goodPingCount_accessor, 0, startSample, sampleCount);
			data.bt_BeamSetId = ydfTable.ReadField<byte> (bt_beamSetId_accessor, 0, startSample, sampleCount);
			// Array-valued BT fields use ReadField2D, which takes no 0 argument and returns a
			// float[,] for the range.
			data.bt_Range_mm = ydfTable.ReadField2D<float> (bt_range_mm_accessor, startSample, sampleCount);
			data.bt_Vel_mmps = ydfTable.ReadField2D<float> (bt_vel_mmps_accessor, startSample, sampleCount);
			data.bt_VelStd_mmps = ydfTable.ReadField2D<float> (bt_velStd_mmps_accessor, startSample, sampleCount);
			data.bt_Contrast_dB = ydfTable.ReadField2D<float> (bt_contrast_dB_accessor, startSample, sampleCount);
			data.bt_Strength_dB = ydfTable.ReadField2D<float> (bt_strength_dB_accessor, startSample, sampleCount);
			data.bt_Recovered_pct = ydfTable.ReadField2D<float> (bt_recovered_pct_accessor, startSample, sampleCount);

			data.vb_PingCount = ydfTable.ReadField<byte> (vb_pingCount_accessor, 0, startSample, sampleCount);
			data.vb_GoodPingCount = ydfTable.ReadField<byte> (vb_goodPingCount_accessor, 0, startSample, sampleCount);
			data.vb_BeamSetId = ydfTable.ReadField<byte> (vb_beamSetId_accessor, 0, startSample, sampleCount);
			data.vb_Range_mm = ydfTable.ReadField<float> (vb_range_mm_accessor, 0, startSample, sampleCount);
			data.vb_Contrast_dB = ydfTable.ReadField<float> (vb_contrast_dB_accessor, 0, startSample, sampleCount);
			data.vb_Strength_dB = ydfTable.ReadField<float> (vb_strength_dB_accessor, 0, startSample, sampleCount);

			data.compass_Heading_deg = ydfTable.ReadField<float> (compass_heading_deg_accessor, 0, startSample, sampleCount);
			data.compass_Pitch_deg = ydfTable.ReadField<float> (compass_pitch_deg_accessor, 0, startSample, sampleCount);
			data.compass_Roll_deg = ydfTable.ReadField<float> (compass_roll_deg_accessor, 0, startSample, sampleCount);
			data.compass_StdHeading_deg = ydfTable.ReadField<float> (compass_stdHeading_deg_accessor, 0, startSample, sampleCount);
			data.compass_StdPitch_deg = ydfTable.ReadField<float> (compass_stdPitch_deg_accessor, 0, startSample, sampleCount);
			data.compass_StdRoll_deg = ydfTable.ReadField<float> (compass_stdRoll_deg_accessor, 0, startSample, sampleCount);
			data.compass_MagError_pct = ydfTable.ReadField<float> (compass_magError_pct_accessor, 0, startSample, sampleCount);
			data.compass_Temperature_C = ydfTable.ReadField<float> (compass_temperature_C_accessor, 0, startSample, sampleCount);
			// AccRaw and MagRaw use ReadField2D<short>, and MagFlux stays a scalar
			// ReadField<short> column.
			data.compass_AccRaw = ydfTable.ReadField2D<short> (compass_accRaw_accessor, startSample, sampleCount);
			data.compass_MagRaw = ydfTable.ReadField2D<short> (compass_magRaw_accessor, startSample, sampleCount);
			data.compass_MagFlux = ydfTable.ReadField<short> (compass_magFlux_accessor, 0, startSample, sampleCount);

			// Profile fields come from ReadBurstField2D, which returns a jagged array of float[,]
			// blocks rather than the RiverSample.Profile structs that ParseProfile builds.
			data.profile_Vel_mmps = ydfTable.ReadBurstField2D<float> (profile_vel_mmps_accessor, startSample, sampleCount);
			data.profile_VelStd_mmps = ydfTable.ReadBurstField2D<float> (profile_velStd_mmps_accessor, startSample, sampleCount);
			data.profile_CorScore_pct = ydfTable.ReadBurstField2D<float> (profile_corScore_pct_accessor, startSample, sampleCount);
			data.profile_Snr_dB = ydfTable.ReadBurstField2D<float> (profile_snr_dB_accessor, startSample, sampleCount);
		
			return data;
		}

		/// <summary>
		/// Builds the profile array for one sample: one RiverSample.Profile per sample of its
		/// Profile burst, each holding four arrays read from that burst sample. For example, a
		/// burst with SampleCount 3 yields three profiles, filled from burst[0], burst[1] and
		/// burst[2] in that order.
		/// </summary>
		RiverSample.Profile[] ParseProfile (YdfSample ydfSample)
		{
			// A negative index means the structure has no burst named Profile. In that case an
			// empty array is returned, so sample.profile is never null after ParseSample.
			if (Profile_burstIndex < 0)
			{
				return new RiverSample.Profile[]{ };
			}

			// The burst index found once in the constructor is reused here for every sample.
			YdfBurstData burst = ydfSample.Bursts[Profile_burstIndex];
			RiverSample.Profile[] profiles = new RiverSample.Profile[burst.SampleCount];
			// profiles.Length equals burst.SampleCount, so the loop visits each burst sample once;
			// a burst with no samples returns an empty array.
			for (int cellIndex = 0; cellIndex < profiles.Length; cellIndex++)
			{
				RiverSample.Profile profile = new RiverSample.Profile();

				YdfSample cellSample = burst [cellIndex];
				profile.vel_mmps = cellSample.ReadFieldArray<float> (profile_vel_mmps_accessor, 0);
				profile.velStd_mmps = cellSample.ReadFieldArray<float> (profile_velStd_mmps_accessor, 0);
				profile.corScore_pct = cellSample.ReadFieldArray<float> (profile_corScore_pct_accessor, 0);
				profile.snr_dB = cellSample.ReadFieldArray<float> (profile_snr_dB_accessor, 0);

				// Profile is a struct, so the filled local is copied into the array slot here; any
				// later change to the local would not reach the array.
				profiles [cellIndex] = profile;
			}

			return profiles;
		}
	}
}
