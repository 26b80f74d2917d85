using System;
using System.ComponentModel;
using Talrarel.Framework.UI;

namespace Talrarel.UI.Utilities.Validation
{
	/// <summary>
	/// A value edited through its text. Text that fails validation keeps the last valid value and
	/// shows its own error; a global error message, set by cross-field checks, is shown when the
	/// text itself is valid. A valid value is the one the text shows (rounded to its format).
	/// </summary>
	public abstract class ValidatedValueBase<T> : ModelBase, IValidatedValue, IDataErrorInfo
	{
		private readonly T _defaultValue;
		private T _value;
		private string _text;
		private string _textErrorMessage;
		private string _globalErrorMessage;

		protected ValidatedValueBase(T defaultValue, EventHandler<ValidatedValueChangedEventArgs> valueChangedEventHandler)
		{
			_defaultValue = defaultValue;
			_value = defaultValue;
			if (valueChangedEventHandler != null)
			{
				ValueChanged += valueChangedEventHandler;
			}
		}

		public event EventHandler<ValidatedValueChangedEventArgs> ValueChanged;

		public T Value
		{
			get { return _value; }
			set
			{
				// A value set by the program is shown as text and checked like typed text, so a
				// value outside the limits shows its error too.
				T parsedValue;
				string errorMessage;
				_text = FormatValue(value);
				ValidateText(_text, out parsedValue, out errorMessage);
				_textErrorMessage = errorMessage;
				_value = errorMessage == null ? parsedValue : value;
				NotifyChanged();
			}
		}

		public string Text
		{
			get { return _text ?? FormatValue(_value); }
			set
			{
				T parsedValue;
				string errorMessage;
				ValidateText(value, out parsedValue, out errorMessage);
				_text = value;
				_textErrorMessage = errorMessage;
				if (errorMessage == null)
				{
					_value = parsedValue;
				}
				NotifyChanged();
			}
		}

		/// <summary>
		/// The value when its text is valid (a cross-field error does not count). An invalid value
		/// gives the default value when asked to, and throws InvalidOperationException otherwise.
		/// </summary>
		public T GetValueOrDefault(bool assignDefaultsForInvalidValues)
		{
			if (IsValidStandalone)
			{
				return _value;
			}

			if (assignDefaultsForInvalidValues)
			{
				return _defaultValue;
			}

			throw new InvalidOperationException(ErrorMessage);
		}

		public bool IsValidStandalone
		{
			get { return _textErrorMessage == null; }
		}

		public bool IsValid
		{
			get { return ErrorMessage == null; }
		}

		public string ErrorMessage
		{
			get { return _textErrorMessage ?? _globalErrorMessage; }
		}

		public void SetGlobalErrorMessage(string errorMessage)
		{
			if (_globalErrorMessage == errorMessage) return;
			_globalErrorMessage = errorMessage;
			NotifyPropertyChanged("Text");
			NotifyPropertyChanged("IsValid");
			NotifyPropertyChanged("ErrorMessage");
		}

		protected abstract string FormatValue(T value);

		protected abstract void ValidateText(string text, out T value, out string errorMessage);

		private void NotifyChanged()
		{
			NotifyPropertyChanged("Value");
			NotifyPropertyChanged("Text");
			NotifyPropertyChanged("IsValid");
			NotifyPropertyChanged("ErrorMessage");
			var handler = ValueChanged;
			if (handler != null)
			{
				handler(this, new ValidatedValueChangedEventArgs(this));
			}
		}

		#region IDataErrorInfo

		string IDataErrorInfo.Error
		{
			get { return ErrorMessage; }
		}

		string IDataErrorInfo.this[string columnName]
		{
			get { return columnName == "Text" || columnName == "Value" ? ErrorMessage : null; }
		}

		#endregion
	}
}
