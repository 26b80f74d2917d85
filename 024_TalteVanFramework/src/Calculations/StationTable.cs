/*
 * Groups one station's latest river sample, moving-discharge state, legacy setup and results,
 * which the stationary recalculation helper reads and writes for each station.
 */
using TalteVan.Framework.Data.RawSample.River;

namespace TalteVan.Framework.Calculations
{
	/// <summary>
	/// Similar to StationTable struct in Dash 1.2.6
	/// </summary>
	public class StationTable
	{
		public RiverSample StationRiverSample {get; set; }
		public RiverMovingDischarge StationRiverMoving { get; set; }
		public LegacyStationSetup StationSetup { get; set; }
		public StationMeasurementResults StationMeasurementResults { get; set; }
	}
}
