/*
 * Holds one gauge reading whose values start as NaN until entered. It is written to a property bag
 * under one key per property and read back by the property-bag constructor. Clone makes an
 * independent record with the same six values.
 */
using System;
using TalteVan.Framework.Common;
using TalteVan.Globals.Persistence;
using TalteVan.Units;

namespace TalteVan.Framework.Data
{
    /// <summary>
    /// One gauge reading taken during a discharge measurement: when (UTC), the gauge height, the
    /// rated discharge at that height, water temperature, salinity and a comment. NaN marks a
    /// value that was not entered.
    /// </summary>
    public class SupplementalDataRecord : IPropertyBagSerializable
    {
        public SupplementalDataRecord()
        {
            // A new record is stamped with the moment it is created, in UTC.
            Time = DateTime.UtcNow;
            GaugeHeight = double.NaN;
            RatedDischarge = double.NaN;
            Temperature = double.NaN;
            Salinity = double.NaN;
            Comment = "";
        }

        public SupplementalDataRecord(PropertyBag propertyBag)
        {
            // The keys must match those written by Serialize.
            Time = propertyBag.GetDateTime("Time");
            // Each value is read with the same measurement that Serialize writes it with, so a
            // round trip keeps the stored value.
            GaugeHeight = propertyBag.GetValueWithUnits("GaugeHeight", Measurements.Depth);
            RatedDischarge = propertyBag.GetValueWithUnits("RatedDischarge", Measurements.Flow);
            Temperature = propertyBag.GetValueWithUnits("Temperature", Measurements.Temperature);
            Salinity = propertyBag.GetValueWithUnits("Salinity", Measurements.Salinity);
            // A bag without a comment gives an empty string, so Comment is never null after
            // loading.
            Comment = propertyBag.GetString("Comment", "");
        }

        public DateTime Time { get; set; }

        public double GaugeHeight { get; set; }

        public double RatedDischarge { get; set; }

        public double Temperature { get; set; }

        public double Salinity { get; set; }

        public string Comment { get; set; }

        public PropertyBag Serialize()
        {
            var propertyBag = new PropertyBag();
            propertyBag.SetDateTime("Time", Time);
            propertyBag.SetValueWithUnits("GaugeHeight", Measurements.Depth, GaugeHeight);
            propertyBag.SetValueWithUnits("RatedDischarge", Measurements.Flow, RatedDischarge);
            propertyBag.SetValueWithUnits("Temperature", Measurements.Temperature, Temperature);
            propertyBag.SetValueWithUnits("Salinity", Measurements.Salinity, Salinity);
            propertyBag.SetString("Comment", Comment);
            return propertyBag;
        }

        /// <summary>
        /// Every property is a value type or an immutable string, so changing the copy never
        /// affects this record.
        /// </summary>
        public SupplementalDataRecord Clone()
        {
            // The parameterless constructor first sets the current time and NaNs. The initializer
            // then overwrites all six properties, so none of those defaults remain.
            return new SupplementalDataRecord
            {
                Time = Time,
                GaugeHeight = GaugeHeight,
                RatedDischarge = RatedDischarge,
                Temperature = Temperature,
                Salinity = Salinity,
                Comment = Comment
            };
        }

        /// <summary>
        /// Matches the deserializer delegate shape that GetSerializable and GetSerializableList
        /// take, as the other records here use.
        /// </summary>
        public static SupplementalDataRecord Deserialize(PropertyBag propertyBag)
        {
            return new SupplementalDataRecord(propertyBag);
        }
    }
}
