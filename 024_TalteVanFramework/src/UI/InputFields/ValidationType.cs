/*
 * Tells results for single input fields apart from results for whole screens.
 */
namespace TalteVan.Framework.UI.InputFields
{
    public enum ValidationType
    {
        Field,
        Context
    }
}
