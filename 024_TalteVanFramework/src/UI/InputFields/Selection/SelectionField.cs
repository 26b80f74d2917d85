/*
 * A selection input field: a fixed list of value and label pairs, where the selected entry is
 * stored only as the label text. SelectedNativeValue and validation both look that label up in
 * NativeValuesAndLabels, so the value always follows Text. Setting a value writes back the label
 * of its matching item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.Localization;

namespace TalteVan.Framework.UI.InputFields.Selection
{
    public class SelectionField<T> : InputField<T>, ISelectionField
    {
        public SelectionField(string label, IEnumerable<SelectionFieldItem<T>> items) : base(label)
        {
            // The items are copied into an array once, so later changes to the source sequence do
            // not reach the field.
            NativeValuesAndLabels = new System.Collections.ObjectModel.ReadOnlyCollection<SelectionFieldItem<T>>(items.ToArray());
            Items = new System.Collections.ObjectModel.ReadOnlyCollection<string>(NativeValuesAndLabels.Select(itm => itm.Label).ToArray());
            // The field starts on the first label. An empty item sequence makes this index throw,
            // so at least one item is required.
            _text = Items[0];
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<SelectionFieldItem<T>> NativeValuesAndLabels { get; }

        public System.Collections.ObjectModel.ReadOnlyCollection<string> Items { get; }

        private string _text;
        public override string Text
        {
            get => _text;
            set
            {
                // When SetProperty reports a change, old validation results are cleared.
                // SelectedNativeValue listeners are also notified, because that value comes from
                // the text.
                if (SetProperty(ref _text, value, nameof(Text)))
                {
                    ClearValidation();
                    NotifyPropertyChanged(nameof(SelectedNativeValue));
                }
            }
        }

        protected override ValidationResultWithValue<T> ValidateInternal()
        {
            // Lookup is by label, and the first match wins when labels repeat. Text matching no
            // label, or an item whose value is null, fails validation.
            SelectionFieldItem<T> item = NativeValuesAndLabels.FirstOrDefault(itm => itm.Label == _text);
            if (item == null || item.Value == null)
            {
                return new ValidationResultWithValue<T>(ValidationType.Field, false, default(T), Lang.Common_ValidationError_InvalidValue,this);
            }
            else
            {
                return ValidationResultWithValue<T>.NewSuccessFieldValidationWithValue(item.Value);
            }
        }

        public T SelectedNativeValue
        {
            get
            {
                SelectionFieldItem<T> item = NativeValuesAndLabels.FirstOrDefault(itm => itm.Label == _text);
                if (item == null || item.Value == null)
                {
                    // Unlike validation, an unmatched text falls back to the first item's value
                    // instead of failing.
                    return NativeValuesAndLabels.First().Value;
                }
                else
                {
                    return item.Value;
                }
            }
            set
            {
                // Values are matched with Equals, and the first match wins. A value that is not in
                // the list resets the selection to the first label.
                if (NativeValuesAndLabels.Any(itm => itm.Value.Equals(value)))
                {
                    Text = NativeValuesAndLabels.First(itm => itm.Value.Equals(value)).Label;
                }
                else
                {
                    Text = Items.First();
                }
            }
        }
    }
}
