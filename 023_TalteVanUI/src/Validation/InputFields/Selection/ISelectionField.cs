/*
 * Input field that also exposes its choices as a read-only string list.
 */
using System.Collections.ObjectModel;

namespace TalteVan.UI.Validation.InputFields.Selection
{
  public interface ISelectionField : IInputField
  {
    ReadOnlyCollection<string> Items { get; }
  }
}
