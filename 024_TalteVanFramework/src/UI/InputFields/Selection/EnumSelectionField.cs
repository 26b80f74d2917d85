using TalteVan.Globals.Tools;
using System;

namespace TalteVan.Framework.UI.InputFields.Selection
{
    /// <summary>
    /// Offers every value of enum T as a choice, each labelled with its translated name.
    /// </summary>
    public sealed class EnumSelectionField<T> : SelectionField<T>
        where T : struct
    {
        public EnumSelectionField(Action<T> valueChanged = null)
            : base(valueChanged)
        {
            // Items are added in the order EnumTranslator returns them, and that order is the
            // order shown.
            foreach (var v in EnumTranslator.GetEnumValues<T>())
            {
                // Boxing to object first is needed because a generic T cannot be cast directly to
                // Enum.
                _items.Add(new SelectionFieldItem<T>(v, EnumTranslator.Translate((Enum)(object)v)));
            }
        }
    }
}
