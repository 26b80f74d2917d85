using TalteVan.UI.Appearance;

namespace TalteVan.UI.Tools
{
    /// <summary>
    /// How data files are grouped into folders.
    /// </summary>
    public enum DataFoldersOrganization
    {
        SiteName,
        SiteNumber,
        Month
    }

    /// <summary>
    /// The kind of container whose control positions are stepped through.
    /// </summary>
    public enum ControlPositionIncrementerType
    {
        View,
        ScrollBox,
        Menu
    }

    /// <summary>
    /// Defines the file naming conventions that can be used for application data files.
    /// </summary>
    public enum FileNamingConvention
    {
        /// <summary>
        /// Names files using station name.
        /// </summary>
        SiteName, 
        /// <summary>
        /// Names files using station name and date.
        /// </summary>
        SiteNameDate, 
        /// <summary>
        /// Names files using station name, date and time.
        /// </summary>
        SiteNameDateTime, 
        /// <summary>
        /// Names files using date and station name.
        /// </summary>
        DateSiteName, 
        /// <summary>
        /// Names files using date, time and station name.
        /// </summary>
        DateTimeSiteName,
        /// <summary>
        /// Names files using station number.
        /// </summary>
        SiteNumber, 
        /// <summary>
        /// Names files using station number and date.
        /// </summary>
        SiteNumberDate, 
        /// <summary>
        /// Names files using station number, date and time.
        /// </summary>
        SiteNumberDateTime, 
        /// <summary>
        /// Names files using date and station number.
        /// </summary>
        DateSiteNumber, 
        /// <summary>
        /// Names files using date, time and station number.
        /// </summary>
        DateTimeSiteNumber,
    }
}
