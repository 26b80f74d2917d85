/*
 * Builds the site information editor by copying each of the eight stored site values into its
 * matching field. The screen therefore opens showing what is saved.
 */
using TalteVan.Localization;

namespace TalteVan.AppLogic.Screens.Shared.DataEditing.SiteInformation
{
    public partial class SiteInformationScreenModel
    {
        /// <summary>Fields are seeded from the site information, so an untouched screen validates back to it.</summary>
        public SiteInformationScreenModel(Framework.Data.SiteInformation siteInformation) : base(Lang.Common_SiteInformation)
        {
            // Each field gets its value through SetNativeValue, one field per SiteInformation
            // member.
            SiteName.SetNativeValue(siteInformation.SiteName);
            StationNumber.SetNativeValue(siteInformation.StationNumber);
            Location.SetNativeValue(siteInformation.Location);
            Operator.SetNativeValue(siteInformation.Operator);
            Vessel.SetNativeValue(siteInformation.Vessel);
            MeasurementNumber.SetNativeValue(siteInformation.MeasurementNumber);
            GaugeHeightInformation.SetNativeValue(siteInformation.GaugeHeightInformation);
            Comments.SetNativeValue(siteInformation.Comments);
        }
    }
}
