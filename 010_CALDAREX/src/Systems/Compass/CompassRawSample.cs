namespace CALDAREX.Systems.Compass
{

	/// <summary>
	/// One sample of magnetic compass data
	/// </summary>
	public struct CompassRawSample
	{
		// Sample number
		public uint sampleNumber;

		// M vector raw mag sensor counts
		public short mx;
		public short my;
		public short mz;

		// A vector raw accelerometer counts
		public short ax;
		public short ay;
		public short az;

		/// <summary>
		/// Each value is padded to a width of 6 characters, so lines line up in a log.
		/// </summary>
		public override string ToString()
		{
			return string.Format(
				"#{0,6} M={1,6},{2,6},{3,6} A={4,6},{5,6},{6,6}",
				sampleNumber, mx, my, mz, ax, ay, az
			);
		}
	}
}
