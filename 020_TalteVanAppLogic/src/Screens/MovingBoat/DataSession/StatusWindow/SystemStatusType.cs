/*
 * Fault and Ok values for Rs (0, 1) and Sp5 (2, 3).
 */
namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.StatusWindow
{
    public enum SystemStatusType
    {
        RsFault,
        RsOk,
        Sp5Fault,
        Sp5Ok
    }
}
