using System;

namespace Talrarel.BusinessLogic.Devices
{
    /// <summary>
    /// An enum used for mapping translations to status.
    /// </summary>
    public static class SmartPageStatusTranslator
    {
        /// <summary>
        /// Translates the smart page status enum to its displayed string value.
        /// </summary>
        /// <param name="enumValue">The enum value to translate.</param>
        /// <param name="throwExceptionIfUnknown">True to throw an exception when value has no mapping; false otherwise.</param>
        /// <returns>The translation of the enum value.</returns>
        internal static string Translate(this SmartPageStatus enumValue, bool throwExceptionIfUnknown)
        {
            // With throwExceptionIfUnknown true, a missing case throws;
            // SmartPageStatusHelper.HasTranslation relies on that to detect unmapped codes.
            switch (enumValue)
            {
                case SmartPageStatus.CommonNotSet:
                    return Globals.Localization.Lang.Enum_SmartPageStatus_Notspecified;

                case SmartPageStatus.SystemInfoRecorderUnder5Percent:
                    return Globals.Localization.Lang.Enum_SmartPageStatus_Recorderfreespaceunder5;

                case SmartPageStatus.StandardSettingsFileNameNotSpecified:
                    return Globals.Localization.Lang.Enum_SmartPageStatus_Filenamenotspecified;

                case SmartPageStatus.FlowSettingsMeanVelocityParametersInvalid:
                    return Globals.Localization.Lang.Enum_SmartPageStatus_Indexvelocitycoefficients;

                case SmartPageStatus.ChannelSettingsInvalidChannelDefinition:
                    return Globals.Localization.Lang.Enum_SmartPageStatus_Invalidchannelconfiguration;

                // These two codes use validation-error strings rather than the status strings used
                // by the other cases.
                case SmartPageStatus.FlowSettingsMeanVelocityEquationTypeNotValid:
                    return Globals.Localization.Lang.ValidationError_IncorrectMeanVelocityEquationTypeForChannelType;

                case SmartPageStatus.FlowIntervalDurationSettingsNotValid:
                    return Globals.Localization.Lang.ValidationError_IncorrectIntervalDurationSettings;

                case SmartPageStatus.CommonSettingsNotVerified:
                    return Globals.Localization.Lang.Enum_SmartPageStatus_verifycurrentsettings;

                case SmartPageStatus.SystemInfoRecorderUnder10Percent:
                    return Globals.Localization.Lang.Enum_SmartPageStatus_Recorderfreespaceunder10;

                case SmartPageStatus.StandardSettingsSiteNameNotSpecified:
                    return Globals.Localization.Lang.Enum_SmartPageStatus_Sitenamenotspecified;

                case SmartPageStatus.CommonOk:
                    return Globals.Localization.Lang.Enum_SmartPageStatus_sectionOK;

                default:
                    // The throwing path is used as a probe, so every translatable value needs its
                    // own case here or it will be reported as untranslated.
                    if (throwExceptionIfUnknown)
                    {
                        throw new NotImplementedException();
                    }

                    // The numeric code is appended so unmapped statuses stay identifiable, e.g.
                    // code 150 shows the unknown-code text followed by " (150)".
                    return Globals.Localization.Lang.Enum_SmartPageStatus_Unknownerrorcode + " (" + (byte)enumValue + ")";
            }
        }

        /// <summary>
        /// Translates the smart page status enum to its displayed string value.
        /// </summary>
        /// <param name="enumValue">The enum value to translate.</param>
        /// <returns>The translation of the enum value.</returns>
        public static string Translate(this SmartPageStatus enumValue)
        {
            // The public overload never throws for unknown values.
            return Translate(enumValue, false);
        }
    }
}
