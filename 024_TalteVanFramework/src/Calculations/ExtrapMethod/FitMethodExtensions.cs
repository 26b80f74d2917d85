using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.Framework.Calculations.ExtrapMethod
{
    /// <summary>
    /// This class defines the extension methods for the <see cref="FitMethod"/> enumeration.
    /// </summary>
    public static class FitMethodExtensions
    {
        /// <summary>
        /// Provides the translated description of this enum value.
        /// </summary>
        /// <param name="enumValue">The enum value to retrieve the description for</param>
        /// <returns>The translated description. If no match is found, the name.</returns>
        public static string Translate(this FitMethod enumValue)
        {
            // Only Manual and Automatic have dedicated translated strings; any other value,
            // including one cast from an undefined integer, falls through to the default.
            switch (enumValue)
            {
                case FitMethod.Manual:
                    return Lang.Enum_FitMethod_Manual;
                case FitMethod.Automatic:
                    return Lang.Enum_FitMethod_Automatic;
                default:
                    // The fallback lets a new enum member still show its name before a translation
                    // is added.
                    return GlobalUtilities.DefaultTranslate(enumValue);
            }
        }
    }
}
