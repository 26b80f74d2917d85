/*
 * Text field for a physical quantity typed in the measurement's display unit. Text is parsed with
 * the current culture, rounded through Measurement.Format, then passed through
 * ConvertFromDisplayUnit. The held value, MinValue and MaxValue are therefore all in the unit that
 * ConvertFromDisplayUnit yields. FormatValue converts back to the display unit for showing. The
 * label gets the unit abbreviation in parentheses when there is one.
 */
using TalteVan.Localization;
using TalteVan.Units;
using System.Globalization;

namespace TalteVan.Framework.UI.InputFields.Text
{
    public class MeasurementValueTextField : TextFieldBase<double>
    {
        public MeasurementValueTextField(string label, Measurement measurement, bool isRequired = true) :
            this(label, measurement, isRequired, null, null)
        {
        }

        /// <summary>
        /// E.g. the label Depth with abbreviation m becomes "Depth (m)"; a blank abbreviation
        /// leaves the label unchanged.
        /// </summary>
        public MeasurementValueTextField(string label, Measurement measurement, bool isRequired, double? minValue, double? maxValue) :
            base(label + (string.IsNullOrWhiteSpace(measurement.DisplayUnit.Abbreviation) ? "" : " (" + measurement.DisplayUnit.Abbreviation + ")"))
        {
            // Keeps the label as passed, without the unit suffix that Label carries.
            this.OriginalLabel = label;
            this.Measurement = measurement;
            this.IsRequired = isRequired;
            this.MinValue = minValue;
            this.MaxValue = maxValue;
        }

        public bool IsRequired { get; }

        public double? MinValue { get; }

        public double? MaxValue { get; }

        public Measurement Measurement { get; }

        public string OriginalLabel { get; }

        protected override string FormatValue(double value)
        {
            // Used both for the text shown after validation and for the bounds in error messages,
            // so both are in the units the user types.
            return this.Measurement.ConvertToDisplayUnitAndFormat(value);
        }

        protected override void ValidateText(string text, out double value, out string errorMessage)
        {
            errorMessage = null;
            // Empty text gives NaN, which is an error only when the field is required.
            if (string.IsNullOrEmpty(text))
            {
                if (IsRequired)
                    errorMessage = Lang.Common_ValidationError_ValueRequired;
                value = double.NaN;
                return;
            }
            else if (!double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, NumberFormatInfo.CurrentInfo, out value))
            {
                errorMessage = Lang.Common_ValidationError_NotValidNumber;
                return;
            }
            // Handle removing any extra decimal points, rounding, etc.
            if (!double.IsNaN(value))
                value = double.Parse(this.Measurement.Format(value), NumberStyles.Float | NumberStyles.AllowThousands, NumberFormatInfo.CurrentInfo);
            // Do this after the above formatting so we ensure we're ALWAYS using the same formatting for value validation
            // as we are for validation messages displayed to the user
            value = this.Measurement.ConvertFromDisplayUnit(value);
            // Bounds are in converted units, so the message formats them back into the display
            // unit and appends its abbreviation when there is one.
            if (this.MinValue != null && value < this.MinValue && this.MinValue != null)
                errorMessage = Lang.Common_ValidationError_GreaterThan + " " + FormatValue(this.MinValue.Value) + (string.IsNullOrWhiteSpace(this.Measurement.DisplayUnit.Abbreviation) ? "" : " " + this.Measurement.DisplayUnit.Abbreviation);
            else if (this.MaxValue != null && value > this.MaxValue && this.MaxValue != null)
                errorMessage = Lang.Common_ValidationError_LesserThan + " " + FormatValue(this.MaxValue.Value) + (string.IsNullOrWhiteSpace(this.Measurement.DisplayUnit.Abbreviation) ? "" : " " + this.Measurement.DisplayUnit.Abbreviation);
        }
    }
}
