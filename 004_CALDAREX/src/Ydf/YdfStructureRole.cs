/*
 * Role of a structure relative to the master sample: burst or external sub-sample before or after
 * it, or plain sub-sample.
 */
namespace CALDAREX.Ydf
{
    public enum YdfStructureRole
    {
        Master = 0,
        BurstBeforeMaster = 1,
        BurstAfterMaster = 2,
        SubSample = 3,
        ExternalSubSampleBeforeMaster = 4,
        ExternalSubSampleAfterMaster = 5,
    }
}
