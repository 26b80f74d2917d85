using TalteVan.Globals;
using TalteVan.UI.FormsX;
using TalteVan.Framework.Device;

namespace TalteVan.UI.Views.Utilities.SystemClock
{
    //This class could be inside the ChangeSystemClockView, but it is much more convenient to have the validations in separate class
    public static class ChangeSystemClockValidation
    {
        /// <summary>
        /// Date entry is bounded by the global acceptable current-date limits.
        /// </summary>
        public static TalteVan.UI.Validation.DateValidation Date =
            new TalteVan.UI.Validation.DateValidation(Localization.Lang.HH_Utilities_ChangeSystemClock_LocalDate, false,
                                       GlobalConstants.MinAcceptableCurrentDate, GlobalConstants.MaxAcceptableCurrentDate);
        public static TalteVan.UI.Validation.TimeValidation Time =
            new TalteVan.UI.Validation.TimeValidation(Localization.Lang.HH_Utilities_ChangeSystemClock_LocalTime + " (" + Localization.Lang.HH_Other_UsePeriodForColumn + ")", false);
    }
}
