/*
 * Text field for a double, parsed with the current culture and formatted with a format string
 * chosen by the caller ("R" by default). Empty text yields NaN, which is an error only when the
 * field is required. NaN also displays as empty text, so an optional empty field round-trips.
 * Parsed numbers pass through the display format before the optional range check, so bounds apply
 * to what the user sees.
 */
using TalteVan.Localization;
using System.Globalization;

namespace TalteVan.Framework.UI.InputFields.Text
{
    public class DoubleTextField : TextFieldBase<double>
    {
        /// <summary>
        /// The defaults give a required field with no bounds.
        /// </summary>
        public DoubleTextField(string label, string stringFormat = "R", bool isRequired = true) : this(label, stringFormat, isRequired, null, null)
        {
        }

        public DoubleTextField(string label, string stringFormat, bool isRequired, double? minValue, double? maxValue) : base(label)
        {
            this.StringFormat = stringFormat;
            this.IsRequired = isRequired;
            this.MinValue = minValue;
            this.MaxValue = maxValue;
        }

        public string StringFormat { get; }

        public bool IsRequired { get; }

        public double? MinValue { get; }

        public double? MaxValue { get; }

        protected override string FormatValue(double value)
        {
            if (double.IsNaN(value))
                return "";
            else
                return value.ToString(this.StringFormat);
        }

        protected override void ValidateText(string text, out double value, out string errorMessage)
        {
            // Allows thousands separators, so text produced by a grouping format such as "N2"
            // parses back.
            const NumberStyles numberStyles = NumberStyles.Float | NumberStyles.AllowThousands;
            errorMessage = null;
            if (string.IsNullOrEmpty(text))
            {
                if (IsRequired)
                    errorMessage = Lang.Common_ValidationError_ValueRequired;
                value = double.NaN;
                return;
            }
            else if (!double.TryParse(text, numberStyles, NumberFormatInfo.CurrentInfo, out value))
            {
                errorMessage = Lang.Common_ValidationError_NotValidNumber;
                return;
            }
            // Rounds to what the display format shows before comparing with the bounds. E.g. with
            // "F1" and a dot decimal separator, 4.96 formats to "5.0" and becomes 5, so a maximum
            // of 5 passes.
            if (!double.IsNaN(value))
                value = double.Parse(this.FormatValue(value), numberStyles, NumberFormatInfo.CurrentInfo);
            if (this.MinValue != null && value < this.MinValue && this.MinValue != null)
                errorMessage = Lang.Common_ValidationError_GreaterThan + " " + FormatValue(this.MinValue.Value);
            else if (this.MaxValue != null && value > this.MaxValue && this.MaxValue != null)
                errorMessage = Lang.Common_ValidationError_LesserThan + " " + FormatValue(this.MaxValue.Value);
            // Any failure leaves NaN as the value.
            if(errorMessage != null)
                value = double.NaN;
        }
    }
}
