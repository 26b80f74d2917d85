/*
 * Maps each ExportPackaging value to its localized display text as an extension method, so callers
 * can write value.Translate(); any value without a case falls back to the enum member's name.
 */
using Talrarel.Globals.Localization;

namespace Talrarel.Ctd.Dialogs.Export
{
    public static class ExportPackagingTranslator
    {
        public static string Translate(this ExportPackaging enumValue)
        {
            switch (enumValue)
            {
                case ExportPackaging.SingleFile:
                    return Lang.Common_SingleFile;
                case ExportPackaging.ZipFile:
                    return Lang.Dialogs_Export_ExportPackaging_ZipFile;
                case ExportPackaging.Folder:
                    return Lang.Dialogs_Export_ExportPackaging_Folder;
            }

            return enumValue.ToString();
        }
    }
}
