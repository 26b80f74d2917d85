using CALDAREX;
using CALDAREX.Collections;

namespace CALDAREX.Ydf {
	/// <summary>
	/// Holds no members and has no behavior.
	/// </summary>
	public class YdfHelp {
		public YdfHelp() {
		}

	}
}
