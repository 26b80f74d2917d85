/*
 * Text field for a date and time entered in the data-collection time zone and held as UTC. Text is
 * parsed with the current culture and shifted to UTC through UnitsUtilities, using the offset
 * given at construction. It is then checked against optional UTC bounds, and formatting does the
 * reverse. The label gets that zone's display name appended in parentheses.
 */
using TalteVan.Localization;
using TalteVan.Units;
using System;
using System.Globalization;

namespace TalteVan.Framework.UI.InputFields.Text
{
    public class DateTimeTextField : TextFieldBase<DateTime>
    {
        private readonly TimeSpan _dataCollectionTimeOffset;

        public DateTimeTextField(string label, TimeSpan dataCollectionTimeOffset, DateTime? minValue, DateTime? maxValue) : base(label + " (" + UnitsUtilities.GetDisplayTimeZoneName(dataCollectionTimeOffset, true) + ")")
        {
            this._dataCollectionTimeOffset = dataCollectionTimeOffset;
            this.MinValue = minValue;
            this.MaxValue = maxValue;
        }

        public DateTime? MinValue { get; }

        public DateTime? MaxValue { get; }

        protected override string FormatValue(DateTime value)
        {
            // Shows the time to the minute in the display zone; after a successful validation this
            // is the text the field holds.
            return UnitsUtilities.ConvertUtcTimeToDisplayTime(value, this._dataCollectionTimeOffset).ToString("yyyy-MM-dd HH:mm");
        }

        protected override void ValidateText(string text, out DateTime value, out string errorMessage)
        {
            errorMessage = null;
            value = FrameworkConstants.MinSensibleDate; // Required for returns
            if (string.IsNullOrEmpty(text))
            {
                errorMessage = Lang.Common_ValidationError_ValueRequired;
                return;
            }
            else if (!DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out value))
            {
                errorMessage = Lang.Common_ValidationError_NotValidDateTime;
                return;
            }
            // For text with no zone of its own, the parse flags return it unchanged as a UTC-kind
            // value, so this call is what applies the data-collection offset.
            value = UnitsUtilities.ConvertDisplayTimeToUtcTime(value, this._dataCollectionTimeOffset);
            // Bounds are compared in UTC. The message shows the bound converted back to display
            // time, in the same format the user types.
            if (this.MinValue != null && value < this.MinValue.Value)
                errorMessage = Lang.Common_ValidationError_GreaterThan + " " + this.FormatValue(this.MinValue.Value);
            else if (this.MaxValue != null && value > this.MaxValue.Value)
                errorMessage = Lang.Common_ValidationError_LesserThan + " " + this.FormatValue(this.MaxValue.Value);
            // A range failure leaves MinSensibleDate as the value, the same as the empty and
            // unparsable cases.
            if(errorMessage != null)
                value = FrameworkConstants.MinSensibleDate;
        }
    }
}
