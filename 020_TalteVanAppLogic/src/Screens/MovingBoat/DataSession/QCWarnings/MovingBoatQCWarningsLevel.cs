/*
 * Three severity levels valued 0 to 2; None is the default.
 */
namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.QCWarnings
{
    public enum MovingBoatQCWarningsLevel
    {
        None,
        Warning,
        Error
    }
}
