/*
 * Five statistic kinds valued 0 to 4; None is the default.
 */
namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.SessionSummary
{
    public enum MovingBoatSessionSummaryStatisticsType
    {
        None,
        Mean,
        StdDev,
        Cov,
        Totals
    }
}
