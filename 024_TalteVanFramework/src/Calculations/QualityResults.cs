/*
 * Holds two per-sample quality figures: discharge percentage and boat-to-water speed ratio.
 */
namespace TalteVan.Framework.Calculations
{
	public class QualityResults
	{
		public double PercentDischarge { get; set; }
		public double BoatWaterSpeedRatio { get; set; }
	}


}
