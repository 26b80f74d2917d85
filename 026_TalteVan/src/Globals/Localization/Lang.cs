/*
 * Holds one localized text as a compile-time constant.
 */
namespace TalteVan.Globals.Localization
{
    public static class Lang
    {
        public const string HH_About_VersionFrom = "from";
    }
}
