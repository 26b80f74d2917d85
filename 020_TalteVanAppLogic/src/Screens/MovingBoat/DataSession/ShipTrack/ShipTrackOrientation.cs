/*
 * Five orientations valued 0 to 4; North, being 0, is the default.
 */
namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.ShipTrack
{
    public enum ShipTrackOrientation
    {
        North,
        East,
        South,
        West,
        SurveyDirection,
    }
}
