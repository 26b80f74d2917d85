/*
 * An immutable bundle of a rated discharge, a temperature and a quality rating. Serialize writes
 * the two numbers through the unit-aware property bag API, tagged as Flow and Temperature, and
 * writes the rating as an enum. The property-bag constructor reads the same keys back with the
 * same measurement types. To make a change, call CloneWithChanges, which returns a new instance
 * and leaves the original untouched.
 */
namespace TalteVan.Framework.Data.Stationary
{
    #region    Using Directives

    using Globals.Persistence;
    using Globals.Tools;
    using Tools;
    using Tools.SerializationAttributes;
    using Units.MeasurementTypeImplementations;

    #endregion

    [Immutable]
    public class QualityConfiguration : IPropertyBagSerializable
    {
        #region    Static Blank

        /// <summary>
        /// NaN rather than zero marks both numbers as unset, and the rating starts as NotSpecified.
        /// </summary>
        public static readonly QualityConfiguration Blank =
            new QualityConfiguration(double.NaN, double.NaN, MeasurementQualityType.NotSpecified);

        #endregion

        #region    Fields and Properties

        /// <summary>
        /// The attribute carries the unit string for the stored value: cubic metres per second here
        /// and "C" for the temperature below. Serialize pairs each value with the matching
        /// measurement type.
        /// </summary>
        [PropertyBagSerialization("m3/s")]
        public double RatedDischarge { get; }

        [PropertyBagSerialization("C")]
        public double WaterIndependentTemperature { get; }

        public MeasurementQualityType MeasurementQualityType { get; }

        #endregion

        #region    Constructors

        public QualityConfiguration(double ratedDischarge, double waterIndependentTemperature,
            MeasurementQualityType measurementQualityType)
        {
            RatedDischarge = ratedDischarge;
            WaterIndependentTemperature = waterIndependentTemperature;
            MeasurementQualityType = measurementQualityType;
        }

        #endregion

        #region    Public Methods

        #region    IPropertyBagSerializable

        public PropertyBag Serialize()
        {
            var propertyBag = new PropertyBag();
            propertyBag.SetValueWithUnits("RatedDischarge", MeasurementTypes.Flow, RatedDischarge);
            propertyBag.SetValueWithUnits("WaterIndependentTemperature", MeasurementTypes.Temperature,
                WaterIndependentTemperature);
            propertyBag.SetEnum("MeasurementQualityType", MeasurementQualityType);

            return propertyBag;
        }

        #endregion

        #endregion

        #region    Deserialization

        /// <summary>
        /// The keys and measurement types must match those used in Serialize, or a saved
        /// configuration will not read back.
        /// </summary>
        public QualityConfiguration(PropertyBag propertyBag)
            : this(
                propertyBag.GetValueWithUnits("RatedDischarge", MeasurementTypes.Flow),
                propertyBag.GetValueWithUnits("WaterIndependentTemperature", MeasurementTypes.Temperature),
                propertyBag.GetEnum<MeasurementQualityType>("MeasurementQualityType"))
        {
        }


        public static QualityConfiguration Deserialize(PropertyBag propertyBag)
        {
            return new QualityConfiguration(propertyBag);
        }

        #endregion

        #region CloneWithChanges        

        /// <summary>
        /// Each null argument keeps the current value. For example,
        /// CloneWithChanges(ratedDischarge: 12.5) changes only the discharge and copies the
        /// temperature and rating as they are. Because null means "keep", a field cannot be set to
        /// null this way. All three fields are non-nullable, so no such case arises.
        /// </summary>
        public QualityConfiguration CloneWithChanges(double? ratedDischarge = null,
            double? waterIndependentTemperature = null, MeasurementQualityType? measurementQualityType = null)
        {
            double newRatedDischarge = ratedDischarge ?? RatedDischarge;
            double newWaterIndependentTemperature = waterIndependentTemperature ?? WaterIndependentTemperature;
            MeasurementQualityType newMeasurementQualityType = measurementQualityType ?? MeasurementQualityType;
            
            return new QualityConfiguration(newRatedDischarge, newWaterIndependentTemperature, newMeasurementQualityType);
        }

        #endregion
    }
}
