/*
 * Holds the data for one station: its position, depth, type, velocity method, ice readings, point
 * measurements and calculation results. It converts that data to and from a PropertyBag. The
 * parameterless constructor marks unset numbers with NaN. Serialize writes several keys only when
 * they apply, and the PropertyBag constructor reads those keys back with NaN as the fallback, so a
 * value that was left out returns as unset. VerifyData throws PersistenceException on the first
 * inconsistent value it finds. DataFileProperties holds the file-level metadata and follows the
 * same serialize, deserialize and clone pattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.Framework.Common;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.Data.SerializationAttributes;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Localization;
using TalteVan.Units;

namespace TalteVan.Framework.Data
{
    // Represents a Station 
    public class Station : IPropertyBagSerializable
    {

        /// <summary>
        /// NaN marks an unset measurement. Serialize skips LocationY and Depth2 when they are NaN,
        /// and GetFinalDepth averages the two depths only when Depth2 is not NaN.
        /// </summary>
        public Station()
        {
            // A fresh Guid means a new station passes the empty-Guid check in VerifyData.
            Id = Guid.NewGuid();
            CreationTime = DateTime.UtcNow;
            Gps = null;
            Location = double.NaN;
            LocationY = double.NaN;
            Depth = double.NaN;
            Depth2 = double.NaN;
            StationType = StationType.OpenWater;
            VelocityMethod = VelocityMethod.None;
            ManualVelocity = double.NaN;
            IceThickness = double.NaN;
            WaterSurfaceToBottomOfIce = double.NaN;
            WaterSurfaceToBottomOfSlush = double.NaN;
            // Unlike the other numeric fields, this starts as a real value rather than NaN, and
            // Serialize always writes it.
            CorrectionFactor = 1.0;
            PointMeasurements = new List<PointMeasurement>();
            Calculations = new StationCalculations();
        }

        /// <summary>
        /// Reads the keys that Serialize writes. Keys that Serialize writes only in some cases
        /// (Gps, LocationY, Depth2, ManualVelocity and the ice values) get null or NaN as the
        /// fallback, which matches the parameterless constructor.
        /// </summary>
        public Station(PropertyBag propertyBag)
        {
            Id = propertyBag.GetGuid("Id");
            CreationTime = propertyBag.GetDateTime("CreationTime");
            Gps = propertyBag.GetSerializable("Gps", GpsRecord.Deserialize, null);
            Location = propertyBag.GetValueWithUnits("Location",Measurements.Distance);
            LocationY = propertyBag.GetValueWithUnits("LocationY", Measurements.Distance, double.NaN);
            Depth = propertyBag.GetValueWithUnits("Depth", Measurements.Depth);
            Depth2 = propertyBag.GetValueWithUnits("Depth2", Measurements.Depth, double.NaN);
            StationType = (StationType)propertyBag.GetEnum<StationType>("StationType");
            VelocityMethod = (VelocityMethod)propertyBag.GetEnum<VelocityMethod>("VelocityMethod");
            ManualVelocity = propertyBag.GetValueWithUnits("ManualVelocity", Measurements.WaterSpeed, double.NaN);
            // The ice values are stored only for Ice stations, so any other station reloads all
            // three as NaN.
            IceThickness = propertyBag.GetValueWithUnits("IceThickness",Measurements.Depth,double.NaN);
            WaterSurfaceToBottomOfIce = propertyBag.GetValueWithUnits("WaterSurfaceToBottomOfIce", Measurements.Depth, double.NaN);
            WaterSurfaceToBottomOfSlush = propertyBag.GetValueWithUnits("WaterSurfaceToBottomOfSlush", Measurements.Depth, double.NaN);
            CorrectionFactor = propertyBag.GetValueWithUnits("CorrectionFactor", Measurements.FractionDecimal);

            // Serialize leaves out an empty measurement list, so a missing key becomes an empty
            // list. This keeps PointMeasurements non-null for Serialize, VerifyData and Clone.
            var pointMeasurementsPropertyBags = propertyBag.GetPropertyBagList("PointMeasurements", null);
            PointMeasurements = pointMeasurementsPropertyBags == null ? new List<PointMeasurement>() : new List<PointMeasurement>(pointMeasurementsPropertyBags.Select(pb => new PointMeasurement(pb)));
            Comment = propertyBag.GetString("Comment");
            Calculations = propertyBag.GetSerializable("Calculations", StationCalculations.Deserialize);
        }

        /// <summary>
        /// Clone copies this value, so a clone and its source share one Id.
        /// </summary>
        public Guid Id { get; private set; }

        public DateTime CreationTime { get; set; }

        [PropertyBagOptionalSerialization]
        public GpsRecord Gps { get; set; }

        public double Location { get; set; }

        [PropertyBagOptionalSerialization]
        public double LocationY { get; set; }

        public double Depth { get; set; }

        [PropertyBagOptionalSerialization]
        public double Depth2 { get; set; }

        public StationType StationType { get; set; }

        public VelocityMethod VelocityMethod { get; set; }

        [PropertyBagOptionalSerialization]
        public double ManualVelocity { get; set; }

        [PropertyBagOptionalSerialization]
        public double IceThickness { get; set; }

        [PropertyBagOptionalSerialization]
        public double WaterSurfaceToBottomOfIce { get; set; }

        [PropertyBagOptionalSerialization]
        public double WaterSurfaceToBottomOfSlush { get; set; }

        public double CorrectionFactor { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// The setter is private, and both constructors and Clone assign a list, so this list is
        /// never null; callers change its contents instead of replacing it.
        /// </summary>
        [PropertyBagOptionalSerialization]
        public List<PointMeasurement> PointMeasurements { get; private set; }

        public StationCalculations Calculations { get; private set; }

        public PropertyBag Serialize()
        {
            return Serialize(false);
        }

        public PropertyBag SerializeWithoutCalculations()
        {
            return Serialize(true);
        }

        /// <summary>
        /// The public Serialize and SerializeWithoutCalculations differ only in this flag. Every
        /// other key is written the same way in both.
        /// </summary>
        private PropertyBag Serialize(bool excludeCalculations)
        {
            var stationBag = new PropertyBag();
            stationBag.SetGuid("Id", Id);
            stationBag.SetDateTime("CreationTime", CreationTime);
            if (Gps != null)
            {
                stationBag.SetSerializable("Gps", Gps);
            }
            stationBag.SetValueWithUnits("Location", Measurements.Distance, Location);

            if (!Double.IsNaN(LocationY))
            {
                stationBag.SetValueWithUnits("LocationY", Measurements.Distance, LocationY);
            }

            stationBag.SetValueWithUnits("Depth", Measurements.Depth, Depth);

            if (!Double.IsNaN(Depth2))
            {
                stationBag.SetValueWithUnits("Depth2", Measurements.Depth, Depth2);
            }

            stationBag.SetEnum("StationType", StationType);
            stationBag.SetEnum("VelocityMethod", VelocityMethod);

            // ManualVelocity is kept only for manual entry. For example, if ManualVelocity is 0.5
            // and the method is then changed, the value is not written and reloads as NaN.
            if (VelocityMethod == VelocityMethod.ManualEntry)
            {
                stationBag.SetValueWithUnits("ManualVelocity", Measurements.WaterSpeed, ManualVelocity);
            }

            // The three ice values are written even when they are NaN. For non-Ice stations they
            // are dropped and reload as NaN.
            if (StationType == StationType.Ice)
            {
                stationBag.SetValueWithUnits("IceThickness", Measurements.Depth, IceThickness);
                stationBag.SetValueWithUnits("WaterSurfaceToBottomOfIce", Measurements.Depth, WaterSurfaceToBottomOfIce);
                stationBag.SetValueWithUnits("WaterSurfaceToBottomOfSlush", Measurements.Depth, WaterSurfaceToBottomOfSlush);
            }

            stationBag.SetValueWithUnits("CorrectionFactor", Measurements.FractionDecimal, CorrectionFactor);

            // An empty list writes no key; the PropertyBag constructor turns the missing key back
            // into an empty list.
            if (PointMeasurements.Any())
            {
                stationBag.SetSerializableList("PointMeasurements", PointMeasurements);
            }

            stationBag.SetString("Comment", Comment);

            // If used in making a discharge calc this will contain valid data.
            if (!excludeCalculations)
            {
                stationBag.SetSerializable("Calculations", Calculations);
            }

            return stationBag;
        }

        /// <summary>
        /// Checks run in order, and only the first failure is reported as a PersistenceException.
        /// Nothing is returned when all checks pass.
        /// </summary>
        public void VerifyData()
        {
            if(Id == Guid.Empty)
            {
                throw new PersistenceException(Lang.SS_Station_Issues_EmptyGuid);
            }

            // The velocity method must be one of the methods that the station type allows for the
            // given arguments.
            if (StationType.GetVelocityMethods(true, true).Contains(VelocityMethod) == false)
            {
                throw new PersistenceException(Lang.SS_Station_Issues_VelocityMethodNotValidForStationType);
            }

            if (VelocityMethod == VelocityMethod.ManualEntry && double.IsNaN(ManualVelocity))
            {
                throw new PersistenceException(Lang.SS_Station_Issues_ManualVelocityIsNan);
            }

            if (StationType == StationType.Ice)
            {
                // The slush distance is not required. GetWaterSurfaceToBottomOfIceOrSlush falls
                // back to the bottom-of-ice distance when the slush distance is NaN.
                if (double.IsNaN(IceThickness) || double.IsNaN(WaterSurfaceToBottomOfIce))
                {
                    throw new PersistenceException(Lang.SS_Station_Issues_IceStationNotDefined);
                }
            }

            // Outside the vertical velocity curve method, fractional depths must not decrease.
            // Equal neighbours are allowed, so 0.2, 0.2, 0.8 passes while 0.8, 0.2 throws. The
            // error message includes CreationTime to identify the station.
            if (VelocityMethod != VelocityMethod.VerticalVelocityCurve)
            {
                // Starting at 1 compares each measurement with the one before it; lists of zero or
                // one measurement pass.
                for (int i = 1; i < PointMeasurements.Count; i++)
                {
                    if (PointMeasurements[i].FractionalDepth < PointMeasurements[i - 1].FractionalDepth)
                    {
                        throw new PersistenceException(Lang.SS_Station_Issues_StationFractionalDepthOutOfOrder + " " + CreationTime.ToString());
                    }
                }
            }

        }

        public Station Clone()
        {
            return Clone(true);
        }

        /// <summary>
        /// Value fields, the Id and the Gps reference are copied as they are, so the clone and the
        /// source share one GpsRecord. Point measurements and Calculations are cloned through their
        /// own Clone methods. When cloneMeasurements is false, the clone gets an empty list
        /// instead.
        /// </summary>
        public Station Clone(bool cloneMeasurements)
        {
            var station = new Station
                          {
                              Id = Id,
                              CreationTime = CreationTime,
                              Gps = Gps,
                              Location = Location,
                              LocationY = LocationY,
                              Depth = Depth,
                              Depth2 = Depth2,
                              StationType = StationType,
                              VelocityMethod = VelocityMethod,
                              ManualVelocity = ManualVelocity,
                              IceThickness = IceThickness,
                              WaterSurfaceToBottomOfIce = WaterSurfaceToBottomOfIce,
                              WaterSurfaceToBottomOfSlush = WaterSurfaceToBottomOfSlush,
                              CorrectionFactor = CorrectionFactor,
                              Comment = Comment,
                              PointMeasurements = cloneMeasurements ? new List<PointMeasurement>(PointMeasurements.Select(pm => pm.Clone()).ToArray()) : new List<PointMeasurement>(),
                              Calculations = Calculations.Clone()
                          };
            return station;
        }

        /// <summary>
        /// Passed as the factory for GetSerializable, the same way GpsRecord.Deserialize and
        /// StationCalculations.Deserialize are used in the constructor.
        /// </summary>
        public static Station Deserialize(PropertyBag propertyBag)
        {
            return new Station(propertyBag);
        }
    }

    public class DataFileProperties : IPropertyBagSerializable
    {
        /// <summary>
        /// EndTime starts equal to StartTime, giving a zero-length span until it is set.
        /// </summary>
        public DataFileProperties()
        {
            StartTime = DateTime.UtcNow;
            EndTime = StartTime;
            CalculationsEngine = CalculationsEngine.FlowTracker2;
        }

        public DataFileProperties(PropertyBag propertyBag)
        {
            StartTime = propertyBag.GetDateTime("StartTime");
            EndTime = propertyBag.GetDateTime("EndTime");
            SiteNumber = propertyBag.GetString("SiteNumber");
            SiteName = propertyBag.GetString("SiteName");
            Operator = propertyBag.GetString("Operator");
            Comment = propertyBag.GetString("Comment");
            LocalTimeUtcOffset = propertyBag.GetTimeSpan("LocalTimeUtcOffset");
            CalculationsEngine = propertyBag.GetEnum<CalculationsEngine>("CalculationsEngine", CalculationsEngine);
        }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public string SiteNumber { get; set; }

        public string SiteName { get; set; }

        public string Operator { get; set; }

        public string Comment { get; set; }

        public TimeSpan LocalTimeUtcOffset { get; set; }

        public CalculationsEngine CalculationsEngine { get; set; }

        /// <summary>
        /// Unlike Station, every property is written unconditionally, including null strings.
        /// </summary>
        public PropertyBag Serialize()
        {
            var propertyBag = new PropertyBag();
            propertyBag.SetDateTime("StartTime", StartTime);
            propertyBag.SetDateTime("EndTime", EndTime);
            propertyBag.SetString("SiteNumber", SiteNumber);
            propertyBag.SetString("SiteName", SiteName);
            propertyBag.SetString("Operator", Operator);
            propertyBag.SetString("Comment", Comment);
            propertyBag.SetTimeSpan("LocalTimeUtcOffset", LocalTimeUtcOffset);
            propertyBag.SetEnum("CalculationsEngine", CalculationsEngine);
            return propertyBag;
        }

        public static DataFileProperties Deserialize(PropertyBag propertyBag)
        {
            return new DataFileProperties(propertyBag);
        }

        /// <summary>
        /// All properties are value types or strings, so copying them field by field gives an
        /// independent copy.
        /// </summary>
        public DataFileProperties Clone()
        {
            return new DataFileProperties
                   {
                       StartTime=StartTime,
                       EndTime=EndTime,
                       SiteNumber=SiteNumber,
                       SiteName=SiteName,
                       Operator=Operator,
                       Comment=Comment,
                       LocalTimeUtcOffset=LocalTimeUtcOffset,
                       CalculationsEngine=CalculationsEngine
                   };
        }
    }
}
