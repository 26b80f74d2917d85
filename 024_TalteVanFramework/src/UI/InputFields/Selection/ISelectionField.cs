using System.Collections.ObjectModel;
using System.ComponentModel;

namespace TalteVan.Framework.UI.InputFields.Selection {
    /// <summary>
    /// Interface for input fields that select from a dropdown menu of items;
    /// select a value in the menu to set the corresponding text.
    /// </summary>
    public interface ISelectionField : IInputField, INotifyPropertyChanged {

        /// <summary>
        /// Returns a collection of strings that are available to select from.
        /// </summary>
        ReadOnlyCollection<string> Items { get; }

    }
}
