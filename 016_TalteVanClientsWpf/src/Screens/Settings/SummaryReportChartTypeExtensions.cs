/*
 * Maps a SummaryReportChartType value to localized display text. None, TimeSeries, Transect and
 * TimeSeriesTransect each have their own Lang string, and any other value leaves the switch and
 * falls back to DefaultTranslate on the value cast to Enum.
 */
using System;
using TalteVan.Globals;
using TalteVan.Localization;


namespace TalteVan.Clients.Wpf.Screens.Settings
{
    public static class SummaryReportChartTypeExtensions
    {
        public static string Translate(this SummaryReportChartType enumValue)
        {
            switch (enumValue)
            {
                case SummaryReportChartType.None: return Lang.Enum_SummaryReportChartType_None;
                case SummaryReportChartType.TimeSeries: return Lang.Enum_SummaryReportChartType_TimeSeries;
                case SummaryReportChartType.Transect: return Lang.Enum_SummaryReportChartType_Transect;
                case SummaryReportChartType.TimeSeriesTransect: return Lang.Enum_SummaryReportChartType_TimeSeries_Transect;
            }

            return ((Enum)enumValue).DefaultTranslate();
        }
    }
}
