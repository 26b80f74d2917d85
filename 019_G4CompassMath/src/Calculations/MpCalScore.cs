/*! \class MpCalScore
 *  \brief Quality score from a mask map.
 *  It carries a value from one to five for heading, vertical, mask and overall quality.
 * 5 is best, zero is missing.
 */
namespace G4CompassMath.Calculations
{
	public struct MpCalScore
	{
		// Typically a value between 1 and 5, 5 being BEST
		public byte H, V, M, Q;
		public MpCalScore(byte h, byte v, byte m, byte q) { H = h; V = v; M = m; Q = q; } 
	}
}
