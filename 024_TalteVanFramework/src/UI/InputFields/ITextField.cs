/*
 * An input field that also exposes its raw, unparsed text.
 */
namespace TalteVan.Framework.UI.InputFields
{
    public interface ITextField : IInputField
    {
        string Text { get; }
    }
}
