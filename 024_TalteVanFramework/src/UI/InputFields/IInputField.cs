/*
 * Non-generic view of an input field, so screens can show, enable, validate and clear any field
 * without knowing its value type.
 */
using System.ComponentModel;

namespace TalteVan.Framework.UI.InputFields
{
    public interface IInputField : INotifyPropertyChanged
    {
        bool IsVisible { get; set; }

        bool IsEnabled { get; set; }

        ValidationResult LastValidation { get; }

        bool Validate();

        void ClearValidation();
    }
}
