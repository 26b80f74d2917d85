/*
 * Maps each DownloadConflictResolution value to its localized label for display.
 */
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.UI.Views.Device.DownloadOptions
{
    public static class DownloadConflictResolutionExtensions
    {
        public static string Translate(this DownloadConflictResolution enumValue)
        {
            switch (enumValue)
            {
                case DownloadConflictResolution.KeepBoth:
                    return Lang.SS_Enums_DownloadConflictResolution_KeepBoth;
                case DownloadConflictResolution.Skip:
                    return Lang.SS_Enums_DownloadConflictResolution_Skip;
                case DownloadConflictResolution.Overwrite:
                    return Lang.SS_Enums_DownloadConflictResolution_Overwrite;
                // A value outside the three named cases, such as an integer cast to the enum,
                // falls back to GlobalUtilities.DefaultTranslate and still yields text.
                default:
                    return GlobalUtilities.DefaultTranslate(enumValue);
            }
        }
    }
}
