/*
 * Defines the in-memory form of one RS2 sample as built by RiverSampleParser.ParseSample. It holds
 * scalar header values and nested structs that group the sensor, ADP, BT, VB, compass and profile
 * readings. The unit suffix on each member matches the unit string the parser passes when it
 * resolves the field that fills it. Every nested group is a struct held in a field, so the parser
 * can assign a group's members in place.
 */
using System;
using System.Runtime.CompilerServices;
using CALDAREX.Systems;


namespace CALDAREX.Systems.Rs2
{
	public class RiverSample
	{
		//--------------------------------------------------------------------------------
		// Nested structures
		//--------------------------------------------------------------------------------

		public struct Sensors
		{
			public float temperature_C;
			public float salinity_ppt;
			public float battery_V;
			public float soundSpeed_mps;
		}

		public struct ADP
		{			
			public byte pingCount;
			public byte pingMethod;
			public byte beamSetId;
			public float blankingDistance_mm;
			public float pulseLength_mm;
			public float pulseLag_mm;
			public float cellSize_mm;
			public float cellStart_mm;
			public float ambiguityVelocity_mmps;
			public byte ambiguityResType;
			public byte ambiguityResBSetId;
		}

		public struct BT
		{		
			public byte pingCount;
			public byte goodPingCount;
			public byte beamSetId;

			/// <summary>
			/// These arrays come from ReadFieldArray, so their length is whatever the YDF field
			/// holds; this type fixes no length and nothing ties the six arrays to one another.
			/// </summary>
			public float[] range_mm;
			public float[] vel_mmps;
			public float[] velStd_mmps;
			public float[] contrast_dB;
			public float[] strength_dB;
			public float[] recovered_pct;
		}
			
		public struct VB
		{
			public byte pingCount;
			public byte goodPingCount;
			public byte beamSetId;

			/// <summary>
			/// Unlike BT, the VB range, contrast and strength are single values, not arrays.
			/// </summary>
			public float range_mm;
			public float contrast_dB;
			public float strength_dB;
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
			public float temperature_C;

			/// <summary>
			/// AccRaw and MagRaw are short arrays read as a whole, while MagFlux is a single short.
			/// </summary>
			public short[] accRaw;
			public short[] magRaw;
			public short magFlux;
		}

		public struct Profile			
		{
			public float[] vel_mmps;
			public float[] velStd_mmps;
			public float[] corScore_pct;
			public float[] snr_dB;
		}
	
		//--------------------------------------------------------------------------------
		// Fields
		//--------------------------------------------------------------------------------

		public uint sampleNumber;
		public DateTime sampleTime;
		public DateTime actualTime;
			
		public Sensors sensors;

		public ADP adp;

		public BT bt;
	
		public VB vb;

		public Compass compass;

		/// <summary>
		/// One entry per sample of the Profile burst, in burst order; ParseProfile sets an empty
		/// array, not null, when the structure has no Profile burst.
		/// </summary>
		public Profile[] profile;
	}
}
