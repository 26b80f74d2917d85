/*
 * Validates a date and time typed as text in the current culture. It requires a value, parses it,
 * and checks it against bounds that are optional and inclusive. The value starts at
 * DateTime.MinValue.
 */
using System;
using System.Globalization;
using Talrarel.Globals.Localization;

namespace Talrarel.UI.Utilities.Validation
{
	/// <summary>
	/// A date and time edited in the current culture's general format, optionally bounded.
	/// </summary>
	public class ValidatedDateTime : ValidatedValueBase<DateTime>
	{
		private readonly DateTime? _minValue;
		private readonly DateTime? _maxValue;

		public ValidatedDateTime()
			: this(null, null, null)
		{
		}

		public ValidatedDateTime(DateTime? minValue, DateTime? maxValue, EventHandler<ValidatedValueChangedEventArgs> valueChangedEventHandler)
			: base(DateTime.MinValue, valueChangedEventHandler)
		{
			_minValue = minValue;
			_maxValue = maxValue;
		}

		protected override string FormatValue(DateTime value)
		{
			return value.ToString("G", DateTimeFormatInfo.CurrentInfo);
		}

		protected override void ValidateText(string text, out DateTime value, out string errorMessage)
		{
			errorMessage = null;
			if (string.IsNullOrEmpty(text))
			{
				errorMessage = Lang.ValidationError_ValueRequired;
				// Empty text gives MinValue as the value, together with the value-required error.
				value = DateTime.MinValue;
				return;
			}

			// Parsing uses the current culture and no style flags. When it fails, the value is
			// left as TryParse set it.
			if (!DateTime.TryParse(text, DateTimeFormatInfo.CurrentInfo, DateTimeStyles.None, out value))
			{
				errorMessage = Lang.ValidationError_NotValidDateTime;
				return;
			}

			// A null bound is not checked. The value passes when it equals the bound, and the
			// error message shows the bound in the same general format.
			if (_minValue != null && value < _minValue)
			{
				errorMessage = string.Format(Lang.ValidationError_GreaterThan, FormatValue(_minValue.Value));
				return;
			}

			if (_maxValue != null && value > _maxValue)
			{
				errorMessage = string.Format(Lang.ValidationError_LesserThan, FormatValue(_maxValue.Value));
			}
		}
	}
}
