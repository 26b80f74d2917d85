/*
 * Defines seven follow-up operations valued 0 to 6 in declaration order; None, being 0, is the
 * enum's default value.
 */
namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.CommandProcessor
{
    public enum GoToNextStepPostCommandOperation
    {
        None,
        ShowPleaseWaitForInstrumentToStartSampling,
        ShowNoSamplesCollectedError,
        ShowStartEdgeDialog,
        ShowEndEdgeDialog,
        ShowApplyLoopDialog,
        ShowApplySmbaDialog,
    }
}
