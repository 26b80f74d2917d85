/*
 * Two states, Pcm1 as 0 and Pcm2 as 1; Pcm1 is the default.
 */
namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.StatusWindow
{
    public enum PcmStatusType
    {
        Pcm1,
        Pcm2
    }
}
