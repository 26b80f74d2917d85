/*
 * Filter choices for the deleted flag: deleted only, not deleted only, or both.
 */
namespace Talrarel.Ctd.Ribbon.Filter
{
    public enum DeletedFlagSetting
    {
        DeletedOnly,
        NotDeletedOnly,
        DeletedAndNotDeleted
    }
}
