/*
 * Maps a DataCollectionMode to a localized display string: Discharge and General return their own
 * Lang resource, and any other value falls back to DefaultTranslate.
 */
namespace TalteVan.Framework.Configuration
{
    using Localization;
    using Globals;
    using System;

    public static class DataCollectionModeExtensions
    {
        public static String Translate(this DataCollectionMode enumValue)
        {
            switch (enumValue)
            {
                case DataCollectionMode.Discharge:
                    return Lang.SS_Enums_DataCollectionMode_Discharge;

                case DataCollectionMode.General:
                    return Lang.SS_Enums_DataCollectionMode_General;

                default:
                    return enumValue.DefaultTranslate();
            }
        }
    }
}
