/*
 * Parses time-of-day text into a TimeSpan and formats a TimeSpan back as text. Blank input is
 * accepted or rejected according to IsBlankAllowed. TimeSpan.MinValue serves as both the blank
 * value and the failure value.
 */
using System;
using System.Globalization;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.FormsX;
using TalteVan.UI.Tools;

namespace TalteVan.UI.Validation
{
	public class TimeValidation : Validation<TimeSpan>
	{
		#region Public Methods

		public TimeValidation(string name, bool isBlankAllowed) : base(name, null, TextBoxKind.Time, isBlankAllowed, TimeSpan.MinValue) {}

		public override ValidationResult<TimeSpan> Validate(string text)
		{
			if (GlobalUtilities.StringIsNullOrWhiteSpace(text))
			{
			    return IsBlankAllowed ? new ValidationResult<TimeSpan>(this, true, true, BlankValue, null) : new ValidationResult<TimeSpan>(this, false, true, BlankValue, Lang.HH_Validation_FieldIsRequired);
			}

			text = text.Trim();

			try
			{
                // Accepts 'HH:mm' or 'HH:mm:ss' in the invariant culture. The universal-time
                // styles keep the clock time from being shifted by the local offset, so '14:30'
                // gives 14:30:00.
                DateTime dateTime = DateTime.ParseExact(text, new[] { "HH:mm", "HH:mm:ss" }, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);

                TimeSpan timeSpan = dateTime.TimeOfDay;
                
                return new ValidationResult<TimeSpan>(this, true, false, timeSpan, null);
                }
			catch (Exception ex)
			{
				// Only exceptions accepted by GlobalUtilities.IsCommonException become an
				// invalid-value result; all others propagate.
				if (!GlobalUtilities.IsCommonException(ex))
				{
					throw;
				}
				return new ValidationResult<TimeSpan>(this, false, false, TimeSpan.MinValue, Lang.HH_Validation_InvalidValue);
			}
		}

		public string Format(TimeSpan time)
		{
		    // Only the time of day is printed: 26 hours formats as '02:00:00'.
		    var dateTime = new DateTime(time.Ticks);
		    return dateTime.ToString(@"HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
		}
		#endregion
	}
}
