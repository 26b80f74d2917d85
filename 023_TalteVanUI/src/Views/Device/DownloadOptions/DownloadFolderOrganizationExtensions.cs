/*
 * Maps each DownloadFolderOrganization value to its localized label for display.
 */
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.UI.Views.Device.DownloadOptions
{
    public static class DownloadFolderOrganizationExtensions
    {
        public static string Translate(this DownloadFolderOrganization enumValue)
        {
            switch (enumValue)
            {
                case DownloadFolderOrganization.SameAsDevice:
                    return Lang.SS_Enums_DownloadFolderOrganization_SameAsDevice;
                case DownloadFolderOrganization.ByDeviceSerialNumber:
                    return Lang.SS_Enums_DownloadFolderOrganization_ByDeviceSerialNumber;
                case DownloadFolderOrganization.Flat:
                    return Lang.SS_Enums_DownloadFolderOrganization_Flat;
                // Any value other than SameAsDevice, ByDeviceSerialNumber or Flat falls back to
                // GlobalUtilities.DefaultTranslate, so an unnamed value still yields some text.
                default:
                    return GlobalUtilities.DefaultTranslate(enumValue);
            }
        }
    }
}
