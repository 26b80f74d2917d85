/*
 * Parses a floating-point text box in the current culture and checks optional inclusive bounds.
 * Empty text becomes NaN, which is an error only when the field is required. A parsed number is
 * rounded through its own display format, so the value kept matches what the box shows after
 * validation.
 */
using System.Globalization;

namespace TalteVan.UI.Validation.InputFields.Text
{
    using TalteVan.Localization;

    public class DoubleTextField : TextFieldBase<double>
    {
        public DoubleTextField(
            string label,
            string stringFormat = "R",
            bool isRequired = true)
            : this(label, stringFormat, isRequired, null, null)
        {

        }

        public DoubleTextField(
            string label,
            string stringFormat,
            bool isRequired,
            double? minValue,
            double? maxValue)
            : base(label)
        {
            StringFormat = stringFormat;
            IsRequired = isRequired;
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public string StringFormat { get; private set; }

        public bool IsRequired { get; private set; }

        public double? MinValue { get; private set; }

        public double? MaxValue { get; private set; }

        protected override string FormatValue(double value)
        {
            // NaN stands for no value and shows as an empty box.
            if (!double.IsNaN(value))
            {
                return value.ToString(StringFormat, NumberFormatInfo.CurrentInfo);
            }
            return "";
        }

        protected override void ValidateText(
            string text,
            out double value,
            out string errorMessage)
        {
            errorMessage = null;
            if (string.IsNullOrEmpty(text))
            {
                if (IsRequired)
                {
                    errorMessage = Lang.HH_Validation_FieldIsRequired;
                }
                value = double.NaN;
            }
            else if (!double.TryParse(text, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out value))
            {
                errorMessage = Lang.HH_Validation_InvalidNumber;
            }
            else
            {
                // TryParse can return NaN from the culture's NaN symbol. That case skips the round
                // trip, because FormatValue(NaN) gives an empty string that double.Parse could not
                // read.
                if (!double.IsNaN(value))
                {
                    // Round-trips through the display format: with "F2", 3.14159 becomes "3.14"
                    // and then 3.14, while the default "R" leaves the number unchanged.
                    // AllowThousands lets formats with group separators, such as "N2", parse back.
                    value = double.Parse(FormatValue(value), NumberStyles.Float | NumberStyles.AllowThousands, NumberFormatInfo.CurrentInfo);
                }

                if (MinValue != null)
                {
                    if (value < MinValue.Value)
                    {
                        errorMessage = ">= " + FormatValue(MinValue.Value);
                    }
                }

                if (errorMessage == null && MaxValue != null)
                {
                    // Only runs if the minimum passed, so at most one range message is produced.
                    if (value > MaxValue)
                    {
                        errorMessage = "<= " + FormatValue(MaxValue.Value);
                    }
                }
            }

            if (errorMessage != null)
            {
                // Any error leaves NaN as the value.
                value = double.NaN;
            }
        }
    }
}
