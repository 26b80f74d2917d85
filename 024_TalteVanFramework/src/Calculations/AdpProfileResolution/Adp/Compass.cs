/*
 * Holds one immutable compass reading: heading, pitch and roll as angles, a magnetic magnitude,
 * and raw accelerometer and magnetometer vectors as nested XyzData. It converts to and from a
 * PropertyBag under matching keys. The two vectors are written as nested serializable bags and
 * read back through XyzData.Deserialize. UndefinedValue supplies an instance whose numbers are all
 * NaN.
 */
using TalteVan.Framework.Data;
using TalteVan.Framework.Tools;
using TalteVan.Framework.Tools.SerializationAttributes;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Units;

namespace TalteVan.Framework.Calculations.AdpProfileResolution.Adp
{
    [Immutable]
    public class Compass : IPropertyBagSerializable
    {
        public Compass(double heading, double pitch, double roll, double magneticMagnitude, XyzData rawAccelerometer, XyzData rawMagnetometer)
        {
            Heading = heading;
            Pitch = pitch;
            Roll = roll;
            MagneticMagnitude = magneticMagnitude;
            RawAccelerometer = rawAccelerometer;
            RawMagnetometer = rawMagnetometer;
        }

        /// <summary>
        /// Heading, pitch and roll are read with the Angle measurement type, whereas
        /// MagneticMagnitude is a plain double with no unit handling.
        /// </summary>
        public Compass(PropertyBag rawData)
            : this(rawData.GetValueWithUnits("Heading", MeasurementTypeImplementations.MeasurementTypes.Angle),
                rawData.GetValueWithUnits("Pitch", MeasurementTypeImplementations.MeasurementTypes.Angle),
                rawData.GetValueWithUnits("Roll", MeasurementTypeImplementations.MeasurementTypes.Angle),
                rawData.GetDouble("MagneticMagnitude"),
                rawData.GetSerializable("RawAccelerometer", XyzData.Deserialize),
                rawData.GetSerializable("RawMagnetometer", XyzData.Deserialize))
        { }

        [PropertyBagSerialization("deg")]
        public double Heading { get; }
        [PropertyBagSerialization("deg")]
        public double Pitch { get; }
        [PropertyBagSerialization("deg")]
        public double Roll { get; }
        public double MagneticMagnitude { get; }
        public XyzData RawAccelerometer { get; }
        public XyzData RawMagnetometer { get; }

        public PropertyBag Serialize()
        {
            var pb = new PropertyBag();

            pb.SetValueWithUnits("Heading", MeasurementTypeImplementations.MeasurementTypes.Angle, Heading);
            pb.SetValueWithUnits("Pitch", MeasurementTypeImplementations.MeasurementTypes.Angle, Pitch);
            pb.SetValueWithUnits("Roll", MeasurementTypeImplementations.MeasurementTypes.Angle, Roll);
            pb.SetDouble("MagneticMagnitude", MagneticMagnitude);
            pb.SetSerializable("RawAccelerometer", RawAccelerometer);
            pb.SetSerializable("RawMagnetometer", RawMagnetometer);

            return pb;
        }

        public static Compass Deserialize(PropertyBag propertyBag)
        {
            return new Compass(propertyBag);
        }

        /// <summary>
        /// Because NaN never equals NaN, test fields of this instance with double.IsNaN, not ==.
        /// The instance is created when the type is initialized, and every reader of this field
        /// gets that same instance.
        /// </summary>
        public static Compass UndefinedValue = new Compass(double.NaN, double.NaN, double.NaN, double.NaN, XyzData.UndefinedValue, XyzData.UndefinedValue);
    }
}
