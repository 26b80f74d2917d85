/*
 * Five ways to group data folders, valued 0 to 4; SiteName is the default.
 */
namespace TalteVan.AppLogic.Tools
{
    public enum DataFoldersOrganization
    {
        SiteName,
        StationNumber,
        YearAndMonth,
        StationNumberMeasurementNumber,
        StationNumberMeasurementNumberDate,
    }
}
