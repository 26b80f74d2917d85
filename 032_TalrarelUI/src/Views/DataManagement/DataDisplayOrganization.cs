namespace Talrarel.UI.Views.DataManagement
{
    /// <summary>
    /// How the data management folder tree groups the data files.
    /// </summary>
    public enum DataDisplayOrganization
    {
        ByFileName,
        BySiteName,
        BySerialNumber
    }
}
