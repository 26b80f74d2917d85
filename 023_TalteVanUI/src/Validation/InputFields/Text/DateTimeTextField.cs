/*
 * Turns the text of a date-and-time box into a DateTime, parsed and shown in the current culture.
 * It rejects empty text, unparsable text and values outside the optional inclusive bounds.
 */
using System;
using System.Globalization;
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.UI.Validation.InputFields.Text
{
    public class DateTimeTextField : TextFieldBase<DateTime>
    {
        public DateTimeTextField(
            string label,
            DateTime? minValue,
            DateTime? maxValue)
            : base(label)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public DateTime? MinValue { get; private set; }

        public DateTime? MaxValue { get; private set; }

        protected override string FormatValue(DateTime value)
        {
            return value.ToString(DateTimeFormatInfo.CurrentInfo);
        }

        protected override void ValidateText(
            string text,
            out DateTime value,
            out string errorMessage)
        {
            errorMessage = null;
            // Preset so the out value is assigned on every path, since the empty-text branch never
            // writes it.
            value = GlobalConstants.MinAcceptableUtcTime;

            // input is required
            if (string.IsNullOrEmpty(text))
            {
                errorMessage = TalteVan.Localization.Lang.HH_Validation_FieldIsRequired;
            }
            // validate date value
            else if (!DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal, out value))
            {
                errorMessage = Lang.HH_Validation_InvalidValue;
            }
            // validate range
            else
            {
                // The bounds are inclusive, so a value equal to MinValue passes. The message shows
                // the bound in the same culture format the box displays.
                if (MinValue != null)
                {
                    if (value < MinValue.Value)
                    {
                        errorMessage = ">= " + FormatValue(MinValue.Value);
                    }
                }

                // Runs only if the minimum check passed, so at most one range message is produced.
                if (errorMessage == null && MaxValue != null)
                {
                    if (value > MaxValue.Value)
                    {
                        errorMessage = "<= " + FormatValue(MaxValue.Value);
                    }
                }
            }

            if (errorMessage != null)
            {
                // Any failure resets the value to the same preset, so a parsed date that is out of
                // range is not returned.
                value = GlobalConstants.MinAcceptableUtcTime;
            }
        }
    }
}
