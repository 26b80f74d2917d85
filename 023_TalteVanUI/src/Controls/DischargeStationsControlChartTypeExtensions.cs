/*
 * Maps each chart type of the discharge stations control to its localized label, and hands any
 * value without a dedicated case to DefaultTranslate.
 */
using TalteVan.Globals;
using Lang = TalteVan.Localization.Lang;


namespace TalteVan.UI.Controls
{
	public static class DischargeStationsControlChartTypeExtensions
	{
		public static string Translate(this DischargeStationsControlChartType enumValue)
		{
			switch (enumValue)
			{
				case DischargeStationsControlChartType.Discharge: return Lang.HH_Enums_DischargeStationsControlChartType_Discharge;
				case DischargeStationsControlChartType.Velocity: return Lang.HH_Enums_DischargeStationsControlChartType_Velocity;
				default: return enumValue.DefaultTranslate();
			}
		}
	}
}
