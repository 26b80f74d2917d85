namespace CALDAREX.Systems.Adv
{

	/// <summary>
	/// One parsed auxiliary sample. The profile arrays are sized per sample from its burst.
	/// </summary>
	public class AuxSample
	{
		#region Public interface
		
		/// <summary>
		/// Corresponding navigation sample number.
		/// </summary>
		public uint sampleNumber;

		/// <summary>
		/// Noise level counts (SNR Zero)
		/// </summary>
		public float[] noiseLevel = new float[3];
		
		/// <summary>
		/// Range of first correlation peak (cm)
		/// </summary>
		public float[] peakPositionCm = new float[3];

		/// <summary>
		/// Correlation signal level of peak above noise, in db
		/// </summary>
		public float[] peakLevelDb = new float[3];
		
		/// <summary>
		/// Boundary between valid range and compromised range data (cm)
		/// </summary>
		public float boundaryRangeCm;
		
		/// <summary>
		/// Maximum observed velocity(cm/s)
		/// </summary>
		public float velocityAmbiguityCms;
		
		/// <summary>
		/// Maximum combined burst velocity observed (cm/s)
		/// </summary>
		public float maxPingPrecisionCms;

		/// <summary>
		/// SNR per raw velocity profile bin, in db per ping
		/// </summary>
		public float[][] snrProfilesDb = new float[3][];
		
		/// <summary>
		/// One range per profile bin. It has the same length as each inner SNR profile array.
		/// </summary>
		public float[] rangeProfileCm;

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

		public float[] velCms =				new float[3];
		public float[] velStdCms =			new float[3];
		public float[] snrDb =				new float[3];

		#endregion

	}
}
