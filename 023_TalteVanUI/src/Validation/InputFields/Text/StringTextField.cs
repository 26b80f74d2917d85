/*
 * Validates free text. It trims the input, then checks in order: required, minimum length, maximum
 * length, an optional set of allowed characters, and line breaks when Enter is not allowed. The
 * first failed check sets the message and a null value. A valid value is the trimmed text, which
 * the base class writes back to the box.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalteVan.UI.Validation.InputFields.Text
{
    using TalteVan.Localization;

    public class StringTextField : TextFieldBase<string>
    {
        public StringTextField(
            string label,
            bool allowEnter = false)
            : this(label, 0, allowEnter)
        {
        }

        public StringTextField(
            string label,
            int minLength,
            bool allowEnter = false)
            : this(label, minLength, int.MaxValue, allowEnter, null)
        {
        }

        public StringTextField(
            string label,
            int minLength,
            int maxLength,
            bool allowEnter = false,
            IEnumerable<char> allowedCharacters = null)
            : base(label)
        {
            MinLength = minLength;
            MaxLength = maxLength;
            AllowEnter = allowEnter;
            // ToArray copies the characters into a read-only collection, so later changes to the
            // passed sequence do not affect validation.
            AllowedCharacters = allowedCharacters == null ? null : new System.Collections.ObjectModel.ReadOnlyCollection<char>(allowedCharacters.ToArray());

            // Multi-line fields ask for all capitals and single-line fields for sentence case.
            TextCapitalization = AllowEnter ? TextCapitalization.AllCharacters : TextCapitalization.Sentences;
        }

        public int MinLength { get; private set; }

        public int MaxLength { get; private set; }

        public System.Collections.ObjectModel.ReadOnlyCollection<char> AllowedCharacters { get; private set; }

        public bool AllowEnter { get; private set; }

        public TextCapitalization TextCapitalization { get; set; }

        protected override string FormatValue(string value)
        {
            return value;
        }

        protected override void ValidateText(
            string text,
            out string value,
            out string errorMessage)
        {
            // Null text counts as empty. Trimming happens before every check, so "  ab  " is
            // checked as "ab", with length 2.
            value = (text ?? "").Trim();
            errorMessage = null;
            // Empty text with MinLength above 0 gives the required message instead of the length
            // message. With MinLength 0, empty text is valid.
            if (value == "" && MinLength > 0)
            {
                errorMessage = Lang.HH_Validation_FieldIsRequired;
            }
            else if (value.Length < MinLength)
            {
                // The limit is appended in invariant digits, so MinLength 3 adds "3" after the
                // localized message.
                errorMessage = Lang.HH_Validation_MinLength + MinLength.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
            }
            else if (value.Length > MaxLength)
            {
                errorMessage = Lang.HH_Validation_MaxLength + MaxLength.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
            }
            else if (AllowedCharacters != null && value.Any(c => !AllowedCharacters.Contains(c)))
            {
                errorMessage = Lang.HH_Validation_InvalidValue;
            }
            else if (!AllowEnter && value.Any(c => c == '\n' || c == '\r'))
            {
                // Trim has already removed leading and trailing line breaks, so only inner ones
                // fail here.
                errorMessage = Lang.HH_Validation_InvalidValue;
            }

            if (errorMessage != null)
            {
                value = null;
            }
        }
    }
}
