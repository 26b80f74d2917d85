/*
 * Gives the localized Yes, No or Unknown text for IsSubsectionStatus, and falls back to
 * DefaultTranslate for any other value.
 */
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.Framework.Data
{
	public static class IsSubsectionStatusExtensions
	{
		public static string Translate(this IsSubsectionStatus enumValue)
		{
			switch (enumValue)
			{
				case IsSubsectionStatus.Yes:
					return Lang.Common_Yes;

				case IsSubsectionStatus.No:
					return Lang.Common_No;

				case IsSubsectionStatus.Unknown:
					return Lang.Common_Unknown;

				default:
					return ((System.Enum)enumValue).DefaultTranslate();
			}
		}
	}
}
