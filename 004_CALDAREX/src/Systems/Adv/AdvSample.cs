/*
 * Holds one decoded ADV sample; its three-element arrays are allocated up front so AdvSampleParser
 * can write each index in place without sizing them itself.
 */
using System;

namespace CALDAREX.Systems.Adv
{
	public class AdvSample
	{
		public UInt32 sampleNumber;
		public TimeSpan timeSinceStart;
		public float voltageV;
		public float tempC;
		public float soundSpeedMps;
		public float pressureDbar;
		public float pressureRawCounts;
		public float pitchInDeg;
		public float rollDeg;
		public float[] accelerometer = new float[3];
		public float[] velCms = new float[3];
		public float[] velStdCms = new float[3];
		public float[] snrDb = new float[3];

		public AdvSample()
		{
		}

	}
}
