namespace G4CompassMath.Enums
{
	/** A simple enum to describe what is up or what
	 * is sideways for convenience.
	 */
	public enum SystemOrientation
	{
		/// <summary>
		/// The order fixes the underlying integer values.
		/// </summary>
		kSystemOrientationDown,
		kSystemOrientationUp,
		kSystemOrientationSide,
	}
}
