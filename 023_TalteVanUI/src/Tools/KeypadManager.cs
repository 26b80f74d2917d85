/*
 * Funnels three input sources into HandleKey: keyboard events on the host form, the keypad
 * driver's key events, and the power board's button-up events. The last two are passed through
 * AppContext.SafeInvoke. HandleKey drops input while disposed or powering off, turns a different
 * key arriving while one is held into a release of the held key, and sends power keys to
 * AppContext.PowerButtonPressed. It also cycles screen brightness, and hands every other key to
 * the top view's FocusManager. The constructor subscribes to HardwareManager drivers, so
 * AppContext.Init must have run first.
 */
using System;
using System.Windows.Forms;
using TalteVan.Framework.Device;
using TalteVan.UI.Core;

namespace TalteVan.UI.Tools
{
    public sealed class KeypadManager : IDisposable
    {
        private readonly Navigator _navigator;
        /// <summary>
        /// The key pressed down and not yet released, or Undefined. Because it is static, all
        /// instances share it.
        /// </summary>
        private static KeypadKey _pressedKey;
        private bool _isDisposed;

        public KeypadManager(Navigator navigator)
        {
            _navigator = navigator;

            var form = _navigator.GetHostForm();
            // KeyPreview lets the form see keys before its focused child controls do.
            form.KeyPreview = true;

            form.KeyDown += KeyDown;
            form.KeyUp += KeyUp;
            form.KeyPress += KeyPress;

            AppContext.HardwareManager.KeypadDriver.KeyEvent += KeypadDriverEventHandler;
            AppContext.HardwareManager.PowerModuleAndGpsDriver.PowerButtonUpEvent += PowerBoardPowerButtonUpEventHandler;
        }

        /// <summary>
        /// Every key event is marked handled, mapped or not, so none reach child controls.
        /// </summary>
        private void KeyDown(object sender, KeyEventArgs e)
        {
            TranslateKeyboardEvent(e.KeyCode, KeypadKeyState.Down);
            e.Handled = true;
        }

        private void KeyUp(object sender, KeyEventArgs e)
        {
            TranslateKeyboardEvent(e.KeyCode, KeypadKeyState.Up);
            e.Handled = true;
        }

        /// <summary>
        /// Character events are always suppressed, so no typed characters reach child controls.
        /// </summary>
        private void KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Maps PC keys to keypad keys: Enter is Select, F1 and F2 are the soft keys, F3 is
        /// brightness and F4 is a long power press. Number row and numpad digits both map to the
        /// same numeric keys.
        /// </summary>
        private void TranslateKeyboardEvent(Keys nativeKey, KeypadKeyState state)
        {
            if (_isDisposed)
            {
                return;
            }
            KeypadKey key;
            switch (nativeKey)
            {
                case Keys.Enter:
                    key = KeypadKey.Select;
                    break;
                case Keys.Up:
                    key = KeypadKey.ArrowUp;
                    break;
                case Keys.Down:
                    key = KeypadKey.ArrowDown;
                    break;
                case Keys.Left:
                    key = KeypadKey.ArrowLeft;
                    break;
                case Keys.Right:
                    key = KeypadKey.ArrowRight;
                    break;
                case Keys.F1:
                    key = KeypadKey.SoftLeft;
                    break;
                case Keys.F2:
                    key = KeypadKey.SoftRight;
                    break;
                case Keys.F3:
                    key = KeypadKey.Brightness;
                    break;
                case Keys.F4:
                    key = KeypadKey.PowerLong;
                    break;
                case Keys.Back:
                    key = KeypadKey.Backspace;
                    break;
                case Keys.D0:
                case Keys.NumPad0:
                    key = KeypadKey.Numeric0;
                    break;
                case Keys.D1:
                case Keys.NumPad1:
                    key = KeypadKey.Numeric1;
                    break;
                case Keys.D2:
                case Keys.NumPad2:
                    key = KeypadKey.Numeric2;
                    break;
                case Keys.D3:
                case Keys.NumPad3:
                    key = KeypadKey.Numeric3;
                    break;
                case Keys.D4:
                case Keys.NumPad4:
                    key = KeypadKey.Numeric4;
                    break;
                case Keys.D5:
                case Keys.NumPad5:
                    key = KeypadKey.Numeric5;
                    break;
                case Keys.D6:
                case Keys.NumPad6:
                    key = KeypadKey.Numeric6;
                    break;
                case Keys.D7:
                case Keys.NumPad7:
                    key = KeypadKey.Numeric7;
                    break;
                case Keys.D8:
                case Keys.NumPad8:
                    key = KeypadKey.Numeric8;
                    break;
                case Keys.D9:
                case Keys.NumPad9:
                    key = KeypadKey.Numeric9;
                    break;
                case Keys.Decimal:
                case Keys.OemPeriod:
                    key = KeypadKey.Decimal;
                    break;
                // Escape closes the application on both its down and up events, without going
                // through HandleKey.
                case Keys.Escape:
                    Globals.GlobalUtilities.CloseApplication();
                    return;
                // Unmapped keys are dropped.
                default:
                    return;
            }

            HandleKey(key, state);
        }

        private void KeypadDriverEventHandler(object sender, KeypadDriverEventArgs e)
        {
            AppContext.SafeInvoke(() => HandleKey(e.Key, e.State));
        }

        private void PowerBoardPowerButtonUpEventHandler(object sender, PowerBoardPowerButtonUpEventArgs e)
        {
            // The power board only reports releases, so the key is always sent with state Up, as
            // short or long.
            AppContext.SafeInvoke(() => HandleKey(e.IsLongPress ? KeypadKey.PowerLong : KeypadKey.PowerShort, KeypadKeyState.Up));
        }

        private void HandleKey(KeypadKey key, KeypadKeyState state)
        {
            if (_isDisposed)
            {
                return;
            }
            if (AppContext.HardwareManager == null || AppContext.HardwareManager.PowerModuleAndGpsDriver == null)
            {
                return;
            }
            if (Globals.GlobalHardwareControl.IsPoweringOffGlobalIndicator)
            {
                return;
            }

            // A different key arriving while one is held is replaced by a release of the held key.
            // Example: ArrowUp down sets _pressedKey; a following Select down is delivered as
            // ArrowUp up, which clears _pressedKey, and the Select press is lost.
            if (_pressedKey != KeypadKey.Undefined && _pressedKey != key)
            {
                key = _pressedKey;
                state = KeypadKeyState.Up;
            }

            // Power keys go to AppContext in either key state. For keyboard F4 this means a second
            // call on release, which PowerButtonPressed ignores once ShutDownView is on top.
            if (key == KeypadKey.PowerShort || key == KeypadKey.PowerLong)
            {
                AppContext.PowerButtonPressed(key == KeypadKey.PowerLong);
                return;
            }

            if (Globals.GlobalHardwareControl.IsAsleep)
            {
                // While asleep, any other key only wakes the device, because PowerButtonPressed
                // ignores its argument when asleep; the key never reaches the view.
                AppContext.PowerButtonPressed(key == KeypadKey.PowerShort);
            }
            else
            {
                // Brightness steps to the next level on key down only. The level is stored in
                // AppSettings and applied to the hardware, with a beep when it reaches Maximum;
                // _pressedKey is left unchanged.
                if (key == KeypadKey.Brightness && state == KeypadKeyState.Down)
                {
                    AppSettings.ScreenBrightness = AppSettings.ScreenBrightness.NextLevel();
                    HardwareManager.ScreenBrightness = AppSettings.ScreenBrightness;
                    if (AppSettings.ScreenBrightness == ScreenBrightness.Maximum)
                    {
                        AppContext.HardwareManager.Beep(true);
                    }
                }
                else
                {
                    // Down records the key as held and Up clears it, which the release check above
                    // relies on.
                    _pressedKey = state == KeypadKeyState.Down ? key : KeypadKey.Undefined;
                    _navigator.TopView.FocusManager.HandleKeypadKey(key, state);
                }
            }
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }
            // Only the driver events are detached; the form handlers stay attached but become
            // inert through the _isDisposed checks.
            _isDisposed = true;
            AppContext.HardwareManager.KeypadDriver.KeyEvent -= KeypadDriverEventHandler;
            AppContext.HardwareManager.PowerModuleAndGpsDriver.PowerButtonUpEvent -= PowerBoardPowerButtonUpEventHandler;
        }
    }
}
