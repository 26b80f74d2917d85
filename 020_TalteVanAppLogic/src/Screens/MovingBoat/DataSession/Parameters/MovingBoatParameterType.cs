/*
 * Three parameter kinds, valued 0 to 2 in declaration order.
 */
namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.Parameters
{
    public enum MovingBoatParameterType
    {
        TimeSeries,
        Profile,
        Text
    }
}
