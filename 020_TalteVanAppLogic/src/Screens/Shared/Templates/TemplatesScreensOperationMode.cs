/*
 * Two modes; TemplateEditing is 0 and so the default.
 */
namespace TalteVan.AppLogic.Screens.Shared.Templates
{
    public enum TemplatesScreensOperationMode
    {
        TemplateEditing,
        NewDataCollectionTemplateSelection,
    }
}
