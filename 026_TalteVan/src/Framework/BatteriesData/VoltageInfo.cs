/*
 * Holds a charge percentage and a millivolt reading, both set only by the constructor.
 */
namespace TalteVan.Framework.BatteriesData
{
	public class VoltageInfo
	{
		public int PercentFull { get; private set; }

		public int Millivolts { get; private set; }

		public VoltageInfo(int percentFull, int millivolts)
		{
			PercentFull = percentFull;
			Millivolts = millivolts;
		}
	}
}
