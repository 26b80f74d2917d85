/*
 * Bundles one station's definition, session info and sample list with a StationTable built at
 * construction, whose sample is the last sample in the list or a blank one. UpdateSamples replaces
 * the list but keeps the same table object, so references to that table held elsewhere stay valid.
 */
using System.Collections.Generic;
using System.Linq;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Framework.HardwareDriver.Data;

namespace TalteVan.Framework.Calculations
{
	/// <summary>
	/// Contains station info required for recalculate
	/// </summary>
	public class StationaryCalculationsHelperStationData
	{
		public StationaryCalculationsHelperStationData(Station station, AdcpSessionInfo adcpSessionInfo, List<RiverSample> samples)
		{
			Station = station;
			AdcpSessionInfo = adcpSessionInfo;
			Samples = samples;
			StationTableItem = new StationTable
			{
				StationRiverSample = Samples.LastOrDefault() ?? StationaryCalculationsHelper.GenerateBlankRiverSample(),
				StationSetup = StationarySingleStationCalculationsHelper.LegacyStationSetupFromStation(station),
				StationMeasurementResults = new StationMeasurementResults(),
				StationRiverMoving = new RiverMovingDischarge()
			};
			StationTableItem.StationRiverMoving.Reset();
		}

		public Station Station { get; }

		public AdcpSessionInfo AdcpSessionInfo { get; }

		public List<RiverSample> Samples { get; private set; }

		/// <summary>
		/// The recalculation helper clears this list on a station's first processed sample and then
		/// adds sample and moving pairs to it.
		/// </summary>
		public List<KeyValuePair<RiverSample, RiverMovingDischarge>> SamplesUsedForProfileAveraging { get; set; } = new List<KeyValuePair<RiverSample, RiverMovingDischarge>>();

		public StationTable StationTableItem { get; }

		public void UpdateSamples(List<RiverSample> samples)
		{
			Samples = samples;
			// An empty new list keeps the previous sample rather than falling back to a blank one.
			StationTableItem.StationRiverSample = Samples.LastOrDefault() ?? StationTableItem.StationRiverSample;
		}
	}
}
