/*
 * Holds the settings used only in Discharge mode and round-trips them through a PropertyBag. These
 * settings are the equation, uncertainty and reference choices, four fractional thresholds, the
 * nested velocity-method flags, a six-tenths depth and the preferred under-ice method. The bag
 * constructor reads the same keys Serialize writes, and passes defaults for three of them: the
 * caution threshold, the depth and the under-ice method. The under-ice method goes through
 * EnsurePreferredUnderIceMethodCorrect on load, on save and on clone, so those paths only produce
 * FiveTenths or SixTenths. The public setter does not apply that check.
 */
namespace TalteVan.Framework.Configuration
{
    using Framework.Common;
    using Framework.Data;
    using Globals;
    using Globals.Persistence;
    using Localization;
    using TalteVan.Units;
    using TalteVan.Units.MeasurementTypeImplementations;

    /// <summary>
    /// Encapsulates the measurement configuration data, specific to the Discharge measurement mode.
    /// </summary>
    public class DischargeConfiguration : IPropertyBagSerializable
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the DischargeConfiguration class with default values.
        /// </summary>
        public DischargeConfiguration()
        {
            DischargeEquation = DischargeEquation.MidSection;
            DischargeUncertainty = DischargeUncertainty.Ive;
            DischargeReference = DischargeReference.Rated;
            // The default caution threshold of 0.05 is half the default warning threshold of 0.1.
            // This is the same ratio the bag constructor uses when the caution key is absent.
            MaxStationDischargeForCaution = 0.05;
            MaxStationDischargeForWarning = 0.1;
            MaxDepthChangeForWarning = 0.5;
            MaxSpacingChangeForWarning = 1;
            VelocityMethods = new VelocityMethodsConfiguration();
            // The value 1.5 is taken as feet and converted to the length base unit, so the stored
            // number is in base units, not feet.
            SixTenthsMethodDepth = LengthMeasurementType.FootUnit.ConvertToBaseUnit(1.5);
            PreferredUnderIceMethod = VelocityMethod.SixTenths;
        }

        /// <summary>
        /// Initializes a new instance of the DischargeConfiguration class from the defined property bag.
        /// </summary>
        /// <param name="propertyBag"></param>
        public DischargeConfiguration(PropertyBag propertyBag)
        {
            DischargeEquation = propertyBag.GetEnum<DischargeEquation>("DischargeEquation");
            DischargeUncertainty = propertyBag.GetEnum<DischargeUncertainty>("DischargeUncertainty");
            DischargeReference = propertyBag.GetEnum<DischargeReference>("DischargeReference");
            MaxStationDischargeForWarning = propertyBag.GetValueWithUnits("MaxStationDischargeForWarning", Measurements.FractionPercent);
            // The warning threshold must be read first, because the default passed here is
            // computed from it. For example, a stored warning of 0.1 with no caution key gives
            // 0.05. Reading this line before the warning line would use the property's initial
            // value of 0 instead.
            MaxStationDischargeForCaution = propertyBag.GetValueWithUnits("MaxStationDischargeForCaution", Measurements.FractionPercent, MaxStationDischargeForWarning / 2.0);
            MaxDepthChangeForWarning = propertyBag.GetValueWithUnits("MaxDepthChangeForWarning", Measurements.FractionPercent);
            MaxSpacingChangeForWarning = propertyBag.GetValueWithUnits("MaxSpacingChangeForWarning", Measurements.FractionPercent);
            VelocityMethods = new VelocityMethodsConfiguration(propertyBag.GetPropertyBag("VelocityMethods"));
            // The 0.5 passed here is a raw base-unit number. It differs from the 1.5-foot
            // conversion that the parameterless constructor uses.
            SixTenthsMethodDepth = propertyBag.GetValueWithUnits("SixTenthsMethodDepth", Measurements.Depth, 0.5);
            // The stored method, or SixTenths if none is given, is clamped so that anything other
            // than FiveTenths or SixTenths loads as SixTenths.
            PreferredUnderIceMethod = EnsurePreferredUnderIceMethodCorrect(propertyBag.GetEnum("PreferredUnderIceMethod", VelocityMethod.SixTenths));
        }


        #endregion

        #region Properties

        public DischargeEquation DischargeEquation { get; set; }

        public DischargeUncertainty DischargeUncertainty { get; set; }

        public DischargeReference DischargeReference { get; set; }

        public double MaxStationDischargeForCaution { get; set; }

        public double MaxStationDischargeForWarning { get; set; }

        public double MaxDepthChangeForWarning { get; set; }

        public double MaxSpacingChangeForWarning { get; set; }

        public VelocityMethodsConfiguration VelocityMethods { get; private set; }

        public double SixTenthsMethodDepth { get; set; }

        public VelocityMethod PreferredUnderIceMethod { get; set; }

        #endregion

        #region Serialization

        public PropertyBag Serialize()
        {
            PropertyBag pb = new PropertyBag();
            pb.SetEnum("DischargeEquation", DischargeEquation);
            pb.SetEnum("DischargeUncertainty", DischargeUncertainty);
            pb.SetEnum("DischargeReference", DischargeReference);
            pb.SetValueWithUnits("MaxStationDischargeForCaution", Measurements.FractionPercent, MaxStationDischargeForCaution);
            pb.SetValueWithUnits("MaxStationDischargeForWarning", Measurements.FractionPercent, MaxStationDischargeForWarning);
            pb.SetValueWithUnits("MaxDepthChangeForWarning", Measurements.FractionPercent, MaxDepthChangeForWarning);
            pb.SetValueWithUnits("MaxSpacingChangeForWarning", Measurements.FractionPercent, MaxSpacingChangeForWarning);
            pb.SetSerializable("VelocityMethods", VelocityMethods);
            pb.SetValueWithUnits("SixTenthsMethodDepth", Measurements.Depth, SixTenthsMethodDepth);
            // Any other method assigned through the setter is saved as SixTenths, so a round trip
            // can change the property's value.
            pb.SetEnum("PreferredUnderIceMethod", EnsurePreferredUnderIceMethodCorrect(PreferredUnderIceMethod));
            return pb;
        }

        public DischargeConfiguration Clone()
        {
            // Clone starts from the default constructor and overwrites every property.
            // VelocityMethods is cloned so that the copy does not share its flags with the
            // original.
            return new DischargeConfiguration()
            {
                DischargeEquation = this.DischargeEquation,
                DischargeUncertainty = this.DischargeUncertainty,
                DischargeReference = this.DischargeReference,
                MaxStationDischargeForCaution = MaxStationDischargeForCaution,
                MaxStationDischargeForWarning = MaxStationDischargeForWarning,
                MaxDepthChangeForWarning = MaxDepthChangeForWarning,
                MaxSpacingChangeForWarning = MaxSpacingChangeForWarning,
                VelocityMethods = VelocityMethods.Clone(),
                SixTenthsMethodDepth = SixTenthsMethodDepth,
                PreferredUnderIceMethod = EnsurePreferredUnderIceMethodCorrect(PreferredUnderIceMethod),
            };
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Ensures that the preferred under-ice method is either five-tenths or six-tenths.
        /// If an invalid value is attempted, the PreferredUnderIceMethod will be set to six-tenths and returned.
        /// </summary>
        /// <param name="velocityMethod"></param>
        /// <returns></returns>
        private static VelocityMethod EnsurePreferredUnderIceMethodCorrect(VelocityMethod velocityMethod)
        {
            // The method is static and only returns a value; each caller assigns the result
            // itself. FiveTenths and SixTenths pass through unchanged, and any other
            // VelocityMethod becomes SixTenths.
            return (velocityMethod == VelocityMethod.FiveTenths || velocityMethod == VelocityMethod.SixTenths)
                ? velocityMethod
                : VelocityMethod.SixTenths;
        }

        #endregion
    }
}
