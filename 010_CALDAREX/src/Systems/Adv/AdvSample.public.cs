namespace CALDAREX.Systems.Adv
{

	/// <summary>
	/// One parsed sample. Every array has one entry per cell, three in all.
	/// </summary>
	public class AdvSample
	{
		public uint sampleNumber;
		public System.TimeSpan timeSinceStart;
		
		public float voltageV;
		public float tempC;
		public float soundSpeedMps;
		public float pressureDbar;
		public float pressureRawCounts;

		
		/// <summary>
		/// Three calibrated accelerometer readings (m/s^2)
		/// </summary>
		public float[] accelerometer = new float[3];
		
		/// <summary>
		/// Instrument Z axis pitch and roll (degrees)
		/// </summary>
		public float pitchInDeg;
		public float rollDeg;

		/// <summary>
		/// Index 0 to 2 follow the field element order of ADV.Vel, ADV.VelStd and ADV.SNR.
		/// </summary>
		public float[] velCms =				new float[3];
		public float[] velStdCms =			new float[3];
		public float[] snrDb =				new float[3];
	}
}
