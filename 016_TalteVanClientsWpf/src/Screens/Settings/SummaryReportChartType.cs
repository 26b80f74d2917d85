/*
 * Four summary report chart choices; None is 0, the default.
 */
namespace TalteVan.Clients.Wpf.Screens.Settings
{
    public enum SummaryReportChartType
    {
        None,
        TimeSeries,
        Transect,
        TimeSeriesTransect,
    }
}
