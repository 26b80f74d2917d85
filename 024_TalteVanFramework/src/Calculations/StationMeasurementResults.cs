/*
 * Holds one station's mean speed, depth, width and discharge, plus total discharge and total area,
 * as settable doubles.
 */
namespace TalteVan.Framework.Calculations
{
	public class StationMeasurementResults
	{
		public double StationMeanSpeed { get; set; }
		public double StationDepth { get; set; }
		public double StationWidth { get; set; }
		public double StationDischarge { get; set; }
		public double TotalDischarge { get; set; }
		public double TotalArea { get; set; }
	}
}
