/*
 * Holds three integer device status codes and round-trips them through a PropertyBag, storing each
 * under its own property name.
 */
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;

namespace TalteVan.Framework.Data.RawSample.River
{
	[Immutable]
	public class SystemStatusData : IPropertyBagSerializable
	{
		public SystemStatusData(int wirelessConnectState, int systemStatusCode, int pcmStatusCode)
		{
			WirelessConnectState = wirelessConnectState;
			SystemStatusCode = systemStatusCode;
			PcmStatusCode = pcmStatusCode;
		}

		public int WirelessConnectState { get; }

		public int SystemStatusCode { get; }

		public int PcmStatusCode { get; }

		public PropertyBag Serialize()
		{
			PropertyBag propBag = new PropertyBag();
			propBag.SetInt("WirelessConnectState", WirelessConnectState);
			propBag.SetInt("SystemStatusCode", SystemStatusCode);
			propBag.SetInt("PcmStatusCode", PcmStatusCode);

			return propBag;
		}

		/// <summary>
		/// Passed as a reader delegate to PropertyBag.GetSerializable by RiverSample, which falls
		/// back to null when no "SystemStatus" entry was saved.
		/// </summary>
		public static SystemStatusData Deserialize(PropertyBag propertyBag)
		{
			return new SystemStatusData(propertyBag);
		}

		/// <summary>
		/// Keys must match those written in Serialize; renaming one side only breaks loading
		/// previously saved data.
		/// </summary>
		public SystemStatusData(PropertyBag propertyBag) : this(propertyBag.GetInt("WirelessConnectState"),
			propertyBag.GetInt("SystemStatusCode"),
			propertyBag.GetInt("PcmStatusCode"))
		{
		}
	}
}
