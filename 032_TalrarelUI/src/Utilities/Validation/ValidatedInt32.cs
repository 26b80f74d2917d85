/*
 * An integer edited as text, starting at zero. Empty input is always an error, and optional
 * inclusive bounds apply.
 */
using System;
using System.Globalization;
using Talrarel.Globals.Localization;

namespace Talrarel.UI.Utilities.Validation
{
	public class ValidatedInt32 : ValidatedValueBase<int>
	{
		private readonly int? _minValue;
		private readonly int? _maxValue;

		public ValidatedInt32()
			: this(null, null)
		{
		}
		public ValidatedInt32(int? minValue, int? maxValue)
			: this(minValue, maxValue, null)
		{
		}
		public ValidatedInt32(int? minValue, int? maxValue, EventHandler<ValidatedValueChangedEventArgs> valueChangedEventHandler)
			: base(0, valueChangedEventHandler)
		{
			_minValue = minValue;
			_maxValue = maxValue;
		}

		protected override string FormatValue(int value)
		{
			return value.ToString(NumberFormatInfo.CurrentInfo);
		}

		protected override void ValidateText(string text, out int value, out string errorMessage)
		{
			errorMessage = null;
			if (string.IsNullOrEmpty(text))
			{
				errorMessage = Lang.ValidationError_ValueRequired;
				value = 0;
				return;
			}

			// The integer style rejects decimal points, and text beyond the Int32 range fails to
			// parse, so both report an invalid number.
			if (!int.TryParse(text, NumberStyles.Integer, NumberFormatInfo.CurrentInfo, out value))
			{
				errorMessage = Lang.ValidationError_NotValidNumber;
				return;
			}

			// Both limits are optional and inclusive: with minimum 1 and maximum 10, entries 1 and
			// 10 pass while 0 and 11 fail.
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
