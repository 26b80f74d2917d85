/*
 * Reads a measurement typed in its display unit and converts it with MeasurementExtensions before
 * the range checks. Values are formatted back into the display unit. The label and the range
 * messages carry the unit abbreviation when there is one. Empty text becomes NaN, which is an
 * error only when the field is required.
 */
using System.Globalization;
using TalteVan.Units;

namespace TalteVan.UI.Validation.InputFields.Text
{
    using TalteVan.Localization;

    public class MeasurementValueTextField : TextFieldBase<double>
    {
        public MeasurementValueTextField(
            string label,
            Measurement measurement,
            bool isRequired = true)
            : this(label, measurement, isRequired, null, null)
        {
        }

        public MeasurementValueTextField(
            string label,
            Measurement measurement,
            bool isRequired,
            double? minValue,
            double? maxValue)
            : base(label + (string.IsNullOrWhiteSpace(measurement.DisplayUnit.Abbreviation) ? "" : " (" + measurement.DisplayUnit.Abbreviation + ")"))
        {
            // The base label already has the unit appended, so "Depth" with abbreviation "m"
            // becomes "Depth (m)". The plain label is kept here.
            OriginalLabel = label;
            Measurement = measurement;
            IsRequired = isRequired;
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public bool IsRequired { get; private set; }

        public double? MinValue { get; private set; }

        public double? MaxValue { get; private set; }

        public Measurement Measurement { get; private set; }

        public string OriginalLabel { get; private set; }

        protected override string FormatValue(double value)
        {
            return MeasurementExtensions.ConvertToDisplayUnitAndFormat(Measurement, value);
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
                // NaN marks an empty optional field.
                value = double.NaN;
            }
            else if (!double.TryParse(text, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out value))
            {
                errorMessage = Lang.HH_Validation_InvalidNumber;
            }
            else
            {
                // The bounds are compared after conversion, so MinValue and MaxValue are in the
                // unit that ConvertFromDisplayUnit returns. FormatValue turns them back into
                // display units for the message.
                value = MeasurementExtensions.ConvertFromDisplayUnit(Measurement, value);
                // Because of the else-if, at most one range message is produced, and the minimum
                // is checked first.
                if (MinValue != null && value < MinValue)
                {
                    errorMessage = ">= " + FormatValue(MinValue.Value) + (string.IsNullOrWhiteSpace(Measurement.DisplayUnit.Abbreviation) ? "" : (" " + Measurement.DisplayUnit.Abbreviation));
                }
                else if (MaxValue != null && value > MaxValue)
                {
                    errorMessage = "<= " + FormatValue(MaxValue.Value) + (string.IsNullOrWhiteSpace(Measurement.DisplayUnit.Abbreviation) ? "" : (" " + Measurement.DisplayUnit.Abbreviation));
                }
            }
        }
    }
}
