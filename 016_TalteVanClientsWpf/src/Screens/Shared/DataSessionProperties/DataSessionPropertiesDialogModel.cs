/*
 * Exposes a data session's stored properties to the properties dialog and adds display forms: a
 * short application name, a time zone name for the collection offset, and nullable dates that hide
 * placeholder values. Every derived value is recomputed from Properties on each read.
 */
using TalteVan.AppLogic.Screens.Shared.DataSession;
using TalteVan.Framework;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Localization;
using TalteVan.Units;
using System;

namespace TalteVan.Clients.Wpf.Screens.Shared.DataSessionProperties
{
    public class DataSessionPropertiesDialogModel : ScreenModelBase
    {
        public DataSessionPropertiesDialogModel(IDataSessionModel dataSession) : base(Lang.DataSessionProperties_Title)
        {
            DataSession = dataSession;
            Properties = DataSession.RawSession.Properties;
        }

        public IDataSessionModel DataSession { get; }

        public TalteVan.Framework.Data.SessionStorage.DataSessionProperties Properties { get; }

        public string ApplicationCreatedWithShort => GetShortApplicationInfo(Properties.ApplicationCreatedWith);

        public string ApplicationLastEditedWithShort => GetShortApplicationInfo(Properties.ApplicationLastEditedWith);

        public string DataCollectionLocalTimeUtcOffset => UnitsUtilities.GetTimeZoneName(Properties.DataCollectionLocalTimeUtcOffset, true);

        public DateTime? CreationTime => Properties.CreationTime <= FrameworkConstants.MinSensibleDate ? null : Properties.CreationTime;

        /// <summary>
        /// Only a completion time exactly equal to MinSensibleDate becomes null here; an earlier
        /// one is still shown, unlike the two dates using &lt;=.
        /// </summary>
        public DateTime? DataCollectionCompletionTime => Properties.DataCollectionCompletionTime == FrameworkConstants.MinSensibleDate ? null : Properties.DataCollectionCompletionTime;

        public DateTime? LastEditTime => Properties.LastEditTime <= FrameworkConstants.MinSensibleDate ? null : Properties.LastEditTime;

        private static string GetShortApplicationInfo(string applicationInfo)
        {
            if (string.IsNullOrEmpty(applicationInfo))
                return null;

            int applicationInfoBeforeParenIndex = applicationInfo.IndexOf("(", StringComparison.OrdinalIgnoreCase);
            // With no paren, or a paren at index 0, the text is returned unchanged.
            if (applicationInfoBeforeParenIndex <= 0)
                return applicationInfo;

            // Cuts off the paren and the one character before it, then trims. For "Tool 1.2 (x64)"
            // the paren is at 9, so Substring(0, 8) gives "Tool 1.2". For " (x)" the prefix is
            // empty, so the full text is returned.
            string applicationInfoBeforeParen = applicationInfo.Substring(0, applicationInfoBeforeParenIndex - 1).Trim();
            if(string.IsNullOrEmpty(applicationInfoBeforeParen))
                return applicationInfo;

            return applicationInfoBeforeParen;
        }
    }
}
