/*
 * Maps EdgeMethod values to localized display text and to and from the numeric codes used by
 * calculations, DIS files and River Surveyor files. All three numeric mappings share one code
 * table (0 user estimate, 1 vertical bank, 2 slope). A value written with ToCalculationsType
 * therefore reads back as the same member through FromDisFile or FromRivFile. Unknown numeric
 * values throw instead of falling back.
 */
namespace TalteVan.Framework.Data.MovingBoat
{
    using TalteVan.Globals;
    using TalteVan.Globals.Tools;
    using TalteVan.Localization;
    using System;

    /// <summary>
    /// Edge methods.
    /// </summary>
    public static class EdgeMethodExtensions
    {
        /// <summary>
        /// Gets the friendly name.
        /// </summary>
        public static string Translate(this EdgeMethod enumValue)
        {
            // A value with no case of its own, such as an integer cast to EdgeMethod, falls
            // through to DefaultTranslate instead of throwing.
            switch (enumValue)
            {
                case EdgeMethod.Slope:
                    return Lang.Enum_MovingBoat_EdgeMethod_Slope;

                case EdgeMethod.VerticalBank:
                    return Lang.Enum_MovingBoat_EdgeMethod_VerticalBank;

                case EdgeMethod.UserEstimate:
                    return Lang.Enum_MovingBoat_EdgeMethod_UserEstimate;

                default:
                    return GlobalUtilities.DefaultTranslate(enumValue);
            }
        }

        /// <summary>
        /// Gets the calculations type.
        /// </summary>
        public static ushort ToCalculationsType(this EdgeMethod enumValue)
        {
            // These codes must stay in step with FromDisFile and FromRivFile, or a round trip
            // through a file would change the method.
            switch (enumValue)
            {
                case EdgeMethod.UserEstimate:
                    return 0;

                case EdgeMethod.VerticalBank:
                    return 1;

                case EdgeMethod.Slope:
                    return 2;

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Translates the value saved in a DIS file to a enum.
        /// </summary>
        public static EdgeMethod FromDisFile(uint value)
        {
            // A stored value of 3 or more throws NotImplementedException, which reaches the caller
            // uncaught.
            switch (value)
            {
                case 0:
                    return EdgeMethod.UserEstimate;

                case 1:
                    return EdgeMethod.VerticalBank;

                case 2:
                    return EdgeMethod.Slope;

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Translates the value saved in a River Surveyor file to this enum
        /// </summary>
        public static EdgeMethod FromRivFile(uint value)
        {
            // Same table as FromDisFile; kept separate so the two file formats can diverge without
            // touching each other.
            switch (value)
            {
                case 0:
                    return EdgeMethod.UserEstimate;
                case 1:
                    return EdgeMethod.VerticalBank;
                case 2:
                    return EdgeMethod.Slope;
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
