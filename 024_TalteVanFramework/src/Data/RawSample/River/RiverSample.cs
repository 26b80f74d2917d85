using System.Linq;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Framework.Tools;
using System.Collections.ObjectModel;
using TalteVan.Framework.Calculations.AdpProfileResolution.Adp;
using TalteVan.Framework.Tools.SerializationAttributes;
using System;

namespace TalteVan.Framework.Data.RawSample.River
{
	/// <summary>
	/// Base class for raw river samples.
	/// </summary>
	[Immutable]
	public class RiverSample : IPropertyBagSerializable
	{
		/// <summary>
		/// Shared empty list used whenever no raw GPS lines exist, so RawGpsData is never null and
		/// no new empty array is made per sample.
		/// </summary>
		private static readonly ReadOnlyCollection<string> EmptyRawGpsData = new ReadOnlyCollection<string>(new string[0]);

		/// <summary>
		/// Creates a new sample from the provided data.
		/// </summary>
		/// <param name="sampleNumber">Index of the sample (1-based index).</param>
		/// <param name="sampleTime">Start time of the sample</param>
		/// <param name="actualSampleTime">Actual start time of the sample; will be identical to sampleTime for PostProcessed samples.</param>
		/// <param name="bt">Data received from Bottom Track subsystem, guaranteed to be non-null.</param>
		/// <param name="adp">Data received from ADP-type subsystems (short/long FC), guaranteed to be non-null.</param>
		/// <param name="gps">Calculated GPS sample, if any.</param>
		/// <param name="gga">Calculated GGA sample, if any.</param>
		/// <param name="vtg">Calculated VTG sample, if any.</param>
		/// <param name="sensors">Data read from the ADP's sensors, guaranteed to be non-null.</param>
		/// <param name="vb">Data read from the VB sub-system, guaranteed to be non-null.</param>
		/// <param name="compass">Compass data, guaranteed to be non-null (but possibly an UnknownCompassData instance).</param>
		/// <param name="systemStatus">Current ADP device system status, if available.</param>
		/// <param name="profileBeams">Sample profile beams. Should contain BMT and BM5.</param>
		/// <param name="gpsRecords">GPS records submitted during this sample.</param>
		/// <param name="rawGpsData">Raw GPS data submitted during this sample.</param>
		public RiverSample(
			int sampleNumber,
			DateTime sampleTime,
			DateTime actualSampleTime,
			AdpData adp,
			BtData bt,
			GpsSampleSummary gps,
			GgaData gga,
			VtgData vtg,
			SensorData sensors,
			VbData vb,
			CompassData compass,
			SystemStatusData systemStatus,
			ReadOnlyCollection<AdpProfileBeam> profileBeams,
			ReadOnlyCollection<GpsCombinedDataRecord> gpsRecords,
			ReadOnlyCollection<string> rawGpsData)
		{
			SampleNumber = sampleNumber;
			SampleTime = sampleTime;
			ActualSampleTime = actualSampleTime;
			Adp = adp;
			Bt = bt;
			Gps = gps;
			Gga = gga;
			Vtg = vtg;
			Sensors = sensors;
			Vb = vb;
			Compass = compass;
			SystemStatus = systemStatus;
			ProfileBeams = profileBeams;
			GpsRecords = gpsRecords;
			// A null rawGpsData becomes the shared empty list; ProfileBeams and GpsRecords get no
			// such fallback and are stored exactly as passed.
			RawGpsData = rawGpsData ?? EmptyRawGpsData;
		}

		#region Public Properties

		/// <summary>
		/// The index of the sample (1-based). This may not be continuous, e.g. if a sample was deleted while a discharge was
		/// being post-processed, there would be a gap.
		/// </summary>
		public int SampleNumber { get; }

		/// <summary>
		/// Time of the beginning of the sample.
		/// </summary>
		public DateTime SampleTime { get; }

		/// <summary>
		/// Actual beginning of the sample. Will be the same as the <see cref="SampleTime"/> for PostProcessed samples, but
		/// is calculated for non-PostProcessed (FC200, FC26X) samples.
		/// </summary>
		public DateTime ActualSampleTime { get; }

		/// <summary>
		/// Sample data received from the ADP subsystem (long or short FC). This data is guaranteed to be non-null, regardless
		/// of whether it was actually received.
		/// </summary>
		public AdpData Adp { get; }

		/// <summary>
		/// Sample data received from the Bottom Track (BT) subsystem. This data is guaranteed to be non-null, regardless
		/// of whether it was actually received.
		/// </summary>
		public BtData Bt { get; }

		/// <summary>
		/// Calculated GPS sample, if any.
		/// </summary>
		[PropertyBagSerialization(PropertyPersistence.Optional)]
		public GpsSampleSummary Gps { get; }

		/// <summary>
		/// Calculated GGA sample, if any.
		/// </summary>
		[PropertyBagSerialization(PropertyPersistence.Optional)]
		public GgaData Gga { get; }

		/// <summary>
		/// Calculated VTG sample, if any.
		/// </summary>
		[PropertyBagSerialization(PropertyPersistence.Optional)]
		public VtgData Vtg { get; }

		/// <summary>
		/// Sensor data received from the ADP's sensors. This data is guaranteed to be non-null, regardless of
		/// whether it was actually received.
		/// </summary>
		public SensorData Sensors { get; }

		/// <summary>
		/// Sample data received from the VB system. This data is guaranteed to be non-null, regardless
		/// of whether it was actually received.
		/// </summary>
		public VbData Vb { get; }

		/// <summary>
		/// Sample data received from an available compass. This data is guaranteed to be non-null, and will
		/// be an UnknownCompassData instance if no compass was actually received.
		/// </summary>
		public CompassData Compass { get; }

		/// <summary>
		/// Current ADP device system status report, or null if unavailable (for FC200 and FC260 devices).
		/// </summary>
		public SystemStatusData SystemStatus { get; }

		/// <summary>
		/// Sample profile beams for the subsystems in use.
		/// Both P1 and P2 range category profiles (P1 = coarse 'super profile', P2 = high resolution profile)
		/// may be present, P2 will contain Bm5/Bm1/Bm1Edge.
		/// </summary>
		/// <remarks>Sample profiles are always configured for instrument resolution, and will be normalized to the
		/// "standard" 5cm bin size at Save time.</remarks>
		public ReadOnlyCollection<AdpProfileBeam> ProfileBeams { get; }

		/// <summary>
		/// Zero or more GPS records received while collecting this sample.
		/// Pertinent to PostProcessed devices only.
		/// </summary>
		public ReadOnlyCollection<GpsCombinedDataRecord> GpsRecords { get; }

		/// <summary>
		/// All raw GPS data received while collecting this sample. Not necessarily useable, but available, including location and time.
		/// Pertinent to PostProcessed devices only.
		/// </summary>
		public ReadOnlyCollection<string> RawGpsData { get; }

		#endregion Public Properties

		#region IPropertyBagSerializable Members

		/// <summary>
		/// Keys read here must match the keys written by Serialize. Gps, Gga, Vtg and SystemStatus
		/// are read with a null default because Serialize omits them when null; every other key is
		/// read without a default, so a bag lacking one of those keys cannot be loaded through this
		/// constructor.
		/// </summary>
		public RiverSample(PropertyBag propertyBag) :
			this(propertyBag.GetInt("SampleNumber"),
				propertyBag.GetDateTime("SampleTime"),
				propertyBag.GetDateTime("ActualSampleTime"),
				propertyBag.GetSerializable("Adp", AdpData.Deserialize),
				propertyBag.GetSerializable("Bt", BtData.Deserialize),
				propertyBag.GetSerializable("Gps", GpsSampleSummary.Deserialize, null),
				propertyBag.GetSerializable("Gga", GgaData.Deserialize, null),
				propertyBag.GetSerializable("Vtg", VtgData.Deserialize, null),
				propertyBag.GetSerializable("Sensors", SensorData.Deserialize),
				propertyBag.GetSerializable("Vb", VbData.Deserialize),
				propertyBag.GetSerializable("Compass", CompassData.Deserialize),
				propertyBag.GetSerializable("SystemStatus", SystemStatusData.Deserialize, null),
				new ReadOnlyCollection<AdpProfileBeam>(propertyBag.GetSerializableList("ProfileBeams", AdpProfileBeam.Deserialize).ToArray()),
				new ReadOnlyCollection<GpsCombinedDataRecord>(propertyBag.GetSerializableList("GpsRecords", GpsCombinedDataRecord.Deserialize).ToArray()),
				GetRawGpsDataFromPropertyBag(propertyBag))
		{
		}

		/// <summary>
		/// Reads the raw GPS lines with a null default, so a bag without a "RawGpsData" key loads
		/// as the shared empty list instead of null.
		/// </summary>
		private static ReadOnlyCollection<string> GetRawGpsDataFromPropertyBag(PropertyBag propertyBag)
		{
			string[] lineArray = propertyBag.GetStringArray("RawGpsData", null);
			// A missing key gives the shared empty list; a stored array, even one of length zero,
			// is wrapped as a new list.
			return lineArray != null ? new ReadOnlyCollection<string>(lineArray) : EmptyRawGpsData;
		}

		/// <summary>
		/// Serializes the sample to a property bag.
		/// </summary>
		public PropertyBag Serialize()
		{
			// Each key written here is read back by the PropertyBag constructor; renaming a key on
			// one side only breaks loading of saved samples.
			var propertyBag = new PropertyBag();
			propertyBag.SetInt("SampleNumber", SampleNumber);
			propertyBag.SetDateTime("SampleTime", SampleTime);
			propertyBag.SetDateTime("ActualSampleTime", ActualSampleTime);
			propertyBag.SetSerializable("Adp", Adp);
			propertyBag.SetSerializable("Bt", Bt);
			// The four optional parts are written only when present, so their absence is recorded
			// as a missing key, which the loading constructor turns back into null.
			if (Gps != null)
				propertyBag.SetSerializable("Gps", Gps);
			if (Gga != null)
				propertyBag.SetSerializable("Gga", Gga);
			if (Vtg != null)
				propertyBag.SetSerializable("Vtg", Vtg);
			propertyBag.SetSerializable("Sensors", Sensors);
			propertyBag.SetSerializable("Vb", Vb);
			propertyBag.SetSerializable("Compass", Compass);
			if (SystemStatus != null)
				propertyBag.SetSerializable("SystemStatus", SystemStatus);
			// ProfileBeams and GpsRecords are written unconditionally; a null collection here is
			// handed straight to the bag.
			propertyBag.SetSerializableList("ProfileBeams", ProfileBeams);
			propertyBag.SetSerializableList("GpsRecords", GpsRecords);
			// Never null, because the constructors replace a missing list with the shared empty
			// one.
			propertyBag.SetStringArray("RawGpsData", RawGpsData);

			return propertyBag;
		}

		/// <summary>
		/// Deserializes and returns a previously-serialized instance.
		/// </summary>
		/// <param name="propertyBag">Property bag to deserialize from.</param>
		public static RiverSample Deserialize(PropertyBag propertyBag)
		{
			// Same as calling the PropertyBag constructor; exposed as a static method so it can be
			// passed as a delegate to GetSerializable.
			return new RiverSample(propertyBag);
		}

		#endregion IPropertyBagSerializable Members

		/// <summary>
		/// Creates a copy of the sample with a new number and time. All else is taken at face value.
		/// </summary>
		/// <param name="sampleNumber">Number to assign to the sample.</param>
		/// <param name="sampleTime">Sample time to assign to the sample; will also be used as the ActualSampleTime.</param>
		public RiverSample CloneWithNewNumberAndTime(int sampleNumber, DateTime sampleTime)
		{
			// sampleTime fills both SampleTime and ActualSampleTime, so the copy matches a
			// post-processed sample. Every other part is passed by reference, not duplicated, so
			// the copy shares it with this sample.
			return new RiverSample(sampleNumber, sampleTime, sampleTime, Adp, Bt, Gps, Gga, Vtg, Sensors, Vb, Compass, SystemStatus, ProfileBeams, GpsRecords, RawGpsData);
		}

	}
}
