/*
 * Twelve naming choices valued 0 to 11, combining site name or station number with date, time or
 * measurement number; SiteName is 0.
 */
namespace TalteVan.AppLogic.Tools
{
    public enum FileNamingConvention
    {
        SiteName,
        SiteNameDate,
        SiteNameDateTime,
        DateSiteName,
        DateTimeSiteName,
        StationNumber,
        StationNumberDate,
        StationNumberDateTime,
        DateStationNumber,
        DateTimeStationNumber,
        StationNumberMeasurementNumber,
        StationNumberMeasurementNumberDate,
    }
}
