/*
 * Holds one immutable orientation reading: heading, pitch and roll with their standard deviations,
 * a magnetic error fraction, temperature, raw accelerometer and magnetometer triples, and a
 * magnetic flux value. Serialize writes each field into a new PropertyBag keyed by its property
 * name together with a measurement type. The PropertyBag constructor reads those same keys and
 * types back. Keeping the key names and measurement types identical on both sides is what lets a
 * stored reading load again unchanged.
 */
using TalteVan.Framework.Tools;
using TalteVan.Framework.Tools.SerializationAttributes;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.Framework.Data.RawSample.River
{
    /// <summary>
    /// All eleven properties are get-only and set only by the main constructor.
    /// </summary>
    [Immutable]
    public class CompassData : IPropertyBagSerializable
    {
        /// <summary>
        /// Assigns every argument as given, with no range checks on the angles and no null check on
        /// the two XyzData values.
        /// </summary>
        public CompassData(double heading, double pitch, double roll, double headingStdDev, double pitchStdDev, double rollStdDev, double magneticError, double temperature, XyzData accelerometer, XyzData magnetometer, double magneticFlux)
        {
            Heading = heading;
            Pitch = pitch;
            Roll = roll;
            HeadingStdDev = headingStdDev;
            PitchStdDev = pitchStdDev;
            RollStdDev = rollStdDev;
            MagneticError = magneticError;
            Temperature = temperature;
            Accelerometer = accelerometer;
            Magnetometer = magnetometer;
            MagneticFlux = magneticFlux;
        }

        /// <summary>
        /// Reads the nine scalar values through GetValueWithUnits and the two triples through
        /// GetXyzDataWithUnits with Counts. MagneticFlux is read as MeasurementTypes.Angle, which
        /// matches its "deg" attribute and the type Serialize uses.
        /// </summary>
        public CompassData(PropertyBag propertyBag) 
            : this(
                propertyBag.GetValueWithUnits("Heading", MeasurementTypes.Angle),
                propertyBag.GetValueWithUnits("Pitch", MeasurementTypes.Angle),
                propertyBag.GetValueWithUnits("Roll", MeasurementTypes.Angle),
                propertyBag.GetValueWithUnits("HeadingStdDev", MeasurementTypes.Angle),
                propertyBag.GetValueWithUnits("PitchStdDev", MeasurementTypes.Angle),
                propertyBag.GetValueWithUnits("RollStdDev", MeasurementTypes.Angle),
                propertyBag.GetValueWithUnits("MagneticError", MeasurementTypes.Fraction),
                propertyBag.GetValueWithUnits("Temperature", MeasurementTypes.Temperature),
                propertyBag.GetXyzDataWithUnits("Accelerometer", MeasurementTypes.Counts), 
                propertyBag.GetXyzDataWithUnits("Magnetometer", MeasurementTypes.Counts),
                propertyBag.GetValueWithUnits("MagneticFlux", MeasurementTypes.Angle))
        {
        }

        /// <summary>
        /// The six orientation values and their spreads share Angle with the "deg" label, both in
        /// the attribute and in the bag calls.
        /// </summary>
        [PropertyBagSerialization("deg")] public double Heading { get; }
        [PropertyBagSerialization("deg")] public double Pitch { get; }
        [PropertyBagSerialization("deg")] public double Roll { get; }
        [PropertyBagSerialization("deg")] public double HeadingStdDev { get; }
        [PropertyBagSerialization("deg")] public double PitchStdDev { get; }
        [PropertyBagSerialization("deg")] public double RollStdDev { get; }
        /// <summary>
        /// Stored as a Fraction, so its unit label is empty.
        /// </summary>
        [PropertyBagSerialization("")] public double MagneticError { get; }
        /// <summary>
        /// Temperature uses MeasurementTypes.Temperature with the "C" label.
        /// </summary>
        [PropertyBagSerialization("C")] public double Temperature { get; }
        /// <summary>
        /// Accelerometer and Magnetometer are whole XyzData triples labelled in counts, not split
        /// into separate scalar keys.
        /// </summary>
        [PropertyBagSerialization("cnts")] public XyzData Accelerometer { get; }
        [PropertyBagSerialization("cnts")] public XyzData Magnetometer { get; }
        [PropertyBagSerialization("deg")] public double MagneticFlux { get; }

        /// <summary>
        /// Writes the same eleven keys the PropertyBag constructor reads. Any rename or change of
        /// measurement type must be made on both sides.
        /// </summary>
        public PropertyBag Serialize()
        {
            var propertyBag = new PropertyBag();

            propertyBag.SetValueWithUnits("Heading", MeasurementTypes.Angle, Heading);
            propertyBag.SetValueWithUnits("Pitch", MeasurementTypes.Angle, Pitch);
            propertyBag.SetValueWithUnits("Roll", MeasurementTypes.Angle, Roll);
            propertyBag.SetValueWithUnits("HeadingStdDev", MeasurementTypes.Angle, HeadingStdDev);
            propertyBag.SetValueWithUnits("PitchStdDev", MeasurementTypes.Angle, PitchStdDev);
            propertyBag.SetValueWithUnits("RollStdDev", MeasurementTypes.Angle, RollStdDev);
            propertyBag.SetValueWithUnits("MagneticError", MeasurementTypes.Fraction, MagneticError);
            propertyBag.SetValueWithUnits("Temperature", MeasurementTypes.Temperature, Temperature);
            // The XyzData triples go through SetXyzDataWithUnits, the pair of the
            // GetXyzDataWithUnits reads.
            propertyBag.SetXyzDataWithUnits("Accelerometer", MeasurementTypes.Counts, Accelerometer);
            propertyBag.SetXyzDataWithUnits("Magnetometer", MeasurementTypes.Counts, Magnetometer);
            propertyBag.SetValueWithUnits("MagneticFlux", MeasurementTypes.Angle, MagneticFlux);

            return propertyBag;
        }

        /// <summary>
        /// Static factory that forwards to the PropertyBag constructor.
        /// </summary>
        public static CompassData Deserialize(PropertyBag propertyBag)
        {
            return new CompassData(propertyBag);
        }
    }
}
