/*
 * Maps each beeper usage setting to its localized display text. Any value without a dedicated
 * string falls back to the shared default translation, so new enum values still display.
 */
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.Framework
{
    public static class BeeperUsageExtensions
    {
        public static string Translate(this BeeperUsage enumValue)
        {
            switch (enumValue)
            {
                case BeeperUsage.Never: return Lang.HH_BeeperUsage_Never;
                case BeeperUsage.MajorEvents: return Lang.HH_BeeperUsage_MajorEvents;
                case BeeperUsage.Always: return Lang.HH_BeeperUsage_Always;
                default: return GlobalUtilities.DefaultTranslate(enumValue);
            }
        }
    }
}
