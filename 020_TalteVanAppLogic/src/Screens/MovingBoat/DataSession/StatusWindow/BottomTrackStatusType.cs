/*
 * Four bottom-track states valued 0 to 3; NotAvailable is the default.
 */
namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.StatusWindow
{
    public enum BottomTrackStatusType
    {
        NotAvailable,
        Invalid,
        Valid,
        ValidDepthOnly
    }
}
