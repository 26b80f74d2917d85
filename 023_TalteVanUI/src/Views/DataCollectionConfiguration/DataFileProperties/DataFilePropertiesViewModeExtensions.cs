/*
 * Groups the two new-file view modes so callers can test for either creation path with one call.
 */
namespace TalteVan.UI.Views.DataCollectionConfiguration.DataFileProperties
{
    public static class DataFilePropertiesViewModeExtensions
    {
        public static bool IsNewFile(this DataFilePropertiesViewMode value)
        {
            return value == DataFilePropertiesViewMode.NewFileFromDefaults || value == DataFilePropertiesViewMode.NewFileFromTemplate;
        }
    }
}
