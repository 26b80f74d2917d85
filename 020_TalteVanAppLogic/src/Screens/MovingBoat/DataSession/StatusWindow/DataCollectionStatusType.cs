/*
 * Seven states: Running0 to Running5 take values 0 to 5, and Waiting is 6.
 */
namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.StatusWindow
{
    public enum DataCollectionStatusType
    {
        Running0,
        Running1,
        Running2,
        Running3,
        Running4,
        Running5,
        Waiting
    }
}
