/*
 * Four modes for the data file properties view: a new file from defaults or from a template, or
 * editing a file or a template.
 */
using TalteVan.UI.Mvvm;
using TalteVan.UI.Validation;
using TalteVan.Framework.Data;
using TalteVan.UI.FormsX;
using TalteVan.UI.Core;

namespace TalteVan.UI.Views.DataCollectionConfiguration.DataFileProperties
{
    public enum DataFilePropertiesViewMode
    {
        NewFileFromDefaults,
        NewFileFromTemplate,
        EditFile,
        EditTemplate,
    }
}
