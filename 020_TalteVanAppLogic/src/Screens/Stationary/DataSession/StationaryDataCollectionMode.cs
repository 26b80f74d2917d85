/*
 * Three modes valued 0 to 2; NotSampling is the default value.
 */
namespace TalteVan.AppLogic.Screens.Stationary.DataSession
{
    public enum StationaryDataCollectionMode
    {
        NotSampling,
        PreviewSampling,
        DataCollectionSampling,
    }
}
