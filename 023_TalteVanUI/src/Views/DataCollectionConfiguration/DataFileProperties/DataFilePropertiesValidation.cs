/*
 * Shared validation rules for the data file property fields, each pairing a localized label with
 * StringValidation limits. The site number rule is built with five arguments, the others with
 * three.
 */
using TalteVan.Localization;
using TalteVan.UI.Validation;

namespace TalteVan.UI.Views.DataCollectionConfiguration.DataFileProperties
{
    public static class DataFilePropertiesValidation
    {
        public static StringValidation SiteNumber = new StringValidation(Lang.HH_DataCollection_DataFileProperties_SiteNumber, true, 0, 50, true);
        public static StringValidation SiteName = new StringValidation(Lang.HH_DataCollection_DataFileProperties_SiteName, true, 50);
        public static StringValidation Operator = new StringValidation(Lang.HH_DataCollection_DataFileProperties_Operator, true, 50);
        public static StringValidation Comment = new StringValidation(Lang.SS_Common_Comment, true, 255);
    }
}
