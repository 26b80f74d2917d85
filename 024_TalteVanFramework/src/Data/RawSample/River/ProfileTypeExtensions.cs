/*
 * Gives ProfileType a localized display string and converts two outside encodings into
 * ProfileType. An int code from FromRiverSurveyorProfileType can yield only Other, IC, HD or BB.
 * An SP5Resolver.PingType can yield Invalid, BB, PC, IC, PCBB or Other. Any input without a case
 * becomes ProfileType.Other.
 */
using TalteVan.Globals;

#pragma warning disable 1591

namespace TalteVan.Framework.Data.RawSample.River
{
    public static class ProfileTypeExtensions
    {
        /// <summary>
        /// Returns a resource string for each of the eight named members. Other values fall through
        /// to DefaultTranslate.
        /// </summary>
        public static string Translate(this ProfileType enumValue)
        {
            switch (enumValue)
            {
                case ProfileType.Other:
                    return Localization.Lang.Enum_ProfileType_Other;
                case ProfileType.IC:
                    return Localization.Lang.Enum_ProfileType_IC;
                case ProfileType.HD:
                    return Localization.Lang.Enum_ProfileType_HD;
                case ProfileType.PC:
                    return Localization.Lang.Enum_ProfileType_PC;
                case ProfileType.BB:
                    return Localization.Lang.Enum_ProfileType_BB;
                case ProfileType.PCBB:
                    return Localization.Lang.Enum_ProfileType_PCBB;
                case ProfileType.Automatic:
                    return Localization.Lang.Enum_ProfileType_Automatic;
                case ProfileType.Invalid:
                    return Localization.Lang.Enum_ProfileType_Invalid;
                default:
                    // Reached only by values outside the eight cases, such as an int cast to
                    // ProfileType that matches no member.
                    return enumValue.DefaultTranslate();
            }

        }
        /// <summary>
        /// Example: 3 gives BB rather than PC, while 4 or -1 give Other. PC, PCBB, Automatic and
        /// Invalid are never produced here.
        /// </summary>
        public static ProfileType FromRiverSurveyorProfileType(int rsProfileType)
        {
            switch (rsProfileType)
            {
                // Code 0 and every unknown code both map to Other, so the result cannot tell them
                // apart.
                case 0:
                    return ProfileType.Other;
                case 1:
                    return ProfileType.IC;
                case 2:
                    return ProfileType.HD;
                case 3:
                    return ProfileType.BB;
                default:
                    return ProfileType.Other;
            }
        }

        /// <summary>
        /// Maps by name except where no case exists. HD and Automatic are never produced, and
        /// unlisted resolver values become Other.
        /// </summary>
        public static ProfileType FromResolverPingType(SP5Resolver.PingType resolverPingType)
        {
            switch (resolverPingType)
            {
                case SP5Resolver.PingType.Invalid:
                    return ProfileType.Invalid;
                case SP5Resolver.PingType.BB:
                    return ProfileType.BB;
                case SP5Resolver.PingType.PC:
                    return ProfileType.PC;
                case SP5Resolver.PingType.IC:
                    return ProfileType.IC;
                case SP5Resolver.PingType.PCBB:
                    return ProfileType.PCBB;
                default:
                    // An unmapped resolver value becomes Other rather than Invalid, so only an
                    // explicit SP5Resolver.PingType.Invalid yields Invalid.
                    return ProfileType.Other;
            }
        }
    }
}
