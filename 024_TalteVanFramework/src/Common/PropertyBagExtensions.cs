/*
 * Stores and reads values in a PropertyBag under a key made from a caller's name plus the
 * base-unit abbreviation of a measurement, so the unit becomes part of the stored key. Every
 * method builds that key with GetName and then hands off to the matching PropertyBag call for
 * doubles, arrays, jagged arrays or serializable objects. There are two sets of overloads: one
 * takes a Measurement and reads its MeasurementType.BaseUnit, the other takes an IMeasurementType
 * directly. A value can only be read back with the same name and a measurement whose base unit has
 * the same invariant abbreviation, because any other abbreviation gives a different key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Globals.Persistence;
using TalteVan.Units;

namespace TalteVan.Framework.Common
{
    public static class PropertyBagExtensions
    {
        /// <summary>
        /// Builds the storage key from the name and the unit. For example, name "Depth" with units
        /// "ft" gives "Depth (ft)". Changing this format changes every key, so values stored under
        /// the old format would no longer be found.
        /// </summary>
        private static string GetName(string name, string units)
        {
            // A null or empty abbreviation yields the bare name, so unitless values are stored
            // under their plain name with no empty parentheses.
            if (String.IsNullOrEmpty(units))
            {
                return name;
            }
            return name + " (" + units + ")";
        }

        /// <summary>
        /// Checks for the unit-qualified key. A value stored under the same name with a different
        /// base unit is not counted.
        /// </summary>
        public static bool ContainsValueWithUnits(this PropertyBag propertyBag, string name, Measurement measurement)
        {
            return propertyBag.Contains(GetName(name, measurement.MeasurementType.BaseUnit.InvariantAbbreviation));
        }

        public static void SetValueWithUnits(this PropertyBag propertyBag, string name, Measurement measurement, double value)
        {
            propertyBag.SetDouble(GetName(name, measurement.MeasurementType.BaseUnit.InvariantAbbreviation), value);
        }

        public static double GetValueWithUnits(this PropertyBag propertyBag, string name, Measurement measurement)
        {
            return propertyBag.GetDouble(GetName(name, measurement.MeasurementType.BaseUnit.InvariantAbbreviation));
        }


        /// <summary>
        /// Same lookup as the overload above, but passes the caller's default on to
        /// PropertyBag.GetDouble.
        /// </summary>
        public static double GetValueWithUnits(this PropertyBag propertyBag, string name, Measurement measurement, double defaultValue)
        {
            return propertyBag.GetDouble(GetName(name, measurement.MeasurementType.BaseUnit.InvariantAbbreviation), defaultValue);
        }

        public static void SetValueWithUnitsArray(this PropertyBag propertyBag, string name, Measurement measurement, double[] value)
        {
            propertyBag.SetDoubleArray(GetName(name, measurement.MeasurementType.BaseUnit.InvariantAbbreviation), value);
        }

        public static double[] GetValueWithUnitsArray(this PropertyBag propertyBag, string name, Measurement measurement)
        {
            return propertyBag.GetDoubleArray(GetName(name, measurement.MeasurementType.BaseUnit.InvariantAbbreviation));
        }

        /// <summary>
        /// Stores a jagged array of doubles under the unit-qualified key. GetValueWithUnitsArray2
        /// reads it back with the same name and measurement.
        /// </summary>
        public static void SetValueWithUnitsArray2(this PropertyBag propertyBag, string name, Measurement measurement, double[][] value)
        {
            propertyBag.SetDoubleArray2(GetName(name, measurement.MeasurementType.BaseUnit.InvariantAbbreviation), value);
        }

        public static double[][] GetValueWithUnitsArray2(this PropertyBag propertyBag, string name, Measurement measurement)
        {
            return propertyBag.GetDoubleArray2(GetName(name, measurement.MeasurementType.BaseUnit.InvariantAbbreviation));
        }

        /// <summary>
        /// XyzData and BeamData are stored through SetSerializable. Each matching getter passes
        /// that type's Deserialize method, so that the stored bag can be rebuilt into an object.
        /// </summary>
        public static void SetXyzDataWithUnits(this PropertyBag propertyBag, string name, Measurement measurement, XyzData value)
        {
            propertyBag.SetSerializable(GetName(name, measurement.MeasurementType.BaseUnit.InvariantAbbreviation), value);
        }

        public static XyzData GetXyzDataWithUnits(this PropertyBag propertyBag, string name, Measurement measurement)
        {
            return propertyBag.GetSerializable(GetName(name, measurement.MeasurementType.BaseUnit.InvariantAbbreviation), XyzData.Deserialize);
        }

        public static void SetBeamDataWithUnits(this PropertyBag propertyBag, string name, Measurement measurement, BeamData value)
        {
            propertyBag.SetSerializable(GetName(name, measurement.MeasurementType.BaseUnit.InvariantAbbreviation), value);
        }

        public static BeamData GetBeamDataWithUnits(this PropertyBag propertyBag, string name, Measurement measurement)
        {
            return propertyBag.GetSerializable(GetName(name, measurement.MeasurementType.BaseUnit.InvariantAbbreviation), BeamData.Deserialize);
        }

        public static void SetSerializableWithUnits(this PropertyBag propertyBag, string name, Measurement measurement, IPropertyBagSerializable value)
        {
            propertyBag.SetSerializable(GetName(name, measurement.MeasurementType.BaseUnit.InvariantAbbreviation), value);
        }

        /// <summary>
        /// The caller supplies the factory that turns the stored PropertyBag back into a T. This is
        /// usually a type's static Deserialize method.
        /// </summary>
        public static T GetSerializableWithUnits<T>(this PropertyBag propertyBag, string name, Measurement measurement, Func<PropertyBag, T> constructor) where T : IPropertyBagSerializable
        {
            return propertyBag.GetSerializable(GetName(name, measurement.MeasurementType.BaseUnit.InvariantAbbreviation), constructor);
        }

        /// <summary>
        /// The default value is passed through to PropertyBag.GetSerializable unchanged, next to
        /// the unit-qualified key.
        /// </summary>
        public static T GetSerializableWithUnits<T>(this PropertyBag propertyBag, string name, Measurement measurement, Func<PropertyBag, T> constructor, T defaultValue) where T : IPropertyBagSerializable
        {
            return propertyBag.GetSerializable(GetName(name, measurement.MeasurementType.BaseUnit.InvariantAbbreviation), constructor, defaultValue);
        }

        /// <summary>
        /// Stores a sequence of serializable items under one unit-qualified key.
        /// GetSerializableWithUnitsList rebuilds each item with the given itemConstructor.
        /// </summary>
        public static void SetSerializableWithUnitsList<T>(this PropertyBag propertyBag, string name, Measurement measurement, IEnumerable<T> value) where T : IPropertyBagSerializable
        {
            propertyBag.SetSerializableList(GetName(name, measurement.MeasurementType.BaseUnit.InvariantAbbreviation), value);
        }

        public static IList<T> GetSerializableWithUnitsList<T>(this PropertyBag propertyBag, string name, Measurement measurement, Func<PropertyBag, T> itemConstructor) where T : IPropertyBagSerializable
        {
            return propertyBag.GetSerializableList(GetName(name, measurement.MeasurementType.BaseUnit.InvariantAbbreviation), itemConstructor);
        }

        // The same, for values whose unit is given by the measurement type alone (RSQ data).

        public static bool ContainsValueWithUnits(this PropertyBag propertyBag, string name, IMeasurementType measurementType)
        {
            // These overloads build exactly the same key as the Measurement overloads with the
            // same base unit. Either form can therefore read values written by the other.
            return propertyBag.Contains(GetName(name, measurementType.BaseUnit.InvariantAbbreviation));
        }

        public static void SetValueWithUnits(this PropertyBag propertyBag, string name, IMeasurementType measurementType, double value)
        {
            propertyBag.SetDouble(GetName(name, measurementType.BaseUnit.InvariantAbbreviation), value);
        }

        public static double GetValueWithUnits(this PropertyBag propertyBag, string name, IMeasurementType measurementType)
        {
            return propertyBag.GetDouble(GetName(name, measurementType.BaseUnit.InvariantAbbreviation));
        }

        public static double GetValueWithUnits(this PropertyBag propertyBag, string name, IMeasurementType measurementType, double defaultValue)
        {
            return propertyBag.GetDouble(GetName(name, measurementType.BaseUnit.InvariantAbbreviation), defaultValue);
        }

        /// <summary>
        /// Takes any sequence and copies it to an array before storing. A null sequence is passed
        /// on as a null array rather than causing a null dereference here.
        /// </summary>
        public static void SetValueWithUnitsArray(this PropertyBag propertyBag, string name, IMeasurementType measurementType, IEnumerable<double> value)
        {
            propertyBag.SetDoubleArray(GetName(name, measurementType.BaseUnit.InvariantAbbreviation), value?.ToArray());
        }

        public static double[] GetValueWithUnitsArray(this PropertyBag propertyBag, string name, IMeasurementType measurementType)
        {
            return propertyBag.GetDoubleArray(GetName(name, measurementType.BaseUnit.InvariantAbbreviation));
        }

        public static void SetXyzDataWithUnits(this PropertyBag propertyBag, string name, IMeasurementType measurementType, XyzData value)
        {
            propertyBag.SetSerializable(GetName(name, measurementType.BaseUnit.InvariantAbbreviation), value);
        }

        public static XyzData GetXyzDataWithUnits(this PropertyBag propertyBag, string name, IMeasurementType measurementType)
        {
            return propertyBag.GetSerializable(GetName(name, measurementType.BaseUnit.InvariantAbbreviation), XyzData.Deserialize);
        }

        public static void SetSerializableWithUnits(this PropertyBag propertyBag, string name, IMeasurementType measurementType, IPropertyBagSerializable value)
        {
            propertyBag.SetSerializable(GetName(name, measurementType.BaseUnit.InvariantAbbreviation), value);
        }

        /// <summary>
        /// This group has no defaulted getter or list helpers; callers needing those must use the
        /// Measurement overloads.
        /// </summary>
        public static T GetSerializableWithUnits<T>(this PropertyBag propertyBag, string name, IMeasurementType measurementType, Func<PropertyBag, T> constructor) where T : IPropertyBagSerializable
        {
            return propertyBag.GetSerializable(GetName(name, measurementType.BaseUnit.InvariantAbbreviation), constructor);
        }
    }
}
