/*
 * Checks date text typed as yyyy-MM-dd and returns a ValidationResult holding either the parsed
 * date or a localized error message. Format writes a date in the same pattern, so text it produces
 * parses again. Blank input is handled before any parsing, and the outcome depends only on
 * IsBlankAllowed.
 */
namespace TalteVan.UI.Validation
{
    using System;
    using System.Globalization;

    using TalteVan.Globals;
    using TalteVan.Localization;

    public class DateValidation : Validation<DateTime>
    {
        public DateValidation(String name, Boolean isBlankAllowed, DateTime minValue, DateTime maxValue)
            : base(name, null, FormsX.TextBoxKind.Date, isBlankAllowed, DateTime.MinValue)
        {
            this.MinValue = minValue;
            this.MaxValue = maxValue;
        }

        public DateTime MinValue { get; private set; }

        public DateTime MaxValue { get; private set; }

        public override ValidationResult<DateTime> Validate(String text)
        {
            if (text.StringIsNullOrWhiteSpace() == true)
            {
                if (this.IsBlankAllowed == true)
                {
                    return new ValidationResult<DateTime>(this, true, true, this.BlankValue, null);
                }

                return new ValidationResult<DateTime>(this, false, true, this.BlankValue, Lang.HH_Validation_FieldIsRequired);
            }

            text = text.Trim();
            try
            {
                // Parsing ignores the current culture and treats the value as UTC, so "2020-03-05"
                // becomes midnight UTC with Kind Utc.
                var date = DateTime.ParseExact(text, "yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);

                // Dates before 2015-01-01 or after 2045-01-01 are rejected even when MinValue and
                // MaxValue would allow them. Both range checks throw, so they end in the same
                // catch as a parse failure.
                if (date < new DateTime(2015, 1, 1) || date > new DateTime(2045, 1, 1))
                {
                    throw new FormatException();
                }

                if (date < this.MinValue || date > this.MaxValue)
                {
                    throw new ArgumentOutOfRangeException();
                }

                return new ValidationResult<DateTime>(this, true, false, date, null);
            }
            catch (Exception e)
            {
                // Only exceptions that IsCommonException accepts become an invalid-value result;
                // any other exception reaches the caller.
                if (e.IsCommonException() == false)
                {
                    throw;
                }

                return new ValidationResult<DateTime>(this, false, false, DateTime.MinValue, Lang.HH_Validation_InvalidValue);
            }
        }

        public String Format(DateTime date)
        {
            return date.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);
        }
    }
}
