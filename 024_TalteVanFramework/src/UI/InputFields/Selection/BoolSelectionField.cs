/*
 * A two-item selection field for a bool. The true item comes first, so a new field starts on
 * trueLabel and SelectedNativeValue returns true.
 */
using TalteVan.Localization;

namespace TalteVan.Framework.UI.InputFields.Selection
{
    public sealed class BoolSelectionField : SelectionField<bool>
    {
        public BoolSelectionField(string label, string trueLabel, string falseLabel, bool preferListSelector = false) :
            base(label, new SelectionFieldItem<bool>[] { new SelectionFieldItem<bool>(true, trueLabel), new SelectionFieldItem<bool>(false, falseLabel) })
        {
            TrueLabel = trueLabel;
            FalseLabel = falseLabel;
            PreferListSelector = preferListSelector;
        }

        public string TrueLabel { get; }
        public string FalseLabel { get; }
        public bool PreferListSelector { get; }
    }
}
