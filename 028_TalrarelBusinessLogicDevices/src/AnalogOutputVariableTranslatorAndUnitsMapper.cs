using Talrarel.Framework.Units;

namespace Talrarel.BusinessLogic.Devices
{
    /// <summary>
    /// An enum used for mapping AnalogOutputVariable to translations and related info.
    /// </summary>
    public static class AnalogOutputVariableTranslatorAndUnitsMapper
    {
        /// <summary>
        /// Translates the analog output variable enum to its displayed string value.
        /// </summary>
        /// <param name="enumValue">The enum value to translate.</param>
        /// <returns>The translation of the enum value.</returns>
        public static string Translate(this AnalogOutputVariable enumValue)
        {
            // Unmapped values fall back to the enum member name.
            switch (enumValue)
            {
                case AnalogOutputVariable.NoOutput:
                    return Globals.Localization.Lang.Enum_AnalogOutputVariable_NoData;

                case AnalogOutputVariable.Flow:
                    return Globals.Localization.Lang.Parameter_Flow;

                case AnalogOutputVariable.Stage:
                    return Globals.Localization.Lang.Parameter_Stage;

                case AnalogOutputVariable.MeanVelocity:
                    return Globals.Localization.Lang.Parameter_Meanvelocity;

                case AnalogOutputVariable.VolumeTotal:
                    return Globals.Localization.Lang.Parameter_Volume;

                case AnalogOutputVariable.Depth:
                    return Globals.Localization.Lang.Parameter_Depth;

                case AnalogOutputVariable.Temperature:
                    return Globals.Localization.Lang.Parameter_Temperature;

                case AnalogOutputVariable.SystemStatus:
                    return Globals.Localization.Lang.Parameter_SystemStatus;

                default:
                    return enumValue.ToString();
            }
        }

        /// <summary>
        /// Gets the unit of measurement associated with the analog output variable.
        /// </summary>
        /// <param name="enumValue">The analog output variable.</param>
        /// <param name="units">The current units configuration.</param>
        /// <returns>The units of measurement to use for the analog output variable.</returns>
        public static IUnitOfMeasurement GetUnitOfMeasurement(this AnalogOutputVariable enumValue, UnitsConfiguration units)
        {
            // Stage and Depth share depth units, and NoOutput has no unit, so callers must handle
            // null.
            switch (enumValue)
            {
                case AnalogOutputVariable.NoOutput:
                    return null;

                case AnalogOutputVariable.Flow:
                    return units.FlowUnits;

                case AnalogOutputVariable.VolumeTotal:
                    return units.VolumeUnits;

                case AnalogOutputVariable.Stage:
                case AnalogOutputVariable.Depth:
                    return units.DepthUnits;

                case AnalogOutputVariable.Temperature:
                    return units.TemperatureUnits;

                case AnalogOutputVariable.MeanVelocity:
                    return units.VelocityUnits;

                case AnalogOutputVariable.SystemStatus:
                    // System status has no user-selectable unit and always uses its measurement
                    // type's base unit.
                    return SystemStatusMeasurementType.Instance.BaseUnit;

                // Unlike Translate, an unmapped variable throws here, so every new enum member
                // must be added to this switch.
                default:
                    throw new System.NotImplementedException();
            }
        }
    }
}
