/*
 * Layers control abilities: visibility, then focus with keypad input and a CanReleaseFocus check,
 * then an IValidation with error display. IContainsEditable separately remembers original values
 * and reports whether they have changed.
 */
using TalteVan.Framework.Device;
using TalteVan.UI.Validation;

namespace TalteVan.UI.FormsX
{
    public interface IControl
    {
        bool IsVisible { get; set; }
    }

    public interface IFocusableControl : IControl
    {
        bool IsFocused{ get; set; }
        bool CanReleaseFocus { get; }

        void HandleKeypadKey(KeypadKey key, KeypadKeyState state);
    }

    public interface ICanDisplayError : IFocusableControl
    {
        IValidation Validation { get; }

        void ShowError(string message);
    }

    public interface IContainsEditable
    {
        void RememberOriginalValues();
        bool CheckOriginalValuesChanged();
    }
}
