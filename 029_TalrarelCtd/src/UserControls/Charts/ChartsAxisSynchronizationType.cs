/*
 * Chart axis synchronization modes: none, or the common axis only.
 */
namespace Talrarel.Ctd.UserControls.Charts
{
    public enum ChartsAxisSynchronizationType
    {
        None,
        CommonAxisOnly
    }
}
