/*
 * Maps the stationary DischargeMethod enum in three directions: to a localized display string,
 * from a raw unsigned value read from a file, and to the calculation layer's
 * StationaryDischargeMethod. Only MidSection and MeanSection are handled explicitly. Translation
 * falls back to a generic helper for other values, while both conversions throw for them.
 */
namespace TalteVan.Framework.Data.Stationary
{
    #region    Using Directives

    using System;
    using Calculations;
    using StationaryDischargeMethod = TalteVan.Framework.Calculations.StationaryDischargeMethod;
    using Globals;
    using Localization;

    #endregion

    public static class DischargeMethodExtensions
    {
        public static string Translate(this DischargeMethod enumValue)
        {
            switch (enumValue)
            {
                case DischargeMethod.MidSection:
                    return Lang.Enum_Stationary_DischargeMethod_MidSection;

                case DischargeMethod.MeanSection:
                    return Lang.Enum_Stationary_DischargeMethod_MeanSection;

                default:
                    return GlobalUtilities.DefaultTranslate(enumValue);
            }
        }


        /// <summary>
        /// A raw value of 0 gives MidSection and 1 gives MeanSection. Any other number, such as 2,
        /// throws NotImplementedException rather than falling back to a default.
        /// </summary>
        public static DischargeMethod FromStaFile(uint value)
        {
            switch (value)
            {
                case 0:
                    return DischargeMethod.MidSection;
                case 1:
                    return DischargeMethod.MeanSection;
                default:
                    throw new NotImplementedException();
            }
        }


        /// <summary>
        /// The alias in the using directives ties StationaryDischargeMethod to the Calculations
        /// namespace, and each member maps to its same-named member there.
        /// </summary>
        public static StationaryDischargeMethod ToCalculationsDischargeMethod(this DischargeMethod enumValue)
        {
            switch (enumValue)
            {
                case DischargeMethod.MidSection:
                    return StationaryDischargeMethod.MidSection;
                case DischargeMethod.MeanSection:
                    return StationaryDischargeMethod.MeanSection;

                default:
                    throw new NotImplementedException();
            }
        }
    }
}
