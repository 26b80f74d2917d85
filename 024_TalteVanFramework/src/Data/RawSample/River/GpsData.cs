/*
 * Defines three immutable position records, each round-tripping through a PropertyBag. GgaData
 * holds one fix: device and satellite times, position, quality and satellite count, altitude, and
 * differential data age and station. GpsCombinedDataRecord merges Gga-prefixed and Vtg-prefixed
 * fields with an Hdt heading into one flat record. GpsSampleSummary holds the start and end times
 * and positions of a sample, plus a satellite count, a magnetic variation and a heading. In each
 * class, Serialize and the PropertyBag constructor use identical key names and value kinds.
 * TimeSpans, ints and plain doubles carry no unit, while lengths, angles and speeds are written
 * with a measurement type.
 */
using System;
using TalteVan.Framework.Tools;
using TalteVan.Framework.Tools.SerializationAttributes;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Units.MeasurementTypeImplementations;

#pragma warning disable 1591

namespace TalteVan.Framework.Data.RawSample.River
{
    #region GGA records

    /// <summary>
    /// Single-fix record whose eleven properties are all set once by the main constructor.
    /// </summary>
    [Immutable]
    public class GgaData : IPropertyBagSerializable
    {
        /// <summary>
        /// Stores every argument unchecked. Latitude and longitude ranges, fix quality and
        /// satellite count are not validated.
        /// </summary>
        public GgaData(TimeSpan deviceTime, TimeSpan satelliteTime, double latitude, double longitude, int fixQuality, int satelliteCount, double hdop, double altitude, double heightOfGeoid, TimeSpan differentialDataAge, int differentialStationId)
        {
            DeviceTime = deviceTime;
            SatelliteTime = satelliteTime;
            Latitude = latitude;
            Longitude = longitude;
            FixQuality = fixQuality;
            SatelliteCount = satelliteCount;
            Hdop = hdop;
            Altitude = altitude;
            HeightOfGeoid = heightOfGeoid;
            DifferentialDataAge = differentialDataAge;
            DifferentialStationId = differentialStationId;
        }

        /// <summary>
        /// Latitude, Longitude and Hdop are read with GetDouble and so carry no unit. Only Altitude
        /// and HeightOfGeoid are read as Length, matching their "m" attributes.
        /// </summary>
        public GgaData(PropertyBag propertyBag)
            : this(propertyBag.GetTimeSpan("DeviceTime"),
                propertyBag.GetTimeSpan("SatelliteTime"),
                propertyBag.GetDouble("Latitude"),
                propertyBag.GetDouble("Longitude"),
                propertyBag.GetInt("FixQuality"),
                propertyBag.GetInt("SatelliteCount"),
                propertyBag.GetDouble("Hdop"),
                propertyBag.GetValueWithUnits("Altitude", MeasurementTypes.Length),
                propertyBag.GetValueWithUnits("HeightOfGeoid", MeasurementTypes.Length), 
                propertyBag.GetTimeSpan("DifferentialDataAge"),
                propertyBag.GetInt("DifferentialStationId"))
        {
        }

        /// <summary>
        /// Device time and satellite time are kept as separate TimeSpans. No relation between them
        /// is enforced.
        /// </summary>
        public TimeSpan DeviceTime { get; }
        public TimeSpan SatelliteTime { get; }
        /// <summary>
        /// Latitude and Longitude have no unit attribute, matching the plain SetDouble/GetDouble
        /// calls.
        /// </summary>
        public double Latitude { get; }
        public double Longitude { get; }
        public int FixQuality { get; }
        public int SatelliteCount { get; }
        public double Hdop { get; }
        /// <summary>
        /// The two length fields are the only ones in GgaData with a unit label.
        /// </summary>
        [PropertyBagSerialization("m")] public double Altitude { get; }
        [PropertyBagSerialization("m")] public double HeightOfGeoid { get; }
        /// <summary>
        /// DifferentialDataAge is a TimeSpan, written with SetTimeSpan like the two clock fields.
        /// </summary>
        public TimeSpan DifferentialDataAge { get; }
        public int DifferentialStationId { get; }

        /// <summary>
        /// Writes the same eleven keys, in the same value kinds, that the PropertyBag constructor
        /// reads.
        /// </summary>
        public PropertyBag Serialize()
        {
            var propertyBag = new PropertyBag();

            propertyBag.SetTimeSpan("DeviceTime", DeviceTime);
            propertyBag.SetTimeSpan("SatelliteTime", SatelliteTime);
            propertyBag.SetDouble("Latitude", Latitude);
            propertyBag.SetDouble("Longitude", Longitude);
            propertyBag.SetInt("FixQuality", FixQuality);
            propertyBag.SetInt("SatelliteCount", SatelliteCount);
            propertyBag.SetDouble("Hdop", Hdop);
            propertyBag.SetValueWithUnits("Altitude", MeasurementTypes.Length, Altitude);
            propertyBag.SetValueWithUnits("HeightOfGeoid", MeasurementTypes.Length, HeightOfGeoid);
            propertyBag.SetTimeSpan("DifferentialDataAge", DifferentialDataAge);
            propertyBag.SetInt("DifferentialStationId", DifferentialStationId);

            return propertyBag;
        }

        /// <summary>
        /// Static factory that forwards to the PropertyBag constructor.
        /// </summary>
        public static GgaData Deserialize(PropertyBag propertyBag)
        {
            return new GgaData(propertyBag);
        }
    }

    #endregion

    #region GPS combined data record

    /// <summary>
    /// Flattens fields from several sources into one record. The Gga and Vtg groups each keep their
    /// own device time, so the two parts may come from different moments.
    /// </summary>
    [Immutable]
    public class GpsCombinedDataRecord : IPropertyBagSerializable
    {
        /// <summary>
        /// Assigns all twelve arguments unchecked, including a possibly NaN hdtHeading.
        /// </summary>
        public GpsCombinedDataRecord(TimeSpan ggaDeviceTime, TimeSpan ggaSatelliteTime, double ggaLatitude, double ggaLongitude, int ggaFixQuality, double ggaAltitude, TimeSpan vtgDeviceTime, double vtgTmgTrue, double vtgTmgMag, double vtgSpeed, int vtgFaaMode, double hdtHeading)
        {
            GgaDeviceTime = ggaDeviceTime;
            GgaSatelliteTime = ggaSatelliteTime;
            GgaLatitude = ggaLatitude;
            GgaLongitude = ggaLongitude;
            GgaFixQuality = ggaFixQuality;
            GgaAltitude = ggaAltitude;
            VtgDeviceTime = vtgDeviceTime;
            VtgTmgTrue = vtgTmgTrue;
            VtgTmgMag = vtgTmgMag;
            VtgSpeed = vtgSpeed;
            VtgFaaMode = vtgFaaMode;
            HdtHeading = hdtHeading;
        }

        /// <summary>
        /// HdtHeading is the only read in this file given a fallback value, double.NaN. Every other
        /// key is read without one.
        /// </summary>
        public GpsCombinedDataRecord(PropertyBag propertyBag)
            : this(propertyBag.GetTimeSpan("GgaDeviceTime"),
                propertyBag.GetTimeSpan("GgaSatelliteTime"),
                propertyBag.GetDouble("GgaLatitude"),
                propertyBag.GetDouble("GgaLongitude"),
                propertyBag.GetInt("GgaFixQuality"),
                propertyBag.GetValueWithUnits("GgaAltitude", MeasurementTypes.Length),
                propertyBag.GetTimeSpan("VtgDeviceTime"),
                propertyBag.GetValueWithUnits("VtgTmgTrue", MeasurementTypes.Angle),
                propertyBag.GetValueWithUnits("VtgTmgMag", MeasurementTypes.Angle),
                propertyBag.GetValueWithUnits("VtgSpeed", MeasurementTypes.Speed),
                propertyBag.GetInt("VtgFaaMode"),
                propertyBag.GetValueWithUnits("HdtHeading", MeasurementTypes.Angle, double.NaN))
        {
        }

        /// <summary>
        /// Gga-prefixed properties mirror a subset of GgaData: times, position, fix quality and
        /// altitude.
        /// </summary>
        public TimeSpan GgaDeviceTime { get; }
        public TimeSpan GgaSatelliteTime { get; }
        public double GgaLatitude { get; }
        public double GgaLongitude { get; }
        public int GgaFixQuality { get; }
        [PropertyBagSerialization("m")] public double GgaAltitude { get; }
        public TimeSpan VtgDeviceTime { get; }
        /// <summary>
        /// The two Vtg angles are in degrees. They differ only in the True and Mag suffixes of
        /// their keys.
        /// </summary>
        [PropertyBagSerialization("deg")] public double VtgTmgTrue { get; }
        [PropertyBagSerialization("deg")] public double VtgTmgMag { get; }
        /// <summary>
        /// Speed is stored with MeasurementTypes.Speed under the "m/s" label.
        /// </summary>
        [PropertyBagSerialization("m/s")] public double VtgSpeed { get; }
        /// <summary>
        /// VtgFaaMode is a plain int written with SetInt, so it has no unit.
        /// </summary>
        public int VtgFaaMode { get; }
        /// <summary>
        /// Holds double.NaN when the bag it was loaded from supplied the fallback.
        /// </summary>
        [PropertyBagSerialization("deg")] public double HdtHeading { get; }

        /// <summary>
        /// Writes all twelve keys with the same measurement types the PropertyBag constructor
        /// reads.
        /// </summary>
        public PropertyBag Serialize()
        {
            var propertyBag = new PropertyBag();

            propertyBag.SetTimeSpan("GgaDeviceTime", GgaDeviceTime);
            propertyBag.SetTimeSpan("GgaSatelliteTime", GgaSatelliteTime);
            propertyBag.SetDouble("GgaLatitude", GgaLatitude);
            propertyBag.SetDouble("GgaLongitude", GgaLongitude);
            propertyBag.SetInt("GgaFixQuality", GgaFixQuality);
            propertyBag.SetValueWithUnits("GgaAltitude", MeasurementTypes.Length, GgaAltitude);
            propertyBag.SetTimeSpan("VtgDeviceTime", VtgDeviceTime);
            propertyBag.SetValueWithUnits("VtgTmgTrue", MeasurementTypes.Angle, VtgTmgTrue);
            propertyBag.SetValueWithUnits("VtgTmgMag", MeasurementTypes.Angle, VtgTmgMag);
            propertyBag.SetValueWithUnits("VtgSpeed", MeasurementTypes.Speed, VtgSpeed);
            propertyBag.SetInt("VtgFaaMode", VtgFaaMode);
            // HdtHeading is written even when it is NaN, so the key is present in every bag this
            // method produces.
            propertyBag.SetValueWithUnits("HdtHeading", MeasurementTypes.Angle, HdtHeading);

            return propertyBag;
        }

        /// <summary>
        /// Static factory that forwards to the PropertyBag constructor.
        /// </summary>
        public static GpsCombinedDataRecord Deserialize(PropertyBag propertyBag)
        {
            return new GpsCombinedDataRecord(propertyBag);
        }
    }

    #endregion

    #region GPS sample summary fields

    /// <summary>
    /// Summarizes a sample by its first and last times and positions, plus one satellite count, one
    /// magnetic variation and one heading.
    /// </summary>
    [Immutable]
    public class GpsSampleSummary : IPropertyBagSerializable
    {
        /// <summary>
        /// Stores every argument unchecked. An end time before the start time, or an end position
        /// equal to the start position, is accepted.
        /// </summary>
        public GpsSampleSummary(TimeSpan startDeviceTime, TimeSpan startSatelliteTime, TimeSpan endDeviceTime, TimeSpan endSatelliteTime, double startLatitude, double startLongitude, double endLatitude, double endLongitude, int gsvSatellitesInView, double rmcMagneticVariation, double hdtHeading)
        {
            StartDeviceTime = startDeviceTime;
            StartSatelliteTime = startSatelliteTime;
            EndDeviceTime = endDeviceTime;
            EndSatelliteTime = endSatelliteTime;
            StartLatitude = startLatitude;
            StartLongitude = startLongitude;
            EndLatitude = endLatitude;
            EndLongitude = endLongitude;
            GsvSatellitesInView = gsvSatellitesInView;
            RmcMagneticVariation = rmcMagneticVariation;
            HdtHeading = hdtHeading;
        }

        /// <summary>
        /// Unlike GpsCombinedDataRecord, HdtHeading is read here without a NaN fallback.
        /// </summary>
        public GpsSampleSummary(PropertyBag propertyBag)
            : this(propertyBag.GetTimeSpan("StartDeviceTime"),
                propertyBag.GetTimeSpan("StartSatelliteTime"),
                propertyBag.GetTimeSpan("EndDeviceTime"),
                propertyBag.GetTimeSpan("EndSatelliteTime"),
                propertyBag.GetDouble("StartLatitude"),
                propertyBag.GetDouble("StartLongitude"),
                propertyBag.GetDouble("EndLatitude"),
                propertyBag.GetDouble("EndLongitude"),
                propertyBag.GetInt("GsvSatellitesInView"),
                propertyBag.GetValueWithUnits("RmcMagneticVariation", MeasurementTypes.Angle),
                propertyBag.GetValueWithUnits("HdtHeading", MeasurementTypes.Angle))
        {
        }

        /// <summary>
        /// Start and end each have both a device time and a satellite time, four TimeSpans in all.
        /// </summary>
        public TimeSpan StartDeviceTime { get; }
        public TimeSpan StartSatelliteTime { get; }
        public TimeSpan EndDeviceTime { get; }
        public TimeSpan EndSatelliteTime { get; }
        /// <summary>
        /// Positions are plain doubles without unit attributes, matching the GetDouble and
        /// SetDouble calls.
        /// </summary>
        public double StartLatitude { get; }
        public double StartLongitude { get; }
        public double EndLatitude { get; }
        public double EndLongitude { get; }
        /// <summary>
        /// GsvSatellitesInView is a single int for the whole sample, not split into start and end.
        /// </summary>
        public int GsvSatellitesInView { get; }
        /// <summary>
        /// The two angle fields use MeasurementTypes.Angle with the "deg" label.
        /// </summary>
        [PropertyBagSerialization("deg")] public double RmcMagneticVariation { get; }
        [PropertyBagSerialization("deg")] public double HdtHeading { get; }

        /// <summary>
        /// Writes the same eleven keys the PropertyBag constructor reads.
        /// </summary>
        public PropertyBag Serialize()
        {
            var propertyBag = new PropertyBag();

            propertyBag.SetTimeSpan("StartDeviceTime", StartDeviceTime);
            propertyBag.SetTimeSpan("StartSatelliteTime", StartSatelliteTime);
            propertyBag.SetTimeSpan("EndDeviceTime", EndDeviceTime);
            propertyBag.SetTimeSpan("EndSatelliteTime", EndSatelliteTime);
            propertyBag.SetDouble("StartLatitude", StartLatitude);
            propertyBag.SetDouble("StartLongitude", StartLongitude);
            propertyBag.SetDouble("EndLatitude", EndLatitude);
            propertyBag.SetDouble("EndLongitude", EndLongitude);
            propertyBag.SetInt("GsvSatellitesInView", GsvSatellitesInView);
            propertyBag.SetValueWithUnits("RmcMagneticVariation", MeasurementTypes.Angle, RmcMagneticVariation);
            propertyBag.SetValueWithUnits("HdtHeading", MeasurementTypes.Angle, HdtHeading);

            return propertyBag;
        }

        /// <summary>
        /// Static factory that forwards to the PropertyBag constructor.
        /// </summary>
        public static GpsSampleSummary Deserialize(PropertyBag propertyBag)
        {
            return new GpsSampleSummary(propertyBag);
        }
    }

    #endregion
}
