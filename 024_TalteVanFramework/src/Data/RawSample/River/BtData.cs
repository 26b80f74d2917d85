/*
 * Holds an immutable snapshot of one ping group: ping counts, a beam set id, six per-element
 * arrays (range, velocity, velocity spread, contrast, strength, recovered fraction) and a ping
 * type. Serialize writes each value into a new PropertyBag under a fixed key and measurement type.
 * The PropertyBag constructor reads the same keys back, so the two must be changed together or a
 * round trip loses or misreads data. BtPingTypeExtensions turns the ping type into a localized
 * display string.
 */
using System.Collections.ObjectModel;
using TalteVan.Framework.Tools;
using TalteVan.Framework.Tools.SerializationAttributes;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Units.MeasurementTypeImplementations;

#pragma warning disable 1591

namespace TalteVan.Framework.Data.RawSample.River
{
    /// <summary>
    /// Every property is get-only and set once by the main constructor, which keeps the Immutable
    /// marking accurate.
    /// </summary>
    [Immutable]
    public class BtData : IPropertyBagSerializable
    {
        /// <summary>
        /// Assigns each argument directly with no checks, so null collections are accepted and the
        /// six arrays are not checked for equal length or against any beam count.
        /// </summary>
        public BtData(int pingCount, int goodPingCount, int beamSetId, ReadOnlyCollection<double> range,
            ReadOnlyCollection<double> velocity, ReadOnlyCollection<double> velocityStdDev, ReadOnlyCollection<double> contrast,
            ReadOnlyCollection<double> strength, ReadOnlyCollection<double> recoveredFraction, BtPingType pingType)
        {
            PingCount = pingCount;
            GoodPingCount = goodPingCount;
            BeamSetId = beamSetId;
            Range = range;
            Velocity = velocity;
            VelocityStdDev = velocityStdDev;
            Contrast = contrast;
            Strength = strength;
            RecoveredFraction = recoveredFraction;
            PingType = pingType;
        }

        /// <summary>
        /// Reads keys that mirror Serialize and wraps each array in a new ReadOnlyCollection.
        /// PingType is the only read here with a fallback argument, BtPingType.Other.
        /// </summary>
        public BtData(PropertyBag propertyBag)
            : this (
                propertyBag.GetInt("PingCount"),
                propertyBag.GetInt("GoodPingCount"),
                propertyBag.GetInt("BeamSetId"),
                new ReadOnlyCollection<double>(propertyBag.GetValueWithUnitsArray("Range", MeasurementTypes.Length)),
                new ReadOnlyCollection<double>(propertyBag.GetValueWithUnitsArray("Velocity", MeasurementTypes.Speed)),
                new ReadOnlyCollection<double>(propertyBag.GetValueWithUnitsArray("VelocityStdDev", MeasurementTypes.Speed)),
                new ReadOnlyCollection<double>(propertyBag.GetValueWithUnitsArray("Contrast", MeasurementTypes.Snr)),
                new ReadOnlyCollection<double>(propertyBag.GetValueWithUnitsArray("Strength", MeasurementTypes.Snr)),
                new ReadOnlyCollection<double>(propertyBag.GetValueWithUnitsArray("RecoveredFraction", MeasurementTypes.Fraction)),
                propertyBag.GetEnum("PingType", BtPingType.Other))
        {
        }

        /// <summary>
        /// PingCount, GoodPingCount and BeamSetId are plain ints written with SetInt, so they carry
        /// no unit attribute.
        /// </summary>
        public int PingCount { get; }
        public int GoodPingCount { get; }
        public int BeamSetId { get; }
        /// <summary>
        /// Each attribute label pairs with the measurement type used for that key: "m" with Length,
        /// "m/s" with Speed, "dB" with Snr, and an empty label with Fraction.
        /// </summary>
        [PropertyBagSerialization("m")] public ReadOnlyCollection<double> Range { get; }
        [PropertyBagSerialization("m/s")] public ReadOnlyCollection<double> Velocity { get; }
        [PropertyBagSerialization("m/s")] public ReadOnlyCollection<double> VelocityStdDev { get; }
        [PropertyBagSerialization("dB")] public ReadOnlyCollection<double> Contrast { get; }
        [PropertyBagSerialization("dB")] public ReadOnlyCollection<double> Strength { get; }
        /// <summary>
        /// Empty unit label because this value is stored with MeasurementTypes.Fraction rather than
        /// a physical unit.
        /// </summary>
        [PropertyBagSerialization("")] public ReadOnlyCollection<double> RecoveredFraction { get; }
        public BtPingType PingType { get; }

        /// <summary>
        /// Builds a fresh bag on every call. Key strings and measurement types must match the
        /// PropertyBag constructor exactly.
        /// </summary>
        public PropertyBag Serialize()
        {
            var propertyBag = new PropertyBag();

            propertyBag.SetInt("PingCount", PingCount);
            propertyBag.SetInt("GoodPingCount", GoodPingCount);
            propertyBag.SetInt("BeamSetId", BeamSetId);
            propertyBag.SetValueWithUnitsArray("Range", MeasurementTypes.Length, Range);
            propertyBag.SetValueWithUnitsArray("Velocity", MeasurementTypes.Speed, Velocity);
            propertyBag.SetValueWithUnitsArray("VelocityStdDev", MeasurementTypes.Speed, VelocityStdDev);
            propertyBag.SetValueWithUnitsArray("Contrast", MeasurementTypes.Snr, Contrast);
            propertyBag.SetValueWithUnitsArray("Strength", MeasurementTypes.Snr, Strength);
            propertyBag.SetValueWithUnitsArray("RecoveredFraction", MeasurementTypes.Fraction, RecoveredFraction);
            // SetEnum pairs with the GetEnum read in the constructor, which falls back to Other.
            propertyBag.SetEnum("PingType", PingType);

            return propertyBag;
        }

        /// <summary>
        /// Static factory that only forwards to the PropertyBag constructor.
        /// </summary>
        public static BtData Deserialize(PropertyBag propertyBag)
        {
            return new BtData(propertyBag);
        }
    }

    public static class BtPingTypeExtensions
    {
        /// <summary>
        /// Maps the five named ping types to display strings. It reuses the Enum_ProfileType_*
        /// resources, so PC, BB and PCBB show the same text as the matching ProfileType values.
        /// NoVelocity has its own resource.
        /// </summary>
        public static string Translate(this BtPingType enumValue)
        {
            switch (enumValue)
            {
                case BtPingType.Other:
                    return Localization.Lang.Enum_ProfileType_Other;
                case BtPingType.NoVelocity:
                    return Localization.Lang.Enum_ProfileType_NoVelocity;
                case BtPingType.PC:
                    return Localization.Lang.Enum_ProfileType_PC;
                case BtPingType.BB:
                    return Localization.Lang.Enum_ProfileType_BB;
                case BtPingType.PCBB:
                    return Localization.Lang.Enum_ProfileType_PCBB;
                // Reached for any value without a case, such as an integer cast to BtPingType that
                // matches no member.
                default:
                    return enumValue.DefaultTranslate();
            }
        }
    }
}
