using System;
using TalteVan.Globals;
using Lang = TalteVan.Localization.Lang;

namespace TalteVan.Framework
{
    /// <summary>
    /// <see cref="Enum"/> extension methods to translate <see cref="BeeperUsage"/>
    /// </summary>
    public static class BeeperUsageExtensions
    {
        /// <summary>
        /// Translates the BeeperUsage value
        /// </summary>
        /// <param name="enumValue"></param>
        /// <returns></returns>
        public static string Translate(this BeeperUsage enumValue)
        {
            // The three named values map to localized strings. Any other value, including an
            // unnamed number cast to the enum, is passed to GlobalUtilities.DefaultTranslate.
            switch ((BeeperUsage)enumValue)
            {
                case BeeperUsage.Never:
                    return Lang.HH_BeeperUsage_Never;
                case BeeperUsage.MajorEvents:
                    return Lang.HH_BeeperUsage_MajorEvents;
                case BeeperUsage.Always:
                    return Lang.HH_BeeperUsage_Always;
                default:
                    return GlobalUtilities.DefaultTranslate(enumValue);
            }
        }
    }
}
