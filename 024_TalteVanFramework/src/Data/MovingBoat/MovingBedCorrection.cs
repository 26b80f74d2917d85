namespace TalteVan.Framework.Data.MovingBoat
{
    using TalteVan.Framework.Tools;
    using TalteVan.Globals;
    using TalteVan.Globals.Persistence;
    using TalteVan.Globals.Tools;
    using TalteVan.Units.MeasurementTypeImplementations;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// Represents a moving-bed correction.
    /// </summary>
    [Immutable]
    public class MovingBedCorrection : IPropertyBagSerializable
    {
        /// <summary>
        /// Creates a new instance of the <see cref="MovingBedCorrection"/> class.
        /// </summary>
        /// <param name="correctionType">Type of correction.</param>
        /// <param name="movingBedVelocity">Moving bed velocity (m/s).</param>
        /// <param name="nearBedVelocity">Near bed velocity (m/s).</param>
        /// <param name="sourceMeasurementIds">Measurement IDs of the moving-bed tests used to make correction.</param>
        public MovingBedCorrection(
            MovingBedCorrectionType correctionType,
            double movingBedVelocity,
            double nearBedVelocity,
            IEnumerable<string> sourceMeasurementIds)
        {
            this.CorrectionType = correctionType;
            this.MovingBedVelocity = movingBedVelocity;
            this.NearBedVelocity = nearBedVelocity;
            // The ids are copied into an array, so later changes to the caller's sequence do not
            // affect this object; a null sequence throws.
            this.SourceMeasurementIds = new ReadOnlyCollection<string>(sourceMeasurementIds.ToArray());
        }

        /// <summary>
        /// Gets the type of correction.
        /// </summary>
        public MovingBedCorrectionType CorrectionType { get; }

        /// <summary>
        /// Gets the moving bed velocity (m/s).
        /// </summary>
        public double MovingBedVelocity { get; }

        /// <summary>
        /// Gets the near bed velocity (m/s).
        /// </summary>
        public double NearBedVelocity { get; }

        /// <summary>
        /// Measurement IDs of the moving-bed tests used to make correction.
        /// </summary>
        public ReadOnlyCollection<string> SourceMeasurementIds { get; }

        /// <summary>
        /// Gets the property bag.
        /// </summary>
        /// <returns>Returns a property bag containing the object's state information.</returns>
        public PropertyBag Serialize()
        {
            var propertyBag = new PropertyBag();

            propertyBag.SetEnum(nameof(this.CorrectionType), this.CorrectionType);
            propertyBag.SetValueWithUnits(nameof(this.MovingBedVelocity), MeasurementTypes.Speed, this.MovingBedVelocity);
            propertyBag.SetValueWithUnits(nameof(this.NearBedVelocity), MeasurementTypes.Speed, this.NearBedVelocity);
            // The ids are written as a plain string array, and their order is kept.
            propertyBag.SetStringArray(nameof(this.SourceMeasurementIds), this.SourceMeasurementIds.ToArray());

            return propertyBag;
        }

        /// <summary>
        /// Gets an instance of the class from a property bag.
        /// </summary>
        /// <param name="propertyBag">Property bag that contains the object's state information.</param>
        public MovingBedCorrection(PropertyBag propertyBag)
            : this(
            propertyBag.GetEnum<MovingBedCorrectionType>(nameof(MovingBedCorrection.CorrectionType)),
            propertyBag.GetValueWithUnits(nameof(MovingBedCorrection.MovingBedVelocity), MeasurementTypes.Speed),
            propertyBag.GetValueWithUnits(nameof(MovingBedCorrection.NearBedVelocity), MeasurementTypes.Speed),
            propertyBag.GetStringArray(nameof(MovingBedCorrection.SourceMeasurementIds)))
        {
        }

        /// <summary>
        /// Gets an instance of the class from a property bag.
        /// </summary>
        /// <param name="propertyBag">Property bag that contains the object's state information.</param>
        public static MovingBedCorrection Deserialize(PropertyBag propertyBag)
        {
            return new MovingBedCorrection(propertyBag);
        }
        /// <summary>
        /// None uses NaN velocities and no source ids to say that no correction applies; it is a
        /// mutable static field shared by every setup made from a River Surveyor file.
        /// </summary>
        public static MovingBedCorrection None = new MovingBedCorrection(MovingBedCorrectionType.None, double.NaN, double.NaN, new string[0]);
    }

    /// <summary>
    /// Moving bed correction types.
    /// </summary>
    public static class MovingBedCorrectionTypeExtensions
    {
        /// <summary>
        /// Gets the friendly name.
        /// </summary>
        public static string Translate(this MovingBedCorrectionType enumValue)
        {
            switch (enumValue)
            {
                case MovingBedCorrectionType.None:
                    return Localization.Lang.Enums_MovingBedCorrectionType_None;

                case MovingBedCorrectionType.Loop:
                    return Localization.Lang.Enums_MovingBedCorrectionType_Loop;

                case MovingBedCorrectionType.Smba:
                    return Localization.Lang.Enums_MovingBedCorrectionType_Smba;

                default:
                    return GlobalUtilities.DefaultTranslate(enumValue);
            }
        }
    }
}
