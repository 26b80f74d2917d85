using System;
using TalteVan.Globals;
using TalteVan.Globals.HardwareLibraryMappings;

namespace TalteVan.Framework.Device
{
    /// <summary>
    /// Reports presses and releases of the handheld's keypad keys, as the mainboard reports its
    /// buttons: a button event with no duration is the key going down, one with the time it was
    /// held is its release. The power button is the power module's (PowerModuleAndGpsDriver). On a
    /// PC (desktop mode) there is no keypad: keys come in through the window's keyboard events
    /// instead, so this driver never raises KeyEvent there.
    /// </summary>
    public class KeypadDriver : IDisposable
    {
        private bool _isListening;

        public KeypadDriver()
        {
            if (!GlobalConstants.IsRunningOnDesktop)
            {
                HardwareBridge.MainboardOnButton += OnMainboardButton;
                _isListening = true;
            }
        }

        public event EventHandler<KeypadDriverEventArgs> KeyEvent;

        /// <summary>
        /// Hands a key change on to the listeners.
        /// </summary>
        protected void OnKeyEvent(KeypadKey key, KeypadKeyState state)
        {
            KeyEvent?.Invoke(this, new KeypadDriverEventArgs(key, state));
        }

        private void OnMainboardButton(MainboardButtonCode buttonCode, int durationMs)
        {
            var key = ToKeypadKey(buttonCode);
            if (key != KeypadKey.Undefined)
            {
                OnKeyEvent(key, durationMs == 0 ? KeypadKeyState.Down : KeypadKeyState.Up);
            }
        }

        /// <summary>
        /// The keypad key a mainboard button is; Undefined for the power button and no button.
        /// </summary>
        private static KeypadKey ToKeypadKey(MainboardButtonCode buttonCode)
        {
            switch (buttonCode)
            {
                case MainboardButtonCode.SoftLeft: return KeypadKey.SoftLeft;
                case MainboardButtonCode.SoftRight: return KeypadKey.SoftRight;
                case MainboardButtonCode.Up: return KeypadKey.ArrowUp;
                case MainboardButtonCode.Down: return KeypadKey.ArrowDown;
                case MainboardButtonCode.Left: return KeypadKey.ArrowLeft;
                case MainboardButtonCode.Right: return KeypadKey.ArrowRight;
                case MainboardButtonCode.Select: return KeypadKey.Select;
                case MainboardButtonCode.Brightness: return KeypadKey.Brightness;
                case MainboardButtonCode.ButtonBackspace: return KeypadKey.Backspace;
                case MainboardButtonCode.ButtonDot: return KeypadKey.Decimal;
                case MainboardButtonCode.Button0: return KeypadKey.Numeric0;
                case MainboardButtonCode.Button1: return KeypadKey.Numeric1;
                case MainboardButtonCode.Button2: return KeypadKey.Numeric2;
                case MainboardButtonCode.Button3: return KeypadKey.Numeric3;
                case MainboardButtonCode.Button4: return KeypadKey.Numeric4;
                case MainboardButtonCode.Button5: return KeypadKey.Numeric5;
                case MainboardButtonCode.Button6: return KeypadKey.Numeric6;
                case MainboardButtonCode.Button7: return KeypadKey.Numeric7;
                case MainboardButtonCode.Button8: return KeypadKey.Numeric8;
                case MainboardButtonCode.Button9: return KeypadKey.Numeric9;
                default: return KeypadKey.Undefined;
            }
        }

        public void Dispose()
        {
            if (_isListening)
            {
                HardwareBridge.MainboardOnButton -= OnMainboardButton;
                _isListening = false;
            }
            KeyEvent = null;
        }
    }
}
