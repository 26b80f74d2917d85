/*
 * Pairs an ADCP measurement id with its station setup and measurement summary in get-only
 * properties, and converts the trio to and from a PropertyBag. Serialize writes the three values
 * under fixed keys. The PropertyBag constructor reads the same keys back and hands the nested
 * objects to Station.Deserialize and AdcpMeasurementSummary.Deserialize.
 */
using System;
using System.Text;

using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Framework.Reports;
using TalteVan.Globals.Tools;

namespace TalteVan.Framework.Data.Stationary
{
	[Immutable]
	public class StationaryConfiguration : IPropertyBagSerializable
	{
		public StationaryConfiguration(String adcpMeasurementId, Station setup, bool isEnabledInSessionSummary, AdcpMeasurementSummary summary)
		{
			AdcpMeasurementId = adcpMeasurementId;
			Setup = setup;
			Summary = summary;
		}

		#region Serialization
		public String AdcpMeasurementId { get; }
		public Station Setup { get; }
		public AdcpMeasurementSummary Summary { get; }

		public PropertyBag Serialize()
		{
			var propertyBag = new PropertyBag();
			propertyBag.SetString("AdcpMeasurementId", AdcpMeasurementId);
			propertyBag.SetSerializable("Setup", Setup);
			propertyBag.SetSerializable("Summary", Summary);
			return propertyBag;
		}

		/// <summary>
		/// The key strings must match those written in Serialize exactly; renaming either side
		/// breaks reading previously saved bags.
		/// </summary>
		public StationaryConfiguration(PropertyBag propertyBag)
			: this(propertyBag.GetString("AdcpMeasurementId"), propertyBag.GetSerializable("Setup", Station.Deserialize), false, propertyBag.GetSerializable("Summary", AdcpMeasurementSummary.Deserialize)) { }

		public static StationaryConfiguration Deserialize(PropertyBag propertyBag)
		{
			return new StationaryConfiguration(propertyBag);
		}
		#endregion
	}
}
