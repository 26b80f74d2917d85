/*
 * Holds one immutable set of bottom-track values: a ping count plus collections of good pings,
 * range, velocity, velocity standard deviation, contrast, strength and recovered width fraction.
 * It can be built directly from values or read from a PropertyBag. Serialize writes the same keys
 * back, so a bag it produces can be handed to Deserialize to rebuild the object. Each key string
 * and measurement type used for writing must match the one used for reading, or a round trip drops
 * or misreads that field.
 */
using TalteVan.Framework.Tools;
using TalteVan.Framework.Tools.SerializationAttributes;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Units;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace TalteVan.Framework.Calculations.AdpProfileResolution.Adp
{
    [Immutable]
    public class BottomTrack : IPropertyBagSerializable
    {
        /// <summary>
        /// Stores the given collections as they are, with no null or length checks; nothing here
        /// requires the collections to hold the same number of elements.
        /// </summary>
        public BottomTrack(int pings, ReadOnlyCollection<int> goodPings, ReadOnlyCollection<double> range, ReadOnlyCollection<double> velocity, ReadOnlyCollection<double> velocityStdDev, ReadOnlyCollection<double> contrast, ReadOnlyCollection<double> strength, ReadOnlyCollection<double> recoveredWidthFraction)
        {
            Pings = pings;
            GoodPings = goodPings;
            Range = range;
            Velocity = velocity;
            VelocityStdDev = velocityStdDev;
            Contrast = contrast;
            Strength = strength;
            RecoveredWidthFraction = recoveredWidthFraction;
        }

        /// <summary>
        /// Reads each field under the key Serialize writes it with, and wraps each returned array
        /// in ReadOnlyCollection, which has no members for changing elements. Six arguments share
        /// one collection type, so their order must follow the main constructor's parameters; a
        /// swap would still compile.
        /// </summary>
        public BottomTrack(PropertyBag propertyBag)
            : this(propertyBag.GetInt("Pings"),
                new ReadOnlyCollection<int>(propertyBag.GetIntArray("GoodPings")),
                new ReadOnlyCollection<double>(propertyBag.GetValueWithUnitsArray("Range", MeasurementTypeImplementations.MeasurementTypes.Length)),
                new ReadOnlyCollection<double>(propertyBag.GetValueWithUnitsArray("Velocity", MeasurementTypeImplementations.MeasurementTypes.Speed)),
                new ReadOnlyCollection<double>(propertyBag.GetValueWithUnitsArray("VelocityStdDev", MeasurementTypeImplementations.MeasurementTypes.Speed)),
                new ReadOnlyCollection<double>(propertyBag.GetValueWithUnitsArray("Contrast", MeasurementTypeImplementations.MeasurementTypes.Snr)),
                new ReadOnlyCollection<double>(propertyBag.GetValueWithUnitsArray("Strength", MeasurementTypeImplementations.MeasurementTypes.Snr)),
                new ReadOnlyCollection<double>(propertyBag.GetValueWithUnitsArray("RecoveredWidthFraction", MeasurementTypeImplementations.MeasurementTypes.Fraction)))
        { }

        public int Pings { get; }
        /// <summary>
        /// GoodPings is a collection here, unlike the single count in VerticalBeam, and it is
        /// stored with SetIntArray, which takes no measurement type.
        /// </summary>
        public ReadOnlyCollection<int> GoodPings { get; }
        /// <summary>
        /// The attribute carries the unit string for the property, while Serialize passes the
        /// Length measurement type for the same values.
        /// </summary>
        [PropertyBagSerialization("m")]
        public ReadOnlyCollection<double> Range { get; }
        [PropertyBagSerialization("m/s")]
        public ReadOnlyCollection<double> Velocity { get; }
        [PropertyBagSerialization("m/s")]
        public ReadOnlyCollection<double> VelocityStdDev { get; }
        [PropertyBagSerialization("dB")]
        public ReadOnlyCollection<double> Contrast { get; }
        [PropertyBagSerialization("dB")]
        public ReadOnlyCollection<double> Strength { get; }
        [PropertyBagSerialization("")]
        public ReadOnlyCollection<double> RecoveredWidthFraction { get; }

        /// <summary>
        /// Builds a new bag on each call: the counts use the plain integer setters, and every other
        /// field goes through SetValueWithUnitsArray with its measurement type.
        /// </summary>
        public PropertyBag Serialize()
        {
            var pb = new PropertyBag();

            pb.SetInt("Pings", Pings);
            // ToArray copies the read-only collection into a new array for the integer-array
            // setter.
            pb.SetIntArray("GoodPings", GoodPings.ToArray());
            pb.SetValueWithUnitsArray("Range", MeasurementTypeImplementations.MeasurementTypes.Length, Range);
            pb.SetValueWithUnitsArray("Velocity", MeasurementTypeImplementations.MeasurementTypes.Speed, Velocity);
            pb.SetValueWithUnitsArray("VelocityStdDev", MeasurementTypeImplementations.MeasurementTypes.Speed, VelocityStdDev);
            pb.SetValueWithUnitsArray("Contrast", MeasurementTypeImplementations.MeasurementTypes.Snr, Contrast);
            pb.SetValueWithUnitsArray("Strength", MeasurementTypeImplementations.MeasurementTypes.Snr, Strength);
            pb.SetValueWithUnitsArray("RecoveredWidthFraction", MeasurementTypeImplementations.MeasurementTypes.Fraction, RecoveredWidthFraction);

            return pb;
        }

        /// <summary>
        /// Static counterpart to the PropertyBag constructor, with the same shape as the
        /// deserializer delegates passed to GetSerializable, as Compass does with
        /// XyzData.Deserialize.
        /// </summary>
        public static BottomTrack Deserialize(PropertyBag propertyBag)
        {
            return new BottomTrack(propertyBag);
        }
    }
}
