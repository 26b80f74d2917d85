/*
 * Holds an immutable set of stationary measurement settings and stores it in a PropertyBag.
 * Serialize writes the numeric settings together with their measurement types, the enums through
 * SetEnum and the GPS projection line as a nested serializable. The PropertyBag constructor reads
 * the same keys back and gives explicit fallbacks for some of them. CloneWithChanges derives
 * changed copies, and the extension classes map the velocity method enums to localized text.
 */
using TalteVan.Framework.Tools;
using TalteVan.Framework.Tools.SerializationAttributes;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Localization;
using TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.Framework.Data.Stationary
{
    [Immutable]
    public class SystemConfiguration : IPropertyBagSerializable
    {
        public SystemConfiguration(double taglineAzimuth, double salinity, double temperatureOverride, double soundSpeedOverride,
            DepthReference depthReference, TrackReference trackReference, DischargeMethod dischargeMethod, HeadingSource headingSource,
            GpsProjectionLine gpsProjectionLine)
        {
            TaglineAzimuth = taglineAzimuth;
            Salinity = salinity;
            TemperatureOverride = temperatureOverride;
            SoundSpeedOverride = soundSpeedOverride;
            DepthReference = depthReference;
            TrackReference = trackReference;
            DischargeMethod = dischargeMethod;
            HeadingSource = headingSource;
            // A null projection line is replaced with GpsProjectionLine.Blank, so the property is
            // never null.
            GpsProjectionLine = gpsProjectionLine ?? GpsProjectionLine.Blank;
        }

        /// <summary>
        /// The temperature and sound speed overrides are NaN here, while the azimuth and salinity
        /// start at zero.
        /// </summary>
        public static readonly SystemConfiguration Blank = new SystemConfiguration(0, 0, double.NaN, double.NaN, DepthReference.VerticalBeam,
            TrackReference.System, DischargeMethod.MidSection, HeadingSource.InternalCompass, GpsProjectionLine.Blank);

        /// <summary>
        /// These unit labels go with the measurement type each value is written with in Serialize:
        /// angle, salinity, temperature and speed.
        /// </summary>
        [PropertyBagSerialization("deg")]
        public double TaglineAzimuth { get; }
        [PropertyBagSerialization("PSS-78")]
        public double Salinity { get; }
        [PropertyBagSerialization("C")]
        public double TemperatureOverride { get; }
        [PropertyBagSerialization("m/s")]
        public double SoundSpeedOverride { get; }
        public DepthReference DepthReference { get; }
        public TrackReference TrackReference { get; }
        public DischargeMethod DischargeMethod { get; }
        public HeadingSource HeadingSource { get; }
        public GpsProjectionLine GpsProjectionLine { get; }

        public PropertyBag Serialize()
        {
            PropertyBag ret = new PropertyBag();
            // The keys are the property names taken through nameof, so renaming a property changes
            // its stored key, and the PropertyBag constructor then looks for the new key and
            // misses data stored under the old one.
            ret.SetValueWithUnits(nameof(TaglineAzimuth), MeasurementTypes.Angle, TaglineAzimuth);
            ret.SetValueWithUnits(nameof(Salinity), MeasurementTypes.Salinity, Salinity);
            ret.SetValueWithUnits(nameof(TemperatureOverride), MeasurementTypes.Temperature, TemperatureOverride);
            ret.SetValueWithUnits(nameof(SoundSpeedOverride), MeasurementTypes.Speed, SoundSpeedOverride);
            ret.SetEnum(nameof(DepthReference), DepthReference);
            ret.SetEnum(nameof(TrackReference), TrackReference);
            ret.SetEnum(nameof(DischargeMethod), DischargeMethod);
            ret.SetEnum(nameof(HeadingSource), HeadingSource);
            ret.SetSerializable(nameof(GpsProjectionLine), GpsProjectionLine);
            return ret;
        }

        /// <summary>
        /// Reads the keys that Serialize writes. The tagline azimuth, discharge method, heading
        /// source and GPS projection line are given explicit fallbacks, while salinity, both
        /// overrides and the two reference enums are read with none.
        /// </summary>
        public SystemConfiguration(PropertyBag propertyBag) : this(propertyBag.GetValueWithUnits(nameof(TaglineAzimuth), MeasurementTypes.Angle, 0),
            propertyBag.GetValueWithUnits(nameof(Salinity), MeasurementTypes.Salinity),
            propertyBag.GetValueWithUnits(nameof(TemperatureOverride), MeasurementTypes.Temperature),
            propertyBag.GetValueWithUnits(nameof(SoundSpeedOverride), MeasurementTypes.Speed),
            propertyBag.GetEnum<DepthReference>(nameof(DepthReference)),
            propertyBag.GetEnum<TrackReference>(nameof(TrackReference)),
            propertyBag.GetEnum<DischargeMethod>(nameof(DischargeMethod), DischargeMethod.MidSection),
            propertyBag.GetEnum<HeadingSource>(nameof(HeadingSource), HeadingSource.InternalCompass),
            propertyBag.GetSerializable(nameof(GpsProjectionLine), GpsProjectionLine.Deserialize, GpsProjectionLine.Blank))
        {
        }


        /// <summary>
        /// Has the Func&lt;PropertyBag, T&gt; shape that readers such as GetSerializable take.
        /// </summary>
        public static SystemConfiguration Deserialize(PropertyBag propertyBag)
        {
            return new SystemConfiguration(propertyBag);
        }

        public SystemConfiguration CloneWithChanges(double? taglineAzimuth = null, double? salinity = null, double? temperatureOverride = null,
            double? soundSpeedOverride = null, DepthReference? depthReference = null, TrackReference? trackReference = null,
            DischargeMethod? stationaryDischargeMethod = null, HeadingSource? headingSource = null, GpsProjectionLine gpsProjectionLine = null)
        {
            // Each null argument keeps the current value, so nothing can be cleared through this
            // method, though passing double.NaN still sets an override to NaN. The
            // stationaryDischargeMethod argument sets DischargeMethod.
            return new SystemConfiguration(taglineAzimuth ?? TaglineAzimuth, salinity ?? Salinity, temperatureOverride ?? TemperatureOverride,
                soundSpeedOverride ?? SoundSpeedOverride, depthReference ?? DepthReference, trackReference ?? TrackReference,
                stationaryDischargeMethod ?? DischargeMethod, headingSource ?? HeadingSource, gpsProjectionLine ?? GpsProjectionLine);
        }
    }

    public static class VelocityCoefficientMethodExtensions
    {
        public static string Translate(this VelocityCoefficientMethod enumValue)
        {
            switch (enumValue)
            {
                case VelocityCoefficientMethod.Manual:
                    return Lang.Stationary_Enums_VelocityCoefficientMethod_Manual;
                case VelocityCoefficientMethod.Chezys:
                    return Lang.Stationary_Enums_VelocityCoefficientMethod_Chezys;
                // Values without their own string fall back to the default translation.
                default:
                    return GlobalUtilities.DefaultTranslate(enumValue);
            }
        }
    }
    
    

    public static class VelocityMethodExtensions
    {
        public static string Translate(this VelocityMethod enumValue)
        {
            switch (enumValue)
            {
                case VelocityMethod.AzimuthOrEnu:
                    return Lang.Stationary_Enums_VelocityMethod_AzimuthOrEnu;
                case VelocityMethod.FixedOrXyz:
                    return Lang.Stationary_Enums_VelocityMethod_FixedOrXyz;
                case VelocityMethod.Magnitude:
                    return Lang.Stationary_Enums_VelocityMethod_Magnitude;
                // Values without their own string fall back to the default translation.
                default:
                    return GlobalUtilities.DefaultTranslate(enumValue);
            }
        }

    }
}
