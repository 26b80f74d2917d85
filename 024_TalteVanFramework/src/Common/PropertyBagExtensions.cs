using System;
using System.Collections.Generic;
using TalteVan.Framework.Data;
using TalteVan.Globals.Persistence;
using TalteVan.Units;

namespace TalteVan.Framework.Common
{
    /// <summary>
    /// Stores values under keys that carry the base unit abbreviation, so a value is always saved
    /// in base units and found again only by the same name and measurement type.
    /// </summary>
    public static class PropertyBagExtensions
    {
        /// <summary>
        /// Example: name "Depth" with units "m" gives "Depth (m)"; empty or null units give the
        /// plain name.
        /// </summary>
        private static string GetName(string name, string units)
        {
            if (String.IsNullOrEmpty(units))
            {
                return name;
            }
            return name + " (" + units + ")";
        }

        public static bool ContainsValueWithUnits(this PropertyBag propertyBag, string name, Measurement measurement)
        {
            return propertyBag.Contains(GetName(name, measurement.MeasurementType.BaseUnit.InvariantUnitAbbreviation));
        }

        public static void SetValueWithUnits(this PropertyBag propertyBag, string name, Measurement measurement, double value)
        {
            propertyBag.SetDouble(GetName(name, measurement.MeasurementType.BaseUnit.InvariantUnitAbbreviation), value);
        }

        public static double GetValueWithUnits(this PropertyBag propertyBag, string name, Measurement measurement)
        {
            return propertyBag.GetDouble(GetName(name, measurement.MeasurementType.BaseUnit.InvariantUnitAbbreviation));
        }


        public static double GetValueWithUnits(this PropertyBag propertyBag, string name, Measurement measurement, double defaultValue)
        {
            return propertyBag.GetDouble(GetName(name, measurement.MeasurementType.BaseUnit.InvariantUnitAbbreviation), defaultValue);
        }

        public static void SetValueWithUnitsArray(this PropertyBag propertyBag, string name, Measurement measurement, double[] value)
        {
            propertyBag.SetDoubleArray(GetName(name, measurement.MeasurementType.BaseUnit.InvariantUnitAbbreviation), value);
        }

        public static double[] GetValueWithUnitsArray(this PropertyBag propertyBag, string name, Measurement measurement)
        {
            return propertyBag.GetDoubleArray(GetName(name, measurement.MeasurementType.BaseUnit.InvariantUnitAbbreviation));
        }

        public static void SetValueWithUnitsArray2(this PropertyBag propertyBag, string name, Measurement measurement, double[][] value)
        {
            propertyBag.SetDoubleArray2(GetName(name, measurement.MeasurementType.BaseUnit.InvariantUnitAbbreviation), value);
        }

        public static double[][] GetValueWithUnitsArray2(this PropertyBag propertyBag, string name, Measurement measurement)
        {
            return propertyBag.GetDoubleArray2(GetName(name, measurement.MeasurementType.BaseUnit.InvariantUnitAbbreviation));
        }

        public static void SetXyzDataWithUnits(this PropertyBag propertyBag, string name, Measurement measurement, XyzData value)
        {
            propertyBag.SetSerializable(GetName(name, measurement.MeasurementType.BaseUnit.InvariantUnitAbbreviation), value);
        }

        public static XyzData GetXyzDataWithUnits(this PropertyBag propertyBag, string name, Measurement measurement)
        {
            return propertyBag.GetSerializable(GetName(name, measurement.MeasurementType.BaseUnit.InvariantUnitAbbreviation), XyzData.Deserialize);
        }

        public static void SetBeamDataWithUnits(this PropertyBag propertyBag, string name, Measurement measurement, BeamData value)
        {
            propertyBag.SetSerializable(GetName(name, measurement.MeasurementType.BaseUnit.InvariantUnitAbbreviation), value);
        }

        public static BeamData GetBeamDataWithUnits(this PropertyBag propertyBag, string name, Measurement measurement)
        {
            return propertyBag.GetSerializable(GetName(name, measurement.MeasurementType.BaseUnit.InvariantUnitAbbreviation), BeamData.Deserialize);
        }

        public static void SetSerializableWithUnits(this PropertyBag propertyBag, string name, Measurement measurement, IPropertyBagSerializable value)
        {
            propertyBag.SetSerializable(GetName(name, measurement.MeasurementType.BaseUnit.InvariantUnitAbbreviation), value);
        }

        public static T GetSerializableWithUnits<T>(this PropertyBag propertyBag, string name, Measurement measurement, Func<PropertyBag, T> constructor) where T : IPropertyBagSerializable
        {
            return propertyBag.GetSerializable(GetName(name, measurement.MeasurementType.BaseUnit.InvariantUnitAbbreviation), constructor);
        }

        public static T GetSerializableWithUnits<T>(this PropertyBag propertyBag, string name, Measurement measurement, Func<PropertyBag, T> constructor, T defaultValue) where T : IPropertyBagSerializable
        {
            return propertyBag.GetSerializable(GetName(name, measurement.MeasurementType.BaseUnit.InvariantUnitAbbreviation), constructor, defaultValue);
        }

        public static void SetSerializableWithUnitsList<T>(this PropertyBag propertyBag, string name, Measurement measurement, IEnumerable<T> value) where T : IPropertyBagSerializable
        {
            propertyBag.SetSerializableList(GetName(name, measurement.MeasurementType.BaseUnit.InvariantUnitAbbreviation), value);
        }

        public static IList<T> GetSerializableWithUnitsList<T>(this PropertyBag propertyBag, string name, Measurement measurement, Func<PropertyBag, T> itemConstructor) where T : IPropertyBagSerializable
        {
            return propertyBag.GetSerializableList(GetName(name, measurement.MeasurementType.BaseUnit.InvariantUnitAbbreviation), itemConstructor);
        }
    }
}
