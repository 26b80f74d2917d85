/*
 * Turns text typed into a form field into a typed value or a localized error message.
 * Validation<T> holds the field's display name, its unit-suffixed name, the text box kind and the
 * blank policy, and subclasses implement Validate. IntValidation checks for blank input, then
 * parses with the invariant culture, then checks an inclusive range. Format converts a stored
 * value back to text for display.
 */
using System.Globalization;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.FormsX;

namespace TalteVan.UI.Validation
{
    public abstract class Validation<T> : IValidation
    {
        /// <summary>
        /// The text that will be displayed to the user for this value
        /// </summary>
        public string Name { get; private set; }

        public string NameWithUnit { get; private set; }

        public TextBoxKind TextBoxKind { get; private set; }

        public bool IsBlankAllowed { get; private set; }

        public T BlankValue { get; private set; }

        protected Validation(string name, string unitAbbreviation, TextBoxKind textBoxKind, bool isBlankAllowed, T blankValue)
        {
            Name = name;
            // The unit is appended in parentheses only when it is not blank: name "Depth" with
            // unit "m" gives "Depth (m)", while a null or whitespace unit leaves "Depth".
            NameWithUnit = name + (GlobalUtilities.StringIsNullOrWhiteSpace(unitAbbreviation) ? "" : " (" + unitAbbreviation + ")");
            TextBoxKind = textBoxKind;
            IsBlankAllowed = isBlankAllowed;
            BlankValue = blankValue;
        }

        /// <summary>
        /// Returns null when the text is valid, otherwise the result's error message.
        /// </summary>
        public string ValidateAndProvideErrorMessage(string value)
        {
            var result = Validate(value);
            if (!result.IsValid)
            {
                return result.ErrorMessage;
            }
            return null;
        }

        public abstract ValidationResult<T> Validate(string value);
    }

    public class IntValidation : Validation<int>
    {
        public int MinValue { get; private set; }

        public int MaxValue { get; private set; }

        public int InvalidValue { get; private set; }

        public IntValidation(string name, string unitAbbreviation, int minValue, int maxValue, bool isBlankAllowed)
            : this(name, unitAbbreviation, minValue, maxValue, isBlankAllowed, 0, 0)
        {
        }

        public IntValidation(string name, string unitAbbreviation, int minValue, int maxValue, bool isBlankAllowed, int invalidValue)
            : this(name, unitAbbreviation, minValue, maxValue, isBlankAllowed, invalidValue, 0)
        {
        }

        /// <summary>
        /// A negative minimum selects TextBoxKind.Integer, and a minimum of zero or more selects
        /// PositiveInteger. The shorter constructors default invalidValue and blankValue to 0.
        /// </summary>
        public IntValidation(string name, string unitAbbreviation, int minValue, int maxValue, bool isBlankAllowed, int invalidValue, int blankValue)
            : base(name, unitAbbreviation, minValue < 0 ? TextBoxKind.Integer : TextBoxKind.PositiveInteger, isBlankAllowed, blankValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
            InvalidValue = invalidValue;
        }

        public override ValidationResult<int> Validate(string text)
        {
            // Blank or whitespace text is valid only when blanks are allowed, and then yields
            // BlankValue. The third constructor argument is true only in these two blank branches.
            if (GlobalUtilities.StringIsNullOrWhiteSpace(text))
            {
                return IsBlankAllowed
                    ? new ValidationResult<int>(this, true, true,
                        BlankValue,
                        null)
                    : new ValidationResult<int>(
                        this, false, true,
                        InvalidValue,
                        Lang.HH_Validation_FieldIsRequired);
            }

            int result;
            if (!GlobalUtilities.Int32TryParse(text, NumberFormatInfo.InvariantInfo, out result))
            {
                // Text that does not parse yields InvalidValue with the invalid-number message.
                return new ValidationResult<int>(
                    this, false, false,
                    InvalidValue,
                    Lang.HH_Validation_InvalidNumber);
            }

            // Both bounds are inclusive: with MinValue 1 and MaxValue 10, "10" passes, while "11"
            // fails with the out-of-range text followed by the bounds in brackets.
            if (result < MinValue || result > MaxValue)
            {
                return new ValidationResult<int>(
                    this, false, false,
                    InvalidValue,
                    Lang.HH_Validation_NumberOutOfRange + " [" + Format(MinValue) + " " + Lang.HH_Validation_RangeTo + " " + Format(MaxValue) + "]");
            }

            return new ValidationResult<int>(
                this, true, false,
                result,
                null);
        }

        public string Format(int? number)
        {
            if (!number.HasValue)
            {
                return "";
            }

            var value = number.Value;
            // When blanks are allowed, a value equal to BlankValue is shown as an empty string, so
            // a blank field goes back to empty text after Validate and Format.
            if (IsBlankAllowed &&
                ((double.IsNaN(BlankValue) && double.IsNaN(value)) || value == BlankValue))
            {
                return "";
            }

            return value.ToString(NumberFormatInfo.InvariantInfo);
        }
    }
}
