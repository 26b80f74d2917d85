/*
 * Immutable GPS fix that keeps the device and satellite times, the position, fix quality,
 * satellite count, HDOP, altitude and geoidal separation. It round-trips through a property bag.
 * Both lengths are stored with length units, and the two counts are read back through a byte cast.
 * IsHighQuality is derived on demand and is not persisted.
 */
using System;
using TalteVan.Framework.Reports;
using TalteVan.Framework.Tools;
using TalteVan.Framework.Tools.SerializationAttributes;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Units;
using TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.Framework.Data
{
	[Immutable]
	public class GpsRecord : IPropertyBagSerializable
	{
		public GpsRecord (DateTime deviceTime , DateTime satelliteTime , double latitude , double longitude , int fixQuality , int numberOfSatellites , double hdop , double altitude , double geoidalSeparation)
		{
			DeviceTime = deviceTime;
			SatelliteTime = satelliteTime;
			Latitude = latitude;
			Longitude = longitude;
			FixQuality = fixQuality;
			NumberOfSatellites = numberOfSatellites;
			Hdop = hdop;
			Altitude = altitude;
			GeoidalSeparation = geoidalSeparation;
		}

		public DateTime DeviceTime{ get; }

		public DateTime SatelliteTime{ get; }

		public double Latitude{ get; }

		public double Longitude{ get; }

		public int FixQuality{ get; }

		public int NumberOfSatellites{ get; }

		public double Hdop{ get; }

		public double Altitude{ get; }

		public double GeoidalSeparation{ get; }

		[PropertyBagSerialization(PropertyPersistence.NotPersisted)]
		public bool IsHighQuality{ get{ return NumberOfSatellites >= 4 && Hdop <= 2.5; } }

		/// <summary>
		/// The values are read directly rather than by chaining to the main constructor. The keys
		/// must match those written by Serialize.
		/// </summary>
		public GpsRecord (PropertyBag propertyBag)
		{
			DeviceTime = propertyBag.GetDateTime("DeviceTime");

			SatelliteTime = propertyBag.GetDateTime("SatelliteTime");

			Latitude = propertyBag.GetDouble("Latitude");

			Longitude = propertyBag.GetDouble("Longitude");

			// The byte cast wraps values outside 0–255, for example 300 becomes 44. The same cast
			// applies to NumberOfSatellites below.
			FixQuality = (byte) propertyBag.GetInt("FixQuality");

			NumberOfSatellites = (byte) propertyBag.GetInt("NumberOfSatellites");

			Hdop = propertyBag.GetDouble("Hdop");

			Altitude = propertyBag.GetValueWithUnits("Altitude" , MeasurementTypes.Length);
			
			GeoidalSeparation = propertyBag.GetValueWithUnits("GeoidalSeparation" , MeasurementTypes.Length);
		}

		#region IPropertyBagSerializable
		public PropertyBag Serialize()
		{
			var propertyBag = new PropertyBag();

			propertyBag.SetDateTime("DeviceTime" , DeviceTime);

			propertyBag.SetDateTime("SatelliteTime" , SatelliteTime);

			propertyBag.SetDouble("Latitude" , Latitude);

			propertyBag.SetDouble("Longitude" , Longitude);
			
			propertyBag.SetInt("FixQuality" , FixQuality);
			
			propertyBag.SetInt("NumberOfSatellites" , NumberOfSatellites);

			propertyBag.SetDouble("Hdop", Hdop);

			propertyBag.SetValueWithUnits("Altitude", MeasurementTypes.Length, Altitude);
			
			propertyBag.SetValueWithUnits("GeoidalSeparation", MeasurementTypes.Length, GeoidalSeparation);

			return propertyBag;
		}

		/// <summary>
		/// Copies every other field unchanged into a new record with the new position.
		/// </summary>
		public GpsRecord CloneWithNewLatitudeLongitude(double latitude, double longitude)
		{
			return new GpsRecord(DeviceTime, SatelliteTime, latitude, longitude, FixQuality, NumberOfSatellites, Hdop, Altitude, GeoidalSeparation);
		}
		
		public static GpsRecord Deserialize(PropertyBag propertyBag)
		{
			return new GpsRecord(propertyBag);
		}
		#endregion
	}
}
