using TalteVan.Globals.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalteVan.Framework.UI.InputFields.Selection
{
    /// <summary>
    /// Offers every value of enum T as a choice, each labelled with its translated name.
    /// </summary>
    public sealed class EnumSelectionField<T> : SelectionField<T>
        where T : struct
    {
        public EnumSelectionField(string label, IEnumerable<T> values = null)
            : base(label,
                // Items are added in the order EnumTranslator returns them (or the values are
                // given in), and that order is the order shown. Boxing to object first is needed
                // because a generic T cannot be cast directly to Enum.
                (values ?? EnumTranslator.GetEnumValues<T>()).Select(v => new SelectionFieldItem<T>(v, EnumTranslator.Translate((Enum)(object)v))))
        {
        }
    }
}
