namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.Chart
{
    /// <summary>
    /// Line charts take time-series parameters; color-map and profile charts take profile parameters.
    /// </summary>
    public enum MovingBoatChartType
    {
        Line,
        ColorMap,
        Profile
    }
}
