/*
 * Holds one decoded Aux record, which has scalar values, three-element fields, and profiles whose
 * length the parser sets per record.
 */
namespace CALDAREX.Systems.Adv
{
	public class AuxSample
	{
		public uint sampleNumber;
		public float boundaryRangeCm;
		public float velocityAmbiguityCms;
		public float maxPingPrecisionCms;
		/// <summary>
		/// Left null here; AuxSampleParser sizes it to the entry count of the record's profile
		/// burst.
		/// </summary>
		public float[] rangeProfileCm;
		public float voltageV;
		public float tempC;
		public float soundSpeedMps;
		public float pressureDbar;
		public float pressureRawCounts;
		public float pitchInDeg;
		public float rollDeg;
		public float[] noiseLevel = new float[3];
		public float[] peakPositionCm = new float[3];
		public float[] peakLevelDb = new float[3];
		/// <summary>
		/// Only the outer array exists at construction; the parser allocates each inner profile.
		/// </summary>
		public float[][] snrProfilesDb = new float[3][];
		public float[] accelerometer = new float[3];
		public float[] velCms = new float[3];
		public float[] velStdCms = new float[3];
		public float[] snrDb = new float[3];

		public AuxSample()
		{
		}
	}
}
