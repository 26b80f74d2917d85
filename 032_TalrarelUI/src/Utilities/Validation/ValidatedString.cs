/*
 * A string that starts as null and is checked against length limits and, when given, an allowed
 * character set. Only the first rule that fails is reported.
 */
using System;
using System.Globalization;
using System.Linq;
using Talrarel.Globals.Localization;

namespace Talrarel.UI.Utilities.Validation
{
	public class ValidatedString : ValidatedValueBase<string>
	{
		private readonly int _minLength;
		private readonly int _maxLength;
		private readonly char[] _allowedCharacters;

		public ValidatedString(int minLength, int maxLength)
			: this(minLength, maxLength, null, null)
		{
		}
		public ValidatedString(int minLength, int maxLength, char[] allowedCharacters)
			: this(minLength, maxLength, allowedCharacters, null)
		{
		}
		public ValidatedString(int minLength, int maxLength, EventHandler<ValidatedValueChangedEventArgs> valueChangedEventHandler)
			: this(minLength, maxLength, null, valueChangedEventHandler)
		{
		}

		public ValidatedString(int minLength, int maxLength, char[] allowedCharacters, EventHandler<ValidatedValueChangedEventArgs> valueChangedEventHandler)
			: base(null, valueChangedEventHandler)
		{
			_minLength = minLength;
			_maxLength = maxLength;
			_allowedCharacters = allowedCharacters;
		}

		protected override string FormatValue(string value)
		{
			return value;
		}

		protected override void ValidateText(string text, out string value, out string errorMessage)
		{
			// Null text is treated as empty, so the length checks below never see null.
			value = text ?? "";
			errorMessage = null;

			// Empty input with a positive minimum reports a required value rather than a length
			// error.
			if (string.IsNullOrEmpty(value) && _minLength > 0)
			{
				errorMessage = Lang.ValidationError_ValueRequired;
				return;
			}

			if (value.Length < _minLength)
			{
				errorMessage = string.Format(Lang.ValidationError_MinLength, _minLength.ToString(NumberFormatInfo.InvariantInfo));
				return;
			}

			// Limits are inclusive: with 2 to 5 characters, "ab" and "abcde" pass while "a" and
			// "abcdef" fail.
			if (value.Length > _maxLength)
			{
				errorMessage = string.Format(Lang.ValidationError_MaxLength, _maxLength.ToString(NumberFormatInfo.InvariantInfo));
				return;
			}

			if (_allowedCharacters != null)
			{
				// Every character must be in the set. A null set allows any character, and an
				// empty set rejects any non-empty text.
				if (value.Any(c => !_allowedCharacters.Contains(c)))
				{
					errorMessage = Lang.ValidationError_NotValidString;
				}
			}
		}
	}
}
