/*
 * Holds one immutable set of moving-boat measurement settings: transducer geometry, water
 * properties, heading and GPS corrections, plus enum choices for coordinate system, depth, track
 * and heading sources and a nested moving-bed correction. Serialize writes every value into a
 * PropertyBag, and the PropertyBag constructor (wrapped by the static Deserialize) reads them back
 * under the same keys and measurement types. Because nothing can be mutated, callers derive
 * variants with CloneWithChanges, which funnels through the primary constructor, and can start
 * from the shared Blank instance.
 */
using TalteVan.Framework.Data;
using TalteVan.Framework.Tools;
using TalteVan.Framework.Tools.SerializationAttributes;
using TalteVan.Globals.Persistence;
using TalteVan.Units.MeasurementTypeImplementations;
using TalteVan.Globals.Tools;

namespace TalteVan.Framework.Data.MovingBoat
{


    /// <summary>
    /// All properties are get-only and assigned once in the primary constructor, so a changed
    /// configuration has to be a new instance built by a constructor or by CloneWithChanges.
    /// </summary>
    [Immutable]
    public class SystemConfiguration : IPropertyBagSerializable
    {
        /// <summary>
        /// Every other way of creating an instance (the PropertyBag constructor, CloneWithChanges
        /// and Blank) ends here. Arguments are stored exactly as passed, with no range checks, unit
        /// conversion or null check on movingBedCorrection.
        /// </summary>
        public SystemConfiguration(
            double transducerDepth,
            double screeningDistance,
            double salinity,
            double temperatureOverride,
            double soundSpeedOverride,
            double magneticDeclination,
            double gpsOffsetX,
            double gpsOffsetY,
            double gpsCompassHeadingAlignment,
            double internalCompassHeadingCorrection,
            CoordinateSystem coordinateSystem,
            DepthReference depthReference,
            TrackReference trackReference,
            HeadingSource headingSource,
            MovingBedCorrection movingBedCorrection)
        {
            TransducerDepth = transducerDepth;
            ScreeningDistance = screeningDistance;
            Salinity = salinity;
            TemperatureOverride = temperatureOverride;
            SoundSpeedOverride = soundSpeedOverride;
            MagneticDeclination = magneticDeclination;
            GpsOffsetX = gpsOffsetX;
            GpsOffsetY = gpsOffsetY;
            GpsCompassHeadingAlignment = gpsCompassHeadingAlignment;
            InternalCompassHeadingCorrection = internalCompassHeadingCorrection;
            CoordinateSystem = coordinateSystem;
            DepthReference = depthReference;
            TrackReference = trackReference;
            HeadingSource = headingSource;
            MovingBedCorrection = movingBedCorrection;
        }

        /// <summary>
        /// The transducer distance from the draft (+x = closer to surface)
        /// 
        /// In m
        /// </summary>
        [PropertyBagSerialization("m")]
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public double TransducerDepth { get; }

        /// <summary>
        /// The screening distance of the transducers
        /// 
        /// In m
        /// </summary>
        [PropertyBagSerialization("m")]
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public double ScreeningDistance { get; }

        /// <summary>
        /// The Water Salinity
        /// 
        /// In PSS-78
        /// </summary>
        [PropertyBagSerialization("PSS-78")]
        public double Salinity { get; }

        /// <summary>
        /// A true water temperature supplied by the user
        /// 
        /// In C (Temperature Celsius)
        /// </summary>
        [PropertyBagSerialization("C")]
        public double TemperatureOverride { get; }

        /// <summary>
        /// The speed of sound in the deployment water
        /// 
        /// In m/s
        /// </summary>
        [PropertyBagSerialization("m/s")]
        public double SoundSpeedOverride { get; }

        /// <summary>
        /// The magnetic declination, in degrees
        /// </summary>
        [PropertyBagSerialization("deg")]
        public double MagneticDeclination { get; }

        /// <summary>
        /// The offset between the GPS reading location and the ADCP (+x = GPS is closer to bow/front of boat)
        /// 
        /// In m
        /// </summary>
        [PropertyBagSerialization("m")]
        public double GpsOffsetX { get; }

        /// <summary>
        /// The offset between the GPS reading location and the ADCP (+y = GPS is closer to starboard/right side of boat)
        /// 
        /// In m
        /// </summary>
        [PropertyBagSerialization("m")]
        public double GpsOffsetY { get; }

        /// <summary>
        /// In deg - 0 to 360 degrees - CW from north is posiitive
        /// </summary>
        [PropertyBagSerialization("deg")]
        public double GpsCompassHeadingAlignment { get; }

        /// <summary>
        /// In deg - 0 to 360 degrees - CW from north is positive
        /// </summary>
        [PropertyBagSerialization("deg")]
        public double InternalCompassHeadingCorrection { get; }

        /// <summary>
        /// These enum properties carry no unit attribute; Serialize writes them with SetEnum, and
        /// the PropertyBag constructor reads them with GetEnum.
        /// </summary>
        public CoordinateSystem CoordinateSystem { get; }

        public DepthReference DepthReference { get; }

        public TrackReference TrackReference { get; }

        public HeadingSource HeadingSource { get; }

        public MovingBedCorrection MovingBedCorrection { get; }

        /// <summary>
        /// Each entry is keyed by the property's own name. The ten numeric values are tagged with a
        /// measurement type (length, salinity, temperature, speed or angle), and the nested
        /// moving-bed correction is written as its own serializable object. The keys and
        /// measurement types here must match those read in the PropertyBag constructor one for one;
        /// renaming either side alone breaks the round trip.
        /// </summary>
        public PropertyBag Serialize() {
            PropertyBag propertyBag = new PropertyBag();
            propertyBag.SetValueWithUnits("TransducerDepth", MeasurementTypes.Length, TransducerDepth);
            propertyBag.SetValueWithUnits("ScreeningDistance", MeasurementTypes.Length, ScreeningDistance);
            propertyBag.SetValueWithUnits("Salinity", MeasurementTypes.Salinity, Salinity);
            propertyBag.SetValueWithUnits("TemperatureOverride", MeasurementTypes.Temperature, TemperatureOverride);
            propertyBag.SetValueWithUnits("SoundSpeedOverride", MeasurementTypes.Speed, SoundSpeedOverride);
            propertyBag.SetValueWithUnits("MagneticDeclination", MeasurementTypes.Angle, MagneticDeclination);
            propertyBag.SetValueWithUnits("GpsOffsetX", MeasurementTypes.Length, GpsOffsetX);
            propertyBag.SetValueWithUnits("GpsOffsetY", MeasurementTypes.Length, GpsOffsetY);
            propertyBag.SetValueWithUnits("GpsCompassHeadingAlignment", MeasurementTypes.Angle, GpsCompassHeadingAlignment);
            propertyBag.SetValueWithUnits("InternalCompassHeadingCorrection", MeasurementTypes.Angle, InternalCompassHeadingCorrection);
            propertyBag.SetEnum("CoordinateSystem", CoordinateSystem);
            propertyBag.SetEnum("DepthReference", DepthReference);
            propertyBag.SetEnum("TrackReference", TrackReference);
            propertyBag.SetEnum("HeadingSource", HeadingSource);
            propertyBag.SetSerializable("MovingBedCorrection", MovingBedCorrection);

            return propertyBag;
        }

        /// <summary>
        /// Reads the bag in the same order as the primary constructor's parameters. The first six
        /// numeric values and the CoordinateSystem, DepthReference and TrackReference enums are
        /// read without a fallback. The two GPS offsets and the two heading angles pass 0 as a
        /// fallback, HeadingSource passes InternalCompass, and MovingBedCorrection passes None
        /// along with MovingBedCorrection.Deserialize to rebuild the nested object.
        /// </summary>
        public SystemConfiguration(PropertyBag propertyBag)
            : this(
                propertyBag.GetValueWithUnits("TransducerDepth", MeasurementTypes.Length),
                propertyBag.GetValueWithUnits("ScreeningDistance", MeasurementTypes.Length),
                propertyBag.GetValueWithUnits("Salinity", MeasurementTypes.Salinity),
                propertyBag.GetValueWithUnits("TemperatureOverride", MeasurementTypes.Temperature),
                propertyBag.GetValueWithUnits("SoundSpeedOverride", MeasurementTypes.Speed),
                propertyBag.GetValueWithUnits("MagneticDeclination", MeasurementTypes.Angle),
                propertyBag.GetValueWithUnits("GpsOffsetX", MeasurementTypes.Length, 0),
                propertyBag.GetValueWithUnits("GpsOffsetY", MeasurementTypes.Length, 0),
                propertyBag.GetValueWithUnits("GpsCompassHeadingAlignment", MeasurementTypes.Angle, 0),
                propertyBag.GetValueWithUnits("InternalCompassHeadingCorrection", MeasurementTypes.Angle, 0),
                propertyBag.GetEnum<CoordinateSystem>("CoordinateSystem"),
                propertyBag.GetEnum<DepthReference>("DepthReference"),
                propertyBag.GetEnum<TrackReference>("TrackReference"),
                propertyBag.GetEnum("HeadingSource", HeadingSource.InternalCompass),
                propertyBag.GetSerializable("MovingBedCorrection", MovingBedCorrection.Deserialize, MovingBedCorrection.None)
                ) {
        }

        /// <summary>
        /// Static factory with the same shape as MovingBedCorrection.Deserialize, so it can be
        /// handed over as a method group wherever a PropertyBag-to-object delegate is expected.
        /// </summary>
        public static SystemConfiguration Deserialize(PropertyBag propertyBag) {
            return new SystemConfiguration(propertyBag);
        }

        /// <summary>
        /// Each argument left null keeps the current value, and any non-null argument replaces it.
        /// For example, CloneWithChanges(salinity: 35, headingSource:
        /// HeadingSource.InternalCompass) returns a copy whose Salinity is 35 and whose
        /// HeadingSource is InternalCompass, with the other thirteen values taken from this
        /// instance. Because null means "keep", this method cannot set a value to null, including
        /// MovingBedCorrection.
        /// </summary>
        public SystemConfiguration CloneWithChanges(
            double? transducerDepth = null,
            double? screeningDistance = null,
            double? salinity = null,
            double? temperatureOverride = null,
            double? soundSpeedOverride = null,
            double? magneticDeclination = null,
            double? gpsOffsetX = null,
            double? gpsOffsetY = null,
            double? gpsCompassHeadingAlignment = null,
            double? internalCompassHeadingCorrection = null,
            CoordinateSystem? coordinateSystem = null,
            DepthReference? depthReference = null,
            TrackReference? trackReference = null,
            HeadingSource? headingSource = null,
            MovingBedCorrection movingBedCorrection = null) {
            // Arguments are passed positionally in the primary constructor's parameter order.
            // Adding or reordering a parameter there requires the same change here, or values
            // silently land in the wrong property.
            return new SystemConfiguration(
                transducerDepth ?? TransducerDepth,
                screeningDistance ?? ScreeningDistance,
                salinity ?? Salinity,
                temperatureOverride ?? TemperatureOverride,
                soundSpeedOverride ?? SoundSpeedOverride,
                magneticDeclination ?? MagneticDeclination,
                gpsOffsetX ?? GpsOffsetX,
                gpsOffsetY ?? GpsOffsetY,
                gpsCompassHeadingAlignment ?? GpsCompassHeadingAlignment,
                internalCompassHeadingCorrection ?? InternalCompassHeadingCorrection,
                coordinateSystem ?? CoordinateSystem,
                depthReference ?? DepthReference,
                trackReference ?? TrackReference,
                headingSource ?? HeadingSource,
                movingBedCorrection ?? MovingBedCorrection);
        }

        /// <summary>
        /// Starting configuration with zero geometry, salinity, declination, GPS offsets and
        /// heading angles. The temperature and sound-speed overrides are NaN rather than 0, so code
        /// testing whether an override has been set must use double.IsNaN, since NaN compares
        /// unequal even to itself. The enum defaults are Enu, VerticalBeam, BottomTrack and
        /// InternalCompass, and the moving-bed correction is None.
        /// </summary>
        public static readonly SystemConfiguration Blank = new SystemConfiguration(
            0, 0, 0,
            double.NaN, double.NaN, 0, 
            0, 0, 0, 0, 
            CoordinateSystem.Enu, DepthReference.VerticalBeam, TrackReference.BottomTrack, HeadingSource.InternalCompass, 
            MovingBedCorrection.None);
    }
}
