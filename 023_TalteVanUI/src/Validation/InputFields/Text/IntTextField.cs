/*
 * Parses an integer text box in the current culture and checks optional inclusive bounds.
 * EmptyValue makes the field optional: empty text yields that number, and that number is shown as
 * an empty box, so it round-trips through the base class.
 */
using System.Globalization;

namespace TalteVan.UI.Validation.InputFields.Text
{
    using TalteVan.Localization;

    public class IntTextField : TextFieldBase<int>
    {
        public IntTextField(
            string label,
            int? minValue = null,
            int? maxValue = null,
            int? emptyValue = null)
            : base(label)
        {
            EmptyValue = emptyValue;
            MinValue = minValue;
            MaxValue = maxValue;
        }

        /// <summary>
        /// Only a missing EmptyValue makes the field required.
        /// </summary>
        public bool IsRequired { get { return !EmptyValue.HasValue; } }

        public int? EmptyValue { get; private set; }

        public int? MinValue { get; private set; }

        public int? MaxValue { get; private set; }

        protected override string FormatValue(int value)
        {
            // With EmptyValue -1, FormatValue(-1) returns "" and ValidateText("") returns -1.
            if (EmptyValue.HasValue && EmptyValue.Value == value)
            {
                return "";
            }
            return value.ToString(NumberFormatInfo.CurrentInfo);
        }

        protected override void ValidateText(
            string text,
            out int value,
            out string errorMessage)
        {
            errorMessage = null;
            if (string.IsNullOrEmpty(text))
            {
                if (EmptyValue != null)
                {
                    value = EmptyValue.Value;
                    return;
                }

                errorMessage = Lang.HH_Validation_FieldIsRequired;
                value = 0;
            }
            else if (!int.TryParse(text, NumberStyles.Integer, NumberFormatInfo.CurrentInfo, out value))
            {
                errorMessage = Lang.HH_Validation_InvalidNumber;
            }
            else
            {
                if (MinValue != null)
                {
                    if (value < MinValue.Value)
                    {
                        errorMessage = ">= " + FormatValue(MinValue.Value);
                    }
                }

                // This check does not look at errorMessage, so when both bounds fail, the maximum
                // message is the one kept.
                if (MaxValue != null)
                {
                    if (value > MaxValue)
                    {
                        errorMessage = "<= " + FormatValue(MaxValue.Value);
                    }
                }
            }

            if (errorMessage != null)
            {
                // On failure the value falls back to EmptyValue or 0, the same result that empty
                // text gives.
                value = EmptyValue != null ? EmptyValue.Value : 0;
            }
        }
    }
}
