/*
 * Extension method that turns each chart axis synchronization value into its localized label. It
 * falls back to the member's name.
 */
using Talrarel.Globals.Localization;

namespace Talrarel.Ctd.UserControls.Charts
{
	public static class ChartsAxisSynchronizationTypeTranslator
	{
		public static string Translate(this ChartsAxisSynchronizationType enumValue)
		{
			switch (enumValue)
			{
				case ChartsAxisSynchronizationType.None:
					return Lang.Dialogs_Settings_Charts_AxisSynchronization_None;
				case ChartsAxisSynchronizationType.CommonAxisOnly:
					return Lang.Dialogs_Settings_Charts_AxisSynchronization_CommonAxisOnly;
				// Any value without a mapped label shows its raw name instead of failing.
				default:
					return enumValue.ToString();
			}
		}
	}
}
