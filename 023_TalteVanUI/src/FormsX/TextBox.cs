/*
 * Keypad-driven text field: HandleKeypadKey turns each key-down into an edit and passes the new
 * text to SetTypedValue, which enforces the StringValidation length limit, clears any shown error
 * and raises ValueChanged. Repeated letter presses are tracked by _lastMultiKey, _multiKeyIndex
 * and _multiKeyId. StartMultiKey runs a background timer that clears this state on the UI thread
 * unless a newer press has replaced it. Setting Value, changing focus, Backspace and Decimal also
 * reset that state. CanReleaseFocus runs the validation before focus may leave, and
 * RememberOriginalValues snapshots the text that CheckOriginalValuesChanged later compares
 * against.
 */
using System;
using System.Drawing;
using System.Threading;
using TalteVan.Framework.Device;
using TalteVan.Framework.Utilities;
using TalteVan.UI.Core;
using TalteVan.UI.Validation;

namespace TalteVan.UI.FormsX
{
    /// <summary>
    /// Text entry field typed on the keypad. Number fields take the digits directly; text fields
    /// cycle through the letters of a key when it is pressed again within a second, like a phone.
    /// Backspace deletes the last character, the select key raises SelectButtonPressed.
    /// </summary>
    public class TextBox : ControlWithLabel, IContainsEditable
    {
        /// <summary>
        /// Characters of the keys 0 to 9 for text entry, in the order they come up.
        /// </summary>
        private static readonly string[] MultiKeyMappings =
            {
                " 0_", ".,-1/", "abc2ABC", "def3DEF", "ghi4GHI", "jkl5JKL", "mno6MNO", "pqrs7PQRS", "tuv8TUV", "wxyz9WXYZ"
            };

        /// <summary>
        /// Once this time has passed after a letter press, pressing the same key starts a new
        /// character instead of replacing the last one.
        /// </summary>
        private const int MultiKeyTimeoutMs = 1000;

        private string _label;
        private string _value = "";
        private readonly string _emptyValueText;
        private readonly TextBoxKind _kind;
        private bool _isFocused;
        /// <summary>
        /// Null until RememberOriginalValues runs, so CheckOriginalValuesChanged reports a change
        /// before the first snapshot, because _value is never null.
        /// </summary>
        private string _originalValue;

        /// <summary>
        /// Undefined means the next digit key starts a new character; otherwise it is the key whose
        /// characters the next press of that key cycles through.
        /// </summary>
        private KeypadKey _lastMultiKey = KeypadKey.Undefined;
        /// <summary>
        /// Position in that key's mapping of the character last typed.
        /// </summary>
        private int _multiKeyIndex;
        /// <summary>
        /// Raised by every StartMultiKey call, so a timer from an earlier press finds a different
        /// id and leaves the state alone.
        /// </summary>
        private int _multiKeyId;

        public event EventHandler ValueChanged;
        public event EventHandler SelectButtonPressed;

        public TextBox(IValidation validation, int centerY, ControlWithLabelConfiguration labelConfiguration, EventHandler property)
            : this(validation, centerY, labelConfiguration, null, property)
        {
        }

        /// <summary>
        /// The empty value text is shown while the field is blank, e.g. "Disabled".
        /// </summary>
        public TextBox(IValidation validation, int centerY, ControlWithLabelConfiguration labelConfiguration, string emptyValueText, EventHandler property)
            : this(validation.NameWithUnit, GetFrame(centerY, labelConfiguration), labelConfiguration, emptyValueText, property, validation.TextBoxKind)
        {
            // Only this constructor sets Validation, so fields built with the label-and-frame
            // constructor skip validation in CanReleaseFocus and show no cursor bar.
            Validation = validation;
        }

        /// <summary>
        /// A field without validation, used to show values.
        /// </summary>
        public TextBox(string label, Rectangle frame, ControlWithLabelConfiguration labelConfiguration, string emptyValueText, EventHandler property)
            : this(label, frame, labelConfiguration, emptyValueText, property, TextBoxKind.String)
        {
        }

        private TextBox(string label, Rectangle frame, ControlWithLabelConfiguration labelConfiguration, string emptyValueText, EventHandler property, TextBoxKind kind)
            : base(frame, labelConfiguration)
        {
            _label = label;
            _emptyValueText = emptyValueText;
            _kind = kind;
            if (property != null)
            {
                // The handler is attached to ValueChanged, so it hears only typed edits, not
                // values set from code.
                ValueChanged += property;
            }
        }

        /// <summary>
        /// The characters each of the keys 0 to 9 types in a text field.
        /// </summary>
        public static string[] GetMultiKeyMappingsForString()
        {
            // A copy is returned, so callers cannot change the table the field types from.
            return (string[])MultiKeyMappings.Clone();
        }

        public string Label
        {
            get { return _label; }
            set
            {
                if (_label == value)
                {
                    return;
                }
                _label = value;
                NotifyChanged();
            }
        }

        /// <summary>
        /// Setting the value from code raises no ValueChanged; only typing does.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set
            {
                // Null becomes empty, which keeps the Length checks elsewhere from failing.
                value = value ?? "";
                if (_value == value)
                {
                    return;
                }
                _value = value;
                // Stops the next press from swapping the last character of the newly set text.
                _lastMultiKey = KeypadKey.Undefined;
                NotifyChanged();
            }
        }

        public override bool IsFocused
        {
            get { return _isFocused; }
            set
            {
                if (_isFocused == value)
                {
                    return;
                }
                _isFocused = value;
                _lastMultiKey = KeypadKey.Undefined;
                NotifyChanged();
            }
        }

        /// <summary>
        /// Focus stays on a field whose text does not pass its validation; the message is shown.
        /// </summary>
        public override bool CanReleaseFocus
        {
            get
            {
                if (Validation == null || !IsVisible)
                {
                    return true;
                }
                // A null message means the text is valid.
                var message = Validation.ValidateAndProvideErrorMessage(_value);
                if (message == null)
                {
                    return true;
                }
                ShowError(message);
                return false;
            }
        }

        private bool IsNumberKind
        {
            // Every kind except the two string kinds, for example Integer, Double, PositiveDouble,
            // Date and Time, types digits only.
            get { return _kind != TextBoxKind.String && _kind != TextBoxKind.StringFavorDigits; }
        }

        public override void HandleKeypadKey(KeypadKey key, KeypadKeyState state)
        {
            // Key-up and other states are ignored, so each press edits once.
            if (state != KeypadKeyState.Down)
            {
                return;
            }

            if (key == KeypadKey.Select)
            {
                if (SelectButtonPressed != null)
                {
                    SelectButtonPressed(this, new EventArgs());
                }
                return;
            }

            if (key == KeypadKey.Backspace)
            {
                if (_value.Length > 0)
                {
                    // Goes through SetTypedValue so the error is cleared and ValueChanged is
                    // raised.
                    SetTypedValue(_value.Substring(0, _value.Length - 1));
                }
                _lastMultiKey = KeypadKey.Undefined;
                return;
            }

            if (key == KeypadKey.Decimal)
            {
                _lastMultiKey = KeypadKey.Undefined;
                switch (_kind)
                {
                    case TextBoxKind.Double:
                    case TextBoxKind.Integer:
                        // A signed field takes the minus sign first.
                        if (_value.Length == 0)
                        {
                            SetTypedValue("-");
                            return;
                        }
                        if (_kind == TextBoxKind.Double && !_value.Contains("."))
                        {
                            SetTypedValue(_value + ".");
                        }
                        return;
                    case TextBoxKind.PositiveDouble:
                        if (!_value.Contains("."))
                        {
                            SetTypedValue(_value + ".");
                        }
                        return;
                    case TextBoxKind.String:
                    case TextBoxKind.StringFavorDigits:
                        SetTypedValue(_value + ".");
                        return;
                    default:
                        return;
                }
            }

            // Relies on Numeric0 to Numeric9 being consecutive, so that key minus Numeric0 is the
            // digit.
            if (key < KeypadKey.Numeric0 || key > KeypadKey.Numeric9)
            {
                return;
            }

            int digit = key - KeypadKey.Numeric0;
            // && binds tighter than ||, so number kinds always append the digit, and
            // StringFavorDigits does so unless the same key is pressed again before the timeout.
            if (IsNumberKind || _kind == TextBoxKind.StringFavorDigits && _lastMultiKey != key)
            {
                // The index is where the digit sits in its mapping: key 2 gives index 3 in
                // "abc2ABC", so a quick second press gives (3 + 1) % 7 = 4, which is 'A'.
                AppendDigit(digit);
                // A digit field that favors digits still lets the key be pressed again for its
                // letters.
                StartMultiKey(_kind == TextBoxKind.StringFavorDigits ? key : KeypadKey.Undefined, MultiKeyMappings[digit].IndexOf((char)('0' + digit)));
                return;
            }

            var mapping = MultiKeyMappings[digit];
            // With empty text there is nothing to replace, so the press types the key's first
            // character.
            if (_lastMultiKey == key && _value.Length > 0)
            {
                // Another press of the same key within the timeout swaps the last character for the
                // next one of the key.
                var index = (_multiKeyIndex + 1) % mapping.Length;
                SetTypedValue(_value.Substring(0, _value.Length - 1) + mapping[index]);
                StartMultiKey(key, index);
            }
            else
            {
                // A first press types the first character of the mapping, for example 'a' for key
                // 2 or a space for key 0.
                SetTypedValue(_value + mapping[0]);
                StartMultiKey(key, 0);
            }
        }

        /// <summary>
        /// Date fields put the dashes in, time fields the colons.
        /// </summary>
        private void AppendDigit(int digit)
        {
            var text = _value;
            // The separator is added before the digit: "1234" then 5 gives "1234-5"; for Time,
            // "12" then 3 gives "12:3".
            if (_kind == TextBoxKind.Date && (text.Length == 4 || text.Length == 7))
            {
                text += "-";
            }
            else if (_kind == TextBoxKind.Time && (text.Length == 2 || text.Length == 5))
            {
                text += ":";
            }
            // Separator and digit go in one edit, so there is one ValueChanged, and if the length
            // limit refuses the text neither is added.
            SetTypedValue(text + (char)('0' + digit));
        }

        private void StartMultiKey(KeypadKey key, int index)
        {
            _lastMultiKey = key;
            _multiKeyIndex = index;
            var id = ++_multiKeyId;
            // The id was still raised above, so any pending timer is cancelled even when no new
            // one starts.
            if (key == KeypadKey.Undefined)
            {
                return;
            }
            // Each letter press starts its own background thread, which sleeps and then posts the
            // reset to the UI thread; only the thread whose id is still current clears the key.
            new Thread(() =>
                {
                    Thread.Sleep(MultiKeyTimeoutMs);
                    AppContext.SafeBeginInvoke(() =>
                        {
                            if (_multiKeyId == id)
                            {
                                _lastMultiKey = KeypadKey.Undefined;
                            }
                        });
                }) { IsBackground = true }.Start();
        }

        private void SetTypedValue(string value)
        {
            // Text over the limit is refused silently, with no change and no event.
            if (Validation is StringValidation && value.Length > ((StringValidation)Validation).MaxLength)
            {
                return;
            }
            _value = value;
            // The error is cleared as soon as the user types.
            ClearError();
            if (ValueChanged != null)
            {
                ValueChanged(this, new EventArgs());
            }
        }

        public override void RenderToGraphics(GraphicsX graphics, Point offset)
        {
            if (!IsVisible)
            {
                return;
            }
            // The empty-value text appears only when the field is blank and not focused; a focused
            // blank field shows its real, empty value.
            string text = _value.Length == 0 && !_isFocused && _emptyValueText != null ? _emptyValueText : _value;
            // Display-only fields, which have no validation, never show the bar.
            if (_isFocused && Validation != null)
            {
                // The bar marks where the next character goes.
                text += "¦";
            }
            RenderBase(graphics, offset, _label, text, null, null);
        }

        public void RememberOriginalValues()
        {
            _originalValue = _value;
        }

        public bool CheckOriginalValuesChanged()
        {
            return _originalValue != _value;
        }
    }
}
