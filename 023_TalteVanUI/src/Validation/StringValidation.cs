/*
 * Validates free text for a form field against a blank rule and a length range, and returns a
 * ValidationResult that carries either the trimmed text or a localized error message. The shorter
 * constructors chain down to the five-argument one. That constructor chooses the text box kind for
 * the base class, plain string or digit-favoring, and checks the length bounds. Blank input is
 * judged before trimming, and the length limits are then checked on the trimmed text.
 */
using System;
using System.Globalization;
using TalteVan.UI.FormsX;
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.UI.Validation
{
    public class StringValidation : Validation<String>
    {
        public StringValidation(string name, bool isBlankAllowed, int maxLength)
            : this(name, isBlankAllowed, 0, maxLength)
        {
        }

        public StringValidation(string name, bool isBlankAllowed, int minLength, int maxLength)
            : this(name, isBlankAllowed, minLength, maxLength, false)
        {
        }

        public StringValidation(string name, bool isBlankAllowed, int minLength, int maxLength, bool favorDigitsOnInput)
            : base(name, null, favorDigitsOnInput ? TextBoxKind.StringFavorDigits : TextBoxKind.String, isBlankAllowed, "")
        {
            // Rejects a negative minimum or a minimum above the maximum. Equal bounds are allowed
            // and require that exact length.
            if (minLength < 0 || minLength > maxLength) { throw new ArgumentException(); }

            MinLength = minLength;
            MaxLength = maxLength;
        }

        public int MinLength { get; private set; }
        public int MaxLength { get; private set; }

        public override ValidationResult<string> Validate(string text)
        {
            if (text.StringIsNullOrWhiteSpace())
            {
                return IsBlankAllowed ? new ValidationResult<string>(this, true, true, null, null) : new ValidationResult<string>(this, false, true, null, Lang.HH_Validation_FieldIsRequired);
            }

            // Lengths are measured after trimming, so "  ab " counts as 2 characters, and the
            // trimmed text is what the success result carries.
            text = text.Trim();

            // The minimum is checked first, so text that breaks both limits reports only the
            // minimum.
            if (text.Length < MinLength)
            {
                return new ValidationResult<string>(this, false, false, null, Lang.HH_Validation_MinLength + ": " + MinLength.ToString(NumberFormatInfo.CurrentInfo));
            }

            if (text.Length > MaxLength)
            {
                return new ValidationResult<string>(this, false, false, null, Lang.HH_Validation_MaxLength + ": " + MaxLength.ToString(NumberFormatInfo.CurrentInfo));
            }

            return new ValidationResult<string>(this, true, false, text, null);
        }
    }
}
