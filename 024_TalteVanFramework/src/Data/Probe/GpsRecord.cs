using System;
using TalteVan.Framework.Data.SerializationAttributes;
using TalteVan.Globals.Persistence;
using TalteVan.Framework.Common;
using TalteVan.Units;

namespace TalteVan.Framework.Data.Probe
{
    /// <summary>
    /// GPS record
    /// </summary>
    public class GpsRecord : IPropertyBagSerializable
    {
        /// <summary>
        /// Construct a GPS record
        /// </summary>
        /// <param name="deviceTime">Current time on device (in UTC)</param>
        /// <param name="satelliteTime">Time reported by the satellites (in UTC)</param>
        /// <param name="latitude">GPS latitude</param>
        /// <param name="longitude">GPS longitude</param>
        /// <param name="fixQuality">GPS fix quality</param>
        /// <param name="numberOfSatellites">Number of GPS satellites</param>
        /// <param name="hdop">Horizontal dilution of position</param>
        /// <param name="altitude">GPS altitude</param>
        /// <param name="geoidalSeparation">Geoidal separation</param>
        public GpsRecord(DateTime deviceTime, DateTime satelliteTime, double latitude, double longitude,
            int fixQuality, int numberOfSatellites, double hdop, double altitude, double geoidalSeparation)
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

        /// <summary>
        /// Construct <see cref="GpsRecord"/> from <see cref="PropertyBag"/>
        /// </summary>
        /// <param name="propertyBag"></param>
        public GpsRecord(PropertyBag propertyBag)
        {
            // Keys read here must match the keys written in Serialize; renaming either side breaks
            // loading of stored records.
            DeviceTime = propertyBag.GetDateTime("DeviceTime");
            SatelliteTime = propertyBag.GetDateTime("SatelliteTime");
            Latitude = propertyBag.GetDouble("Latitude");
            Longitude = propertyBag.GetDouble("Longitude");
            // The stored int is narrowed to byte before widening back to int, so values outside 0
            // to 255 wrap on load (for example 300 reads back as 44) and never round-trip.
            FixQuality = (byte)propertyBag.GetInt("FixQuality");
            NumberOfSatellites = (byte)propertyBag.GetInt("NumberOfSatellites");
            Hdop = propertyBag.GetDouble("Hdop");
            // Altitude and geoidal separation are stored with distance units, so the bag can
            // convert them on read; the other doubles are stored as plain numbers.
            Altitude = propertyBag.GetValueWithUnits("Altitude", Measurements.Distance);
            GeoidalSeparation = propertyBag.GetValueWithUnits("GeoidalSeparation", Measurements.Distance);
        }

        /// <summary>
        /// Device time (UTC)
        /// </summary>
        public DateTime DeviceTime { get; private set; }
        
        /// <summary>
        /// GPS time (UTC)
        /// </summary>
        public DateTime SatelliteTime { get; private set; }
        
        /// <summary>
        /// Latitude
        /// </summary>
        public double Latitude { get; private set; }
        
        /// <summary>
        /// Longitude
        /// </summary>
        public double Longitude { get; private set; }
        
        /// <summary>
        /// GPS fix quality
        /// </summary>
        public int FixQuality { get; private set; }
        
        /// <summary>
        /// Number of GPS satellites
        /// </summary>
        public int NumberOfSatellites { get; private set; }
        
        /// <summary>
        /// Horizontal dilution of precision
        /// </summary>
        public double Hdop { get; private set; }
        
        /// <summary>
        /// GPS altitude
        /// </summary>
        public double Altitude { get; private set; }
        
        /// <summary>
        /// Geoidal separation
        /// </summary>
        public double GeoidalSeparation { get; private set; }

        /// <summary>
        /// True if GPS quality is high.
        /// </summary>
        [PropertyBagNotSerialized]
        public bool IsHighQuality
        {
            // Needs at least four satellites and an HDOP no higher than 2.5; for example, 4
            // satellites with HDOP 2.5 passes, while 3 satellites or HDOP 2.6 fails.
            get { return NumberOfSatellites >= 4 && Hdop <= 2.5; }
        }
        
        /// <summary>
        /// Serialize
        /// </summary>
        /// <returns></returns>
        public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();
            // Every field except IsHighQuality is written; that property is derived and marked as
            // not serialized, so it is recomputed after loading.
            propertyBag.SetDateTime("DeviceTime", DeviceTime);
            propertyBag.SetDateTime("SatelliteTime", SatelliteTime);
            propertyBag.SetDouble("Latitude", Latitude);
            propertyBag.SetDouble("Longitude", Longitude);
            propertyBag.SetInt("FixQuality", FixQuality);
            propertyBag.SetInt("NumberOfSatellites", NumberOfSatellites);
            propertyBag.SetDouble("Hdop", Hdop);
            propertyBag.SetValueWithUnits("Altitude", Measurements.Distance, Altitude);
            propertyBag.SetValueWithUnits("GeoidalSeparation", Measurements.Distance, GeoidalSeparation);
            return propertyBag;
        }
        
        /// <summary>
        /// Create a clone of this GPS record with updated lat/lon
        /// </summary>
        /// <param name="latitude">Updated latitude</param>
        /// <param name="longitude">Updated longitude</param>
        /// <returns>Updated GPS record</returns>
        public GpsRecord CloneWithNewLatitudeLongitude(double latitude, double longitude)
        {
            // All other fields are copied unchanged, so the clone keeps the original times and fix
            // quality even though its position is now different.
            return new GpsRecord(DeviceTime, SatelliteTime, latitude, longitude,
                FixQuality, NumberOfSatellites, Hdop, Altitude, GeoidalSeparation);
        }

        /// <summary>
        /// Deserialize
        /// </summary>
        /// <param name="propertyBag"></param>
        /// <returns></returns>
        public static GpsRecord Deserialize(PropertyBag propertyBag)
        {
            return new GpsRecord(propertyBag);
        }
    }
}
