/*
 * Kinds of text box input: strings, signed or positive numbers, dates and times.
 */
using TalteVan.UI.Tools;
using System;

namespace TalteVan.UI.FormsX
{
    public enum TextBoxKind
    {
        String,
        StringFavorDigits,
        PositiveInteger,
        Integer,
        PositiveDouble,
        Double,
        Date,
        Time
    }
}
