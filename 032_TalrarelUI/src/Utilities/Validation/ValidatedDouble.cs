/*
 * A double edited as text. Empty input becomes NaN and is an error only when the value is
 * required, and parsed values are rounded to the display format before the bound checks.
 */
using System;
using System.Globalization;
using Talrarel.Globals.Localization;

namespace Talrarel.UI.Utilities.Validation
{
	public class ValidatedDouble : ValidatedValueBase<double>
	{
		private readonly string _stringFormat;
		private readonly bool _isRequired;
		private readonly double? _minValue;
		private readonly double? _maxValue;

		public ValidatedDouble()
			: this("R", true)
		{
		}

		public ValidatedDouble(string stringFormat, bool isRequired)
			: this(stringFormat, isRequired, null, null)
		{
		}

		public ValidatedDouble(string stringFormat, bool isRequired, double? minValue, double? maxValue)
			: this(stringFormat, isRequired, minValue, maxValue, null)
		{
		}

		/// <summary>
		/// NaN bounds never reject anything, because every comparison with NaN is false, so this
		/// overload has no range.
		/// </summary>
		public ValidatedDouble(string stringFormat, bool isRequired, EventHandler<ValidatedValueChangedEventArgs> valueChangedEventHandler)
			: this(stringFormat, isRequired, double.NaN, double.NaN, valueChangedEventHandler)
		{
		}

		public ValidatedDouble(string stringFormat, bool isRequired, double? minValue, double? maxValue, EventHandler<ValidatedValueChangedEventArgs> valueChangedEventHandler)
			: base(double.NaN, valueChangedEventHandler)
		{
			_stringFormat = stringFormat;
			_isRequired = isRequired;
			_minValue = minValue;
			_maxValue = maxValue;
		}

		protected override string FormatValue(double value)
		{
			// NaN shows as empty text, matching how ValidateText turns empty text into NaN.
			return double.IsNaN(value) ? "" : value.ToString(_stringFormat, NumberFormatInfo.CurrentInfo);
		}

		protected override void ValidateText(string text, out double value, out string errorMessage)
		{
			errorMessage = null;

			if (string.IsNullOrEmpty(text))
			{
				if (_isRequired)
				{
					errorMessage = Lang.ValidationError_ValueRequired;
				}
				value = double.NaN;
				return;
			}

			if (!double.TryParse(text, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out value))
			{
				errorMessage = Lang.ValidationError_NotValidNumber;
				return;
			}

			if (!double.IsNaN(value))
			{
				// Rounding through FormatValue keeps the stored value equal to what is shown. With
				// "F2", input 1.236 becomes 1.24, and the bounds are checked against 1.24.
				value = double.Parse(FormatValue(value), NumberStyles.Float, NumberFormatInfo.CurrentInfo);
			}

			// Bounds are inclusive, so a value equal to the limit passes; the message shows the
			// limit in the same display format.
			if (_minValue != null && value < _minValue)
			{
				errorMessage = string.Format(Lang.ValidationError_GreaterThan, FormatValue(_minValue.Value));
				return;
			}

			if (_maxValue != null && value > _maxValue)
			{
				errorMessage = string.Format(Lang.ValidationError_LesserThan, FormatValue(_maxValue.Value));
				return;
			}
		}
	}
}
